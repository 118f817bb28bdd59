namespace TopDown.Biochemistry
{
    /// <summary>
    /// An amino acid residue, as it stands inside a chain.
    /// </summary>
    public interface IResidue
    {
        char Symbol { get; }

        double GetMass(MassType massType);
    }
}
