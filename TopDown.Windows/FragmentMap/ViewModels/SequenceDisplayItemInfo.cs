using System.Collections.Generic;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using TopDown.Biochemistry;

namespace TopDown.FragmentMap.ViewModels
{
    /// <summary>
    /// Shared state of residues and termini; every change raises PropertyChanged so the map can
    /// redraw.
    /// </summary>
    public abstract class SequenceDisplayItemInfo : ViewModelBase, ISequenceDisplayItemInfo
    {
        public const string ModificationsPropertyName = "Modifications";
        /// <summary>
        /// Null until assigned, which IsModified reads as unmodified.
        /// </summary>
        private ICollection<IHasName> _modifications;

        /// <summary>
        /// Replacing the collection is what the map follows; changes inside it are not watched.
        /// </summary>
        public ICollection<IHasName> Modifications
        {
            get
            {
                return _modifications;
            }

            set
            {
                // Reference comparison: assigning the same collection again raises nothing, even
                // if its contents changed since.
                if (_modifications == value)
                {
                    return;
                }
                _modifications = value;
                RaisePropertyChanged(ModificationsPropertyName);
                // IsModified is computed from the collection, so it is raised here by hand each
                // time the collection is replaced.
                RaisePropertyChanged(IsModifiedPropertyName);
            }
        }

        public const string ModificationBrushPropertyName = "ModificationBrush";
        private Brush _modificationBrush;

        public Brush ModificationBrush
        {
            get
            {
                return _modificationBrush;
            }

            set
            {
                // Brushes compare by reference, so a new brush of the same colour still raises a
                // change.
                if (_modificationBrush == value)
                {
                    return;
                }
                _modificationBrush = value;
                RaisePropertyChanged(ModificationBrushPropertyName);
            }
        }

        public const string IsModifiedPropertyName = "IsModified";

        /// <summary>
        /// Null and an empty collection both count as unmodified.
        /// </summary>
        public bool IsModified => _modifications != null && _modifications.Count > 0;

        public const string FixedModificationPropertyName = "FixedModification";
        private IModification _fixedModification;

        public IModification FixedModification
        {
            get
            {
                return _fixedModification;
            }

            set
            {
                if (_fixedModification == value)
                {
                    return;
                }
                _fixedModification = value;
                RaisePropertyChanged(FixedModificationPropertyName);
            }
        }
    }
}
