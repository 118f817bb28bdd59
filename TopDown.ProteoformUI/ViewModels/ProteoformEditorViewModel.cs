/*
 * Backs the proteoform editor: it tracks which residue or terminus of a sequence is selected,
 * offers the modifications allowed there, and writes the user's pick back onto that item.
 * Selecting a residue or terminus rebuilds ModificationsForSelection from the provider's Common,
 * Uncommon and Glycosylation groups. It then sets SelectedModificationRoleViewModel to the item's
 * current modification, and that setter calls SetModification, which replaces the item's
 * modification and colour brush. A custom-mass entry built for each selection sends edits back
 * through its PropertyChanged event. Selecting a terminus clears the residue selection, and a
 * selected residue takes priority over the terminus.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ProSightLite;
using TopDown.Biochemistry;
using TopDown.FragmentMap.ViewModels;
using TopDown.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Application = System.Windows.Application;

namespace TopDown.ProteoformUI.ViewModels
{
    public class ProteoformEditorViewModel : ViewModelBase
    {
        #region Private members

        /// <summary>
        /// One shared placeholder stands for no modification. Each instance wraps it in a view
        /// model that heads every choice list, and HandleModificationSelectionChanged maps it back
        /// to null.
        /// </summary>
        private static readonly IModification _noModification = NoModification.Create();
        private readonly ModificationGroupViewModel _noModificationViewModel = new ModificationGroupViewModel { Modification = _noModification };

        #endregion

        #region Constructors
        public ProteoformEditorViewModel(SequenceDisplayInfo sequenceDisplayInfo, int itemsPerRow, ICoreInformationProvider informationProvider, bool autoSelectFirstAminoAcid = true)
        {
            InitializeCommands();
            // The fields are assigned directly, without notifications, and must be set before
            // AutoSelectFirstAminoAcid. Selecting a residue runs HandleSelectionAminoAcidChanged,
            // which reads both the sequence and the information provider.
            _sequenceDisplayInfo = sequenceDisplayInfo;
            _itemsPerRow = itemsPerRow;
            _informationProvider = informationProvider;

            // Passing false starts with nothing selected and leaves ModificationsForSelection
            // null.
            if (autoSelectFirstAminoAcid)
            {
                AutoSelectFirstAminoAcid();
            }
        }
        #endregion Constructors

        #region Initializers
        private void InitializeCommands()
        {
            ModificationHyperLinkCommand = new RelayCommand<IModification>(ModificationHyperLinkCommandAux);
        }
        #endregion Initializers

        #region Public Mutators
        public RelayCommand<IModification> ModificationHyperLinkCommand { get; set; }
        private void ModificationHyperLinkCommandAux(IModification modification)
        {
            // Single requires exactly one modification set with this set id and throws otherwise.
            // The set's URL is used as a format string, so a {0} in it is filled with the
            // modification id, for example 21. A set with no URL opens nothing.
            var modificationSet = InformationProvider.GetModificationSets().Single(x => x.Id == modification.ModificationSetId);
            if (!string.IsNullOrEmpty(modificationSet.ModificationUrl))
            {
                WindowsUtility.LaunchWebBrowser(string.Format(modificationSet.ModificationUrl, modification.ModificationId));
            }
        }
        #endregion Public Mutators
        public const string InformationProviderPropertyName = "InformationProvider";
        private ICoreInformationProvider _informationProvider;
        /// <summary>Gets/sets Core Information Provider.</summary>
        public ICoreInformationProvider InformationProvider
        {
            get
            {
                return _informationProvider;
            }

            set
            {
                // Like the other setters here, an unchanged value returns early, so no
                // notification is raised and no selection handler runs again.
                if (_informationProvider == value)
                {
                    return;
                }
                _informationProvider = value;
                RaisePropertyChanged(InformationProviderPropertyName);
            }
        }
        public const string SequenceDisplayInfoPropertyName = "SequenceDisplayInfo";
        private SequenceDisplayInfo _sequenceDisplayInfo;
        /// <summary>Gets/sets Proteoform Sequence.</summary>
        public SequenceDisplayInfo SequenceDisplayInfo
        {
            get
            {
                return _sequenceDisplayInfo;
            }

            set
            {
                if (_sequenceDisplayInfo == value)
                {
                    return;
                }
                _sequenceDisplayInfo = value;
                RaisePropertyChanged(SequenceDisplayInfoPropertyName);
            }
        }

        public const string SelectedAminoAcidPropertyName = "SelectedAminoAcid";
        private SequenceDisplayAminoAcidInfo _selectedAminoAcid;
        /// <summary>Gets/sets selected Amino Acid.</summary>
        public SequenceDisplayAminoAcidInfo SelectedAminoAcid
        {
            get
            {
                return _selectedAminoAcid;
            }

            set
            {
                if (_selectedAminoAcid == value)
                {
                    return;
                }
                _selectedAminoAcid = value;
                RaisePropertyChanged(SelectedAminoAcidPropertyName);
                // The notification goes out first, then the choice list is rebuilt for the new
                // residue; a null residue clears the list.
                HandleSelectionAminoAcidChanged();
            }
        }

        public const string SelectedTerminusPropertyName = "SelectedTerminus";
        private SequenceDisplayTerminusInfo _selectedTerminus;
        /// <summary>Gets/sets selected Terminus.</summary>
        public SequenceDisplayTerminusInfo SelectedTerminus
        {
            get
            {
                return _selectedTerminus;
            }

            set
            {
                if (_selectedTerminus == value)
                {
                    return;
                }
                _selectedTerminus = value;
                // A terminus and a residue are never selected together, so a modification picked
                // now goes to the terminus.
                if (value != null)
                {
                    SelectedAminoAcid = null;
                }

                RaisePropertyChanged(SelectedTerminusPropertyName);
                HandleSelectionTerminusChanged();
            }
        }
        public const string ModificationsForSelectionPropertyName = "ModificationsForSelection";
        private ObservableCollection<ModificationGroupViewModel> _modificationsForSelection;
        /// <summary>Gets/sets Modifications for selection.</summary>
        public ObservableCollection<ModificationGroupViewModel> ModificationsForSelection
        {
            get
            {
                return _modificationsForSelection;
            }

            set
            {
                if (_modificationsForSelection == value)
                {
                    return;
                }
                _modificationsForSelection = value;
                RaisePropertyChanged(ModificationsForSelectionPropertyName);
            }
        }

        public const string SelectedModificationRoleViewModelPropertyName = "SelectedModificationRoleViewModel";
        private ModificationGroupViewModel _selectedModificationRoleViewModel;
        public ModificationGroupViewModel SelectedModificationRoleViewModel
        {
            get
            {
                return _selectedModificationRoleViewModel;
            }

            set
            {
                if (_selectedModificationRoleViewModel == value)
                {
                    return;
                }
                // The choice is applied to the selected item before listeners are notified, so
                // bound views see the item already updated.
                _selectedModificationRoleViewModel = value;
                HandleModificationSelectionChanged();
                RaisePropertyChanged(SelectedModificationRoleViewModelPropertyName);
            }
        }
        public const string FixedModificationsPropertyName = "FixedModifications";
        private ObservableCollection<ModificationsAminoAcidViewModel> _fixedModifications;
        public ObservableCollection<ModificationsAminoAcidViewModel> FixedModifications
        {
            get
            {
                return _fixedModifications;
            }

            set
            {
                if (_fixedModifications == value)
                {
                    return;
                }
                _fixedModifications = value;
                RaisePropertyChanged(FixedModificationsPropertyName);
            }
        }
        public const string ItemsPerRowPropertyName = "ItemsPerRow";
        private int _itemsPerRow;
        /// <summary>Gets/sets Number of items per row.</summary>
        public int ItemsPerRow
        {
            get
            {
                return _itemsPerRow;
            }

            set
            {
                if (_itemsPerRow == value)
                {
                    return;
                }
                _itemsPerRow = value;
                RaisePropertyChanged(ItemsPerRowPropertyName);
            }
        }
        private void AutoSelectFirstAminoAcid()
        {
            // With no sequence the selection is cleared. An empty sequence makes FirstOrDefault
            // return null, which clears the choice list as well.
            if (SequenceDisplayInfo == null || SequenceDisplayInfo.Sequence == null)
            {
                SelectedAminoAcid = null;
                return;
            }
            SelectedAminoAcid = SequenceDisplayInfo.Sequence.FirstOrDefault();
        }
        private void HandleSelectionTerminusChanged()
        {
            if (SelectedTerminus == null)
            {
                ModificationsForSelection = null;
                return;
            }

            // SingleOrDefault expects at most one modification on the item: no modification or a
            // null list gives null, and two or more throw.
            var modification = SelectedTerminus.Modifications?.SingleOrDefault();
            var customMassViewModel = GetCustomMassModification(SelectedTerminus.IsModified, modification);

            var modifications = new List<ModificationGroupViewModel> { customMassViewModel };

            var sequenceRoleModificationRoles = new[] { "Common", "Uncommon", "Glycosylation" };
            var modificationGroups = _informationProvider.GetModificationGroups().ToList();
            var modificationTerminalSpecificity = SelectedTerminus.Terminus == Terminus.NTerminus ? ModificationTerminalSpecificity.NTerminalProtein : ModificationTerminalSpecificity.CTerminalProtein;
            // A terminus is matched by the residue at its end: the first residue for the N
            // terminus, the last otherwise. Both lookups need a non-empty sequence.
            var terminalAminoAcidSymbol = SelectedTerminus.Terminus == Terminus.NTerminus ? SequenceDisplayInfo.Sequence[0].Residue.Symbol : SequenceDisplayInfo.Sequence[SequenceDisplayInfo.Sequence.Count - 1].Residue.Symbol;

            // The current modification needs its own entry only if the item is modified with
            // something the groups below don't offer. A custom modification is already carried by
            // the custom-mass entry.
            var skipAddDefaultModification = !SelectedTerminus.IsModified || modification is ProSightLiteCustomModification;

            foreach (var roleName in sequenceRoleModificationRoles)
            {
                var role = modificationGroups.SingleOrDefault(x => x.Name == roleName);
                if (role == null) continue;
                // AllowedTermini is tested as flags. A modification qualifies when it allows this
                // protein terminus and lists the terminal residue, for example an N-terminal
                // protein modification allowed on M when the sequence starts with M.
                var mods =
                    _informationProvider.GetModificationsByGroup(role)
                        .Where(
                            x => (x.AllowedTermini & modificationTerminalSpecificity) != ModificationTerminalSpecificity.None &&
                                x.AllowedResidueSymbols != null &&
                                x.AllowedResidueSymbols.Contains(terminalAminoAcidSymbol));
                foreach (var mod in mods)
                {
                    modifications.Add(new ModificationGroupViewModel { Modification = mod, Group = role });
                    if (Equals(mod, modification))
                    {
                        skipAddDefaultModification = true;
                    }
                }
            }

            if (!skipAddDefaultModification)
            {
                // A current modification that no group offers is still listed, under a placeholder
                // group with id -1, so it can be shown as selected.
                modifications.Add(new ModificationGroupViewModel { Modification = modification, Group = new ModificationGroup(-1, "Unknown Group") });
            }

            // An unmodified item preselects the no-modification entry. Otherwise the entry whose
            // modification equals the current one is preselected, or null if none matches.
            var currentViewModel = SelectedTerminus.IsModified
                                       ? modifications.SingleOrDefault(x => Equals(x.Modification, modification))
                                       : _noModificationViewModel;

            // The list holds the no-modification entry, then the custom-mass entry, then group
            // entries in Common, Uncommon, Glycosylation order, then any unknown-group entry. When
            // the preselected entry holds the modification the item already carries,
            // SetModification returns early and the item is left unchanged.
            ModificationsForSelection = new ObservableCollection<ModificationGroupViewModel>(new[] { _noModificationViewModel }.Concat(modifications));
            SelectedModificationRoleViewModel = currentViewModel;
        }
        private void HandleSelectionAminoAcidChanged()
        {
            if (SelectedAminoAcid == null)
            {
                ModificationsForSelection = null;
                return;
            }

            var modification = SelectedAminoAcid.Modifications?.SingleOrDefault();
            var customMassViewModel = GetCustomMassModification(SelectedAminoAcid.IsModified, modification);

            var modifications = new List<ModificationGroupViewModel> { customMassViewModel };

            var sequenceRoleModificationRoles = new[] { "Common", "Uncommon", "Glycosylation" };
            var modificationGroups = _informationProvider.GetModificationGroups().ToList();

            var skipAddDefaultModification = !SelectedAminoAcid.IsModified || modification is ProSightLiteCustomModification;

            foreach (var roleName in sequenceRoleModificationRoles)
            {
                var role = modificationGroups.SingleOrDefault(x => x.Name == roleName);
                if (role == null) continue;
                var mods =
                    _informationProvider.GetModificationsByGroup(role)
                        .Where(x => x.AllowedResidueSymbols != null && x.AllowedResidueSymbols.Contains(SelectedAminoAcid.Residue.Symbol) && x.AllowedTermini == ModificationTerminalSpecificity.None);
                foreach (var mod in mods)
                {
                    modifications.Add(new ModificationGroupViewModel { Modification = mod, Group = role });
                    if (Equals(mod, modification))
                    {
                        skipAddDefaultModification = true;
                    }
                }
            }

            if (!skipAddDefaultModification)
            {
                modifications.Add(new ModificationGroupViewModel { Modification = modification, Group = new ModificationGroup(-1, "Unknown Group") });
            }

            var currentViewModel = SelectedAminoAcid.IsModified
                       ? modifications.SingleOrDefault(x => Equals(x.Modification, modification))
                       : _noModificationViewModel;

            
            var action = new Action(() =>
                {
                    ModificationsForSelection = new ObservableCollection<ModificationGroupViewModel>(new[] { _noModificationViewModel }.Concat(modifications));
                    SelectedModificationRoleViewModel = currentViewModel;
                });
            // With an Application present, the list replacement and selection are queued on the
            // dispatcher and happen after this method returns; without one they run at once.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private ModificationGroupViewModel GetCustomMassModification(bool isModified, IHasName modification)
        {
            CustomMassModificationGroupViewModel customMassViewModel;

            // A custom modification already on the item seeds the custom-mass entry; every other
            // case starts from Create(0, 0).
            if (isModified && modification is ProSightLiteCustomModification)
            {
                customMassViewModel = CustomMassModificationGroupViewModel.Create(modification as ProSightLiteCustomModification);
            }
            else
            {
                customMassViewModel = CustomMassModificationGroupViewModel.Create(0, 0);
            }

            // Each rebuild creates a new entry and subscribes to it, so edits to its modification
            // reach HandleCustomModificationPropertyChanged.
            customMassViewModel.PropertyChanged += HandleCustomModificationPropertyChanged;
            return customMassViewModel;
        }

        private void HandleModificationSelectionChanged()
        {
            if (SelectedModificationRoleViewModel == null)
            {
                return;
            }

            // Choosing the shared placeholder removes the item's modification. A selected residue
            // is updated in preference to a selected terminus.
            var modification = Equals(SelectedModificationRoleViewModel.Modification, _noModification) ? null : SelectedModificationRoleViewModel.Modification;
            if (SelectedAminoAcid != null)
            {
                SetModification(SelectedAminoAcid, modification as IModification);
            }
            else if (SelectedTerminus != null)
            {
                SetModification(SelectedTerminus, modification as IModification);
            }
        }

        private void HandleCustomModificationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the custom entry's Modification property is applied; other property
            // changes are ignored.
            if (e.PropertyName != "Modification")
            {
                return;
            }

            if (SelectedAminoAcid == null && SelectedTerminus == null)
            {
                return;
            }

            var customModificationViewModel = sender as CustomMassModificationGroupViewModel;
            // The edit goes to the selected residue, or to the terminus if no residue is selected.
            // The Modification change is then raised again on this view model for its own
            // listeners.
            SetModification((ISequenceDisplayItemInfo)SelectedAminoAcid ?? SelectedTerminus, customModificationViewModel.Modification as IModification);
            RaisePropertyChanged(e.PropertyName);
        }

        private void SetModification(ISequenceDisplayItemInfo info, IModification modification)
        {
            // Nothing changes when both sides are empty or the item already holds this
            // modification. Otherwise the item's list is replaced by a one-element collection, so
            // this method leaves at most one modification on an item.
            if ((info.Modifications == null && modification == null) || (info.Modifications?.Contains(modification) ?? false))
            {
                return;
            }

            if (modification != null)
            {
                info.ModificationBrush = GetModificationBrush(modification);
                info.Modifications = new ObservableCollection<IHasName> { modification };
            }
            else
            {
                info.ModificationBrush = null;
                info.Modifications = null;
            }
        }

        private Brush GetModificationBrush(IModification modification)
        {
            if (modification == null)
            {
                return null;
            }

            // The modification type's colour is parsed as a hex colour after prefixing #, so
            // FF0000 becomes #FF0000, opaque red. A string that is not a valid colour makes the
            // conversion throw.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + modification.ModificationType.Color));
        }

        private Dictionary<IResidue, IModification> CreateFixedModificationDictionary()
        {
            var fixedModificationLookup = new Dictionary<IResidue, IModification>();

            foreach (var aminoAcidViewModel in FixedModifications)
            {
                foreach (var modificationViewModel in aminoAcidViewModel.Modifications)
                {
                    if (modificationViewModel.IsChecked && modificationViewModel.Value.ModificationId != 0)
                    {
                        fixedModificationLookup.Add(aminoAcidViewModel.AminoAcid, modificationViewModel.Value);
                        break;
                    }
                }
            }
            return fixedModificationLookup;
        }
    }
}
