namespace TopDown.Proteomics
{
    /// <summary>
    /// A proteoform as its residue sequence.
    /// </summary>
    public class ChemicalProteoform
    {
        public string Sequence { get; set; }
    }
}
