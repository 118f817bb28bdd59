namespace TopDown.Biochemistry
{
    /// <summary>
    /// A modification placed on the residue at a 0-based index.
    /// </summary>
    public interface IIndexedModification : IModification
    {
        int Index { get; }
    }
}
