namespace TopDown.MassSpectrometry
{
    /// <summary>
    /// A kind of fragment ion: the terminus it keeps and its mass offset from the neutral sum of
    /// its residues.
    /// </summary>
    public interface IIonType
    {
        string Id { get; }

        string ShortName { get; }

        Terminus Terminus { get; }

        double GetDeltaMass(MassType massType);
    }
}
