namespace TopDown.Tools
{
    /// <summary>
    /// The unit of a mass tolerance: relative, in parts per million, or absolute, in Daltons.
    /// </summary>
    public enum MassUnit
    {
        PartsPerMillion,
        Mz
    }
}
