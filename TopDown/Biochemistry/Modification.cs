using System;
using System.Collections.Generic;
using System.Linq;
using TopDown.Chemistry;

namespace TopDown.Biochemistry
{
    /// <summary>
    /// A modification with known masses, from a modification set such as Unimod.
    /// </summary>
    public class Modification : IModification
    {
        private readonly double _monoisotopicMass;
        private readonly double _averageMass;

        public Modification(string name, int id, string description, string formula, double monoisotopicMass, double averageMass,
            IEnumerable<char> allowedResidueSymbols, ModificationTerminalSpecificity allowedTermini = ModificationTerminalSpecificity.None,
            IModificationType modificationType = null, string modificationSetId = null)
        {
            Name = name;
            ModificationId = id;
            Description = description;
            Formula = formula;
            _monoisotopicMass = monoisotopicMass;
            _averageMass = averageMass;
            // The residues are copied, so later changes to the caller's sequence do not reach
            // this; null stays null, meaning not tied to residues.
            AllowedResidueSymbols = allowedResidueSymbols?.ToList();
            AllowedTermini = allowedTermini;
            ModificationType = modificationType;
            ModificationSetId = modificationSetId;
        }

        public string Name { get; }

        public int ModificationId { get; }

        public string ModificationSetId { get; }

        public string Description { get; }

        public string Formula { get; }

        public IModificationType ModificationType { get; }

        public ICollection<char> AllowedResidueSymbols { get; }

        public ModificationTerminalSpecificity AllowedTermini { get; }

        public double GetDeltaMass(MassType massType)
        {
            // Every MassType but Average yields the monoisotopic mass. Example: built with 15.995
            // and 15.999, this returns 15.999 only for Average.
            return massType == MassType.Average ? _averageMass : _monoisotopicMass;
        }

        public IChemicalFormula GetChemicalFormula(IElementProvider elementProvider)
        {
            throw new NotImplementedException();
        }
    }
}
