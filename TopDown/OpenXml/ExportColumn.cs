namespace TopDown.OpenXml
{
    /// <summary>
    /// One column of a spreadsheet export; Header is the text of its first-row cell.
    /// </summary>
    public class ExportColumn
    {
        public string Header { get; set; }
    }
}
