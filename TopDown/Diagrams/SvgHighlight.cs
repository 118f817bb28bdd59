namespace TopDown.Diagrams
{
    /// <summary>
    /// A colour applied to one slot of the sequence image. Index is the residue index, with -1
    /// for the N terminus and the sequence length for the C terminus; Color is an SVG colour
    /// such as "#00f" and Opacity runs from 0 to 1.
    /// </summary>
    public class SvgHighlight
    {
        public SvgHighlight(int index, SvgHighlightType type, string color, double opacity)
        {
            Index = index;
            Type = type;
            Color = color;
            Opacity = opacity;
        }

        public int Index { get; }

        public SvgHighlightType Type { get; }

        public string Color { get; }

        public double Opacity { get; }
    }
}
