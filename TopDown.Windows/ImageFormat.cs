namespace TopDown.Windows
{
    /// <summary>
    /// File formats a screenshot can be written in.
    /// </summary>
    public enum ImageFormat
    {
        Png
    }
}
