namespace TopDown.Diagrams
{
    /// <summary>
    /// How a highlight marks its slot: Letter colours the symbol itself, Background draws a
    /// coloured box behind it.
    /// </summary>
    public enum SvgHighlightType
    {
        Letter,
        Background
    }
}
