namespace TopDown
{
    /// <summary>
    /// How a mass is computed: from the most abundant isotopes, or from the natural isotope mix.
    /// </summary>
    public enum MassType
    {
        Monoisotopic,
        Average,
        Unknown
    }
}
