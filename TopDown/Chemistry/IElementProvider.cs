namespace TopDown.Chemistry
{
    /// <summary>
    /// The source of element data that a chemical formula is built from.
    /// </summary>
    public interface IElementProvider
    {
    }
}
