namespace TopDown.Chemistry
{
    /// <summary>
    /// An elemental composition.
    /// </summary>
    public interface IChemicalFormula
    {
    }
}
