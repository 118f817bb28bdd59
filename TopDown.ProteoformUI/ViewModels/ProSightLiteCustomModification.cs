/*
 * Represents a user-entered mass shift as a modification without a known formula, so only its
 * delta masses carry meaning. Text put into CustomMassText is parsed and copied into both the
 * monoisotopic and the average mass. Each setter raises PropertyChanged only when its value
 * actually changes. Create builds an instance with a default name and color and can seed the
 * masses without going through the parsing setter. GetDeltaMass then returns one of the two stored
 * masses according to the requested mass type.
 */
using System.Collections.Generic;
using System.ComponentModel;

using TopDown;
using TopDown.Biochemistry;
using TopDown.Chemistry;

namespace ProSightLite
{
    public class ProSightLiteCustomModification : IModification
    {
        public const string DefaultName = "Custom Mass";
        public const string DefaultColor = "ffa500";
        public ProSightLiteCustomModification() { }

        public string Name { get; set; }

        public const string CustomMassTextPropertyName = "CustomMassText";
        private string _customMassText;
        public string CustomMassText
        {
            get { return _customMassText; }
            set
            {
                if (_customMassText == value)
                    return;
                _customMassText = value;
                RaisePropertyChanged(CustomMassTextPropertyName);
                double val;
                // Parsing uses the current culture's number format. On failure both masses are
                // zeroed before the exception is thrown, but the bad text has already been stored
                // and announced; for example, "12.5x" leaves CustomMassText as "12.5x" with both
                // masses at 0.
                if (!double.TryParse(value, out val))
                {
                    CustomMonoisotopicMass = 0d;
                    CustomAverageMass = 0d;
                    throw new System.Exception("Can't parse mass.");
                }
                // One parsed value fills both masses, so the text "42.01" gives a monoisotopic and
                // an average mass of 42.01.
                CustomMonoisotopicMass = val;
                CustomAverageMass = val;

            }
        }

        public const string CustomMonoisotopicMassPropertyName = "CustomMonoisotopicMass";
        private double _customMonoisotopicMass;
        public double CustomMonoisotopicMass
        {
            get { return _customMonoisotopicMass; }
            set
            {
                if (_customMonoisotopicMass == value)
                    return;
                _customMonoisotopicMass = value;
                RaisePropertyChanged(CustomMonoisotopicMassPropertyName);
            }
        }

        public const string CustomAverageMassPropertyName = "CustomAverageMass";
        private double _customAverageMass;
        public double CustomAverageMass
        {
            get { return _customAverageMass; }
            set
            {
                if (_customAverageMass == value)
                    return;
                _customAverageMass = value;
                RaisePropertyChanged(CustomAverageMassPropertyName);
            }
        }

        public IModificationType ModificationType { get; set; }
        public string Formula => throw new System.NotImplementedException();

        public ICollection<char> AllowedResidueSymbols => null;
        public ModificationTerminalSpecificity AllowedTermini => ModificationTerminalSpecificity.Anywhere;
        public string ModificationSetId => "Custom";
        public int ModificationId => 0;

        public static ProSightLiteCustomModification Create(double monoisotopicMass = 0, double averageMass = 0, string name = null, string color = null)
        {
            var customMod = new ProSightLiteCustomModification();
            // A null or empty name or color falls back to the matching default constant.
            customMod.Name = !string.IsNullOrEmpty(name) ? name : DefaultName;
            customMod.ModificationType = new ModificationType(-1, "Custom", !string.IsNullOrEmpty(color) ? color : DefaultColor);
            // A zero mass skips seeding and leaves the text null and both masses at 0. Otherwise
            // the text is written to the backing field, which bypasses the setter's
            // parse-and-throw path. A nonpositive average mass falls back to the monoisotopic one,
            // so Create(15.99) gives an average mass of 15.99 too.
            if (monoisotopicMass != 0)
            {
                customMod._customMassText = monoisotopicMass.ToString();
                customMod.RaisePropertyChanged(CustomMassTextPropertyName);
                customMod.CustomMonoisotopicMass = monoisotopicMass;
                customMod.CustomAverageMass = averageMass > 0? averageMass : monoisotopicMass ;
            }
            return customMod;
        }
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public double GetDeltaMass(MassType massType)
        {
            // Every mass type other than Monoisotopic gets the average mass.
            if (massType == MassType.Monoisotopic)
                return CustomMonoisotopicMass;
            return CustomAverageMass;
        }
        public IChemicalFormula GetChemicalFormula(IElementProvider elementProvider)
        {
            throw new System.NotImplementedException();
        }

    }
}
