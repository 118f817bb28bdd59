namespace TopDown.Biochemistry
{
    /// <summary>
    /// A residue carrying one modification: its mass is the residue's plus the modification's
    /// delta. Wrapping again adds a further modification.
    /// </summary>
    public class ModifiedResidue : IResidue
    {
        public ModifiedResidue(IResidue residue, IModification modification)
        {
            Residue = residue;
            Modification = modification;
        }

        public IResidue Residue { get; }

        public IModification Modification { get; }

        public char Symbol => Residue.Symbol;

        public double GetMass(MassType massType)
        {
            return Residue.GetMass(massType) + Modification.GetDeltaMass(massType);
        }
    }
}
