namespace TopDown.Windows
{
    /// <summary>
    /// Which file dialog a path browser shows.
    /// </summary>
    public enum FilePathBrowserDialogType
    {
        Open,
        Save
    }
}
