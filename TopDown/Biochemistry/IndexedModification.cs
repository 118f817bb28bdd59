using System.Collections.Generic;
using TopDown.Chemistry;

namespace TopDown.Biochemistry
{
    /// <summary>
    /// Places a modification at a residue index; every other member is the modification's own.
    /// </summary>
    public class IndexedModification : IIndexedModification
    {
        /// <summary>
        /// Wraps rather than copies: every member but Index reads through to modification, so a
        /// null modification fails on first member access.
        /// </summary>
        public IndexedModification(IModification modification, int index)
        {
            Modification = modification;
            Index = index;
        }

        public IModification Modification { get; }

        /// <summary>
        /// Not checked against the sequence length or for negative values.
        /// </summary>
        public int Index { get; }

        public string Name => Modification.Name;

        public string ModificationSetId => Modification.ModificationSetId;

        public int ModificationId => Modification.ModificationId;

        public IModificationType ModificationType => Modification.ModificationType;

        public string Formula => Modification.Formula;

        public ICollection<char> AllowedResidueSymbols => Modification.AllowedResidueSymbols;

        public ModificationTerminalSpecificity AllowedTermini => Modification.AllowedTermini;

        public double GetDeltaMass(MassType massType)
        {
            return Modification.GetDeltaMass(massType);
        }

        public IChemicalFormula GetChemicalFormula(IElementProvider elementProvider)
        {
            return Modification.GetChemicalFormula(elementProvider);
        }
    }
}
