using System.Collections.Generic;
using TopDown.Chemistry;

namespace TopDown.Biochemistry
{
    public interface IModification : IModificationIdentifier, IHasName
    {
        IModificationType ModificationType { get; }

        string Formula { get; }

        /// <summary>
        /// The residues the modification may sit on; null when it is not tied to residues.
        /// </summary>
        ICollection<char> AllowedResidueSymbols { get; }

        ModificationTerminalSpecificity AllowedTermini { get; }

        double GetDeltaMass(MassType massType);

        IChemicalFormula GetChemicalFormula(IElementProvider elementProvider);
    }
}
