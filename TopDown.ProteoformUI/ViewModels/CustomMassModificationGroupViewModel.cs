/*
 * Provides a modification group entry for a typed mass. CustomMassText holds the text, and each
 * change re-parses it into a ProSightLiteCustomModification stored in the inherited Modification.
 * The constructor is private, so instances come from the two Create factories, which differ in
 * whether the text is filled in.
 */
using System;
using ProSightLite;
using TopDown.Biochemistry;

namespace TopDown.ProteoformUI.ViewModels
{
    public class CustomMassModificationGroupViewModel : ModificationGroupViewModel
    {
        private CustomMassModificationGroupViewModel() { }

        public const string CustomMassTextPropertyName = "CustomMassText";

        private string _customMassText;

        public string CustomMassText
        {
            get => _customMassText;
            set
            {
                if (_customMassText == value)
                {
                    return;
                }

                // The text is stored and announced before parsing, so the entry keeps what was
                // typed even when it is not a number.
                _customMassText = value;
                RaisePropertyChanged(CustomMassTextPropertyName);
                // double.TryParse uses the current culture, so the decimal separator follows the
                // user's settings.
                if (!double.TryParse(value, out var mass))
                {
                    // When parsing fails, the modification is first replaced by one from the
                    // no-argument Create, and only then does the exception leave the setter.
                    Modification = ProSightLiteCustomModification.Create();
                    throw new Exception("Can't parse mass.");
                }

                Modification = ProSightLiteCustomModification.Create(mass);
            }
        }

        public static CustomMassModificationGroupViewModel Create(double monoisotopicMass = 0.0, double averageMass = 0.0)
        {
            IModification modification = ProSightLiteCustomModification.Create(monoisotopicMass, averageMass);
            // Sets the modification through the property but leaves CustomMassText null.
            return new CustomMassModificationGroupViewModel { Modification = modification };
        }

        public static CustomMassModificationGroupViewModel Create(ProSightLiteCustomModification modification)
        {
            if (modification == null)
            {
                throw new ArgumentNullException(nameof(modification));
            }

            return new CustomMassModificationGroupViewModel
            {
                Modification = modification,
                _customMassText = modification.GetDeltaMass(MassType.Monoisotopic).ToString()
            };
        }
    }
}
