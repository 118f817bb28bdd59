/*
 * Backs a dialog for entering a proteoform's name and sequence, and keeps the shared
 * ProteoformEditorViewModel's fragment map in step with the typed sequence. The constructor seeds
 * the text from the editor's current map. Each later edit of Sequence runs HandleSequenceChanged,
 * which either marks the sequence invalid and clears the editor's selection, or builds a new map
 * off the UI thread and hands it to the editor.
 */
using GalaSoft.MvvmLight;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TopDown.FragmentMap.ViewModels;
using TopDown.Windows;

namespace TopDown.ProteoformUI.ViewModels
{
    public class AddEditProteoformViewModel : ValidatableViewModel
    {
        public const string FontScalePropertyName = "FontScale";
        private double _fontScale = 1.15;

        public AddEditProteoformViewModel(ProteoformEditorViewModel proteoformEditorViewModel, string name = null)
        {
            if (proteoformEditorViewModel == null)
            {
                throw new ArgumentNullException(nameof(proteoformEditorViewModel));
            }

            // Rebuilds the text from the residue symbols of the editor's current map, or leaves it
            // null when there is no map or the map is empty.
            var sequence = proteoformEditorViewModel?.SequenceDisplayInfo?.Sequence?.Count > 0
                ? new string(proteoformEditorViewModel.SequenceDisplayInfo.Sequence
                    .Select(x => x.Residue.Symbol).ToArray())
                : null;

            ProteoformEditorViewModel = proteoformEditorViewModel;
            Name = name;
            // Writes the field rather than the property, so opening the dialog does not rebuild
            // the map the text was just read from; the seeded text is taken as valid.
            _sequence = sequence;
            IsSequenceValid = true;
        }

        public ICoreInformationProvider InformationProvider => ProteoformEditorViewModel.InformationProvider;

        public double FontScale
        {
            get => _fontScale;
            set
            {
                if (_fontScale == value)
                {
                    return;
                }

                _fontScale = value;
                RaisePropertyChanged(FontScalePropertyName);
            }
        }

        public const string NamePropertyName = "Name";
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(NamePropertyName);
            }
        }

        public const string SequencePropertyName = "Sequence";
        private string _sequence;

        /// <summary>
        /// RegularExpressionAttribute must match the whole value, so only the listed one-letter
        /// codes in either case, plus whitespace, pass; Required rejects null or empty text.
        /// </summary>
        [Required]
        [RegularExpression("^[ARNDCQEGHILKMFPOUSTWYVarndcqeghilkmfpoustwyv\\s]*", ErrorMessage = "Invalid characters, please enter letters only.")]
        public string Sequence
        {
            get => _sequence;
            set
            {
                if (_sequence == value)
                {
                    return;
                }

                _sequence = value;
                RaisePropertyChanged(SequencePropertyName);
                // Runs after the change notification; the setter returns before the new map is
                // built.
                HandleSequenceChanged();
            }
        }

        public const string IsSequenceValidPropertyName = "IsSequenceValid";
        private bool _isSequenceValid;

        public bool IsSequenceValid
        {
            get => _isSequenceValid;
            set
            {
                if (_isSequenceValid == value)
                {
                    return;
                }

                _isSequenceValid = value;
                RaisePropertyChanged(IsSequenceValidPropertyName);
            }
        }

        public const string ProteoformEditorViewModelPropertyName = "ProteoformEditorViewModel";
        private ProteoformEditorViewModel _proteoformEditorViewModel;

        public ProteoformEditorViewModel ProteoformEditorViewModel
        {
            get => _proteoformEditorViewModel;
            set
            {
                if (_proteoformEditorViewModel == value)
                {
                    return;
                }

                _proteoformEditorViewModel = value;
                RaisePropertyChanged(ProteoformEditorViewModelPropertyName);
            }
        }

        private async Task HandleSequenceChanged()
        {
            // While the text is empty or fails validation, the previous map stays in place and
            // only the selected amino acid is cleared.
            if (!IsValid || string.IsNullOrEmpty(_sequence))
            {
                IsSequenceValid = false;
                ProteoformEditorViewModel.SelectedAminoAcid = null;
                return;
            }

            var sequence = _sequence;
            // Uppercases and strips all whitespace, so "mk t" becomes "MKT".
            var cleanedSequence = Regex.Replace(sequence.ToUpper(), @"\s", string.Empty);
            // Built on the thread pool with no fixed or variable modifications; the snapshot in
            // sequence is what the check below compares against.
            var sequenceDisplayInfo = await Task.Run(() =>
                FragmentMapUtility.CreateSequenceDisplayInfo(InformationProvider, cleanedSequence, null, null));

            // The text changed while this map was built: the newer edit's own check or rebuild
            // decides the map and IsSequenceValid.
            if (_sequence != sequence)
            {
                return;
            }

            // After the await, execution resumes on the captured context; the editor then receives
            // the new map and the sequence is marked valid.
            ProteoformEditorViewModel.SequenceDisplayInfo = sequenceDisplayInfo;
            IsSequenceValid = true;
        }
    }
}
