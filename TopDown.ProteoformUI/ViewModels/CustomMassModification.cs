/*
 * Represents a modification defined only by a mass shift the user enters, with the fixed name
 * "Custom", the set id "Custom" and the id 0. All instances share one static ModificationType, so
 * every one shows the same type name and color.
 */
using System;
using System.Collections.Generic;
using TopDown.Biochemistry;
using TopDown.Chemistry;

namespace TopDown.ProteoformUI.ViewModels
{
    public class CustomMassModification : IModification
    {
        public CustomMassModification(double deltaMass)
        {
            _deltaMass = deltaMass;
        }

        /// <summary>
        /// Returns a separate instance carrying the same mass.
        /// </summary>
        public IModification Clone()
        {
            return new CustomMassModification(_deltaMass);
        }

        public IModificationType ModificationType => CustomModificationType;

        public string Formula => throw new NotImplementedException();

        public string ModificationSetId => "Custom";

        public int ModificationId => 0;

        public string Name => "Custom";

        public ICollection<char> AllowedResidueSymbols => null;

        public ModificationTerminalSpecificity AllowedTermini => ModificationTerminalSpecificity.None;

        public IChemicalFormula GetChemicalFormula(IElementProvider elementProvider)
        {
            throw new NotImplementedException();
        }

        public double GetDeltaMass(MassType massType)
        {
            // The same value is returned for every mass type; no monoisotopic or average
            // distinction is kept.
            return _deltaMass;
        }

        private static IModificationType CustomModificationType = new ModificationType(0, "Custom Mass", "ffa500");
        private double _deltaMass;
    }
}
