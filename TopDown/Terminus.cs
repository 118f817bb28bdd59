namespace TopDown
{
    /// <summary>
    /// The end of a protein chain; both spellings name the same two values.
    /// </summary>
    public enum Terminus
    {
        N,
        C,
        NTerminus = N,
        CTerminus = C
    }
}
