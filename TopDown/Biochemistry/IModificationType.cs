namespace TopDown.Biochemistry
{
    public interface IModificationType
    {
        /// <summary>
        /// Hex digits without a leading '#', as "ffa500".
        /// </summary>
        string Color { get; }
    }
}
