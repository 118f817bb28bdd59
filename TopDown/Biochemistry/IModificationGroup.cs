namespace TopDown.Biochemistry
{
    /// <summary>
    /// A named list of modifications offered together, such as "Common".
    /// </summary>
    public interface IModificationGroup
    {
        string Name { get; }
    }
}
