using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using TopDown.Search;

namespace TopDown.Diagrams
{
    /// <summary>
    /// Draws a sequence as a standalone SVG document: one letter per residue in rows, an "N"
    /// and a "C" mark one slot before the first and after the last residue, and a flag at each
    /// cleavage site with a matched fragment, N-terminal ions below the letters hooking left
    /// (class "n-ion") and C-terminal ions above hooking right (class "c-ion").
    /// </summary>
    public class SvgGenerator
    {
        private const double SlotWidth = 22;
        private const double RowHeight = 44;
        private const double Margin = 10;
        private const double BoxHeight = 22;
        private const double FlagHeight = 15;
        private const double FlagLength = 7;
        private const string NIonColor = "#1f4fd0";
        private const string CIonColor = "#d0261f";

        private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";

        /// <summary>
        /// Builds the SVG text. Highlights at the same slot are applied in order, so for letters
        /// the last one wins; fragments whose cleavage site is not between two residues are
        /// skipped, and several fragments at one site and terminus share one flag.
        /// </summary>
        public string GetSvg(string sequence, int aminoAcidsPerRow, IEnumerable<IMatchedTheoreticalFragment> fragments, List<SvgHighlight> highlights)
        {
            int length = sequence.Length;
            int rows = Math.Max(1, (length + aminoAcidsPerRow - 1) / aminoAcidsPerRow);

            // Column 0 holds the N terminus and the last column leaves room for the C terminus
            // after a full row.
            double width = (2 * Margin) + ((aminoAcidsPerRow + 2) * SlotWidth);
            double height = (2 * Margin) + (rows * RowHeight);

            var root = new XElement(Svg + "svg",
                new XAttribute("version", "1.1"),
                new XAttribute("width", Format(width)),
                new XAttribute("height", Format(height)),
                new XAttribute("viewBox", $"0 0 {Format(width)} {Format(height)}"));

            root.Add(new XElement(Svg + "rect",
                new XAttribute("width", "100%"),
                new XAttribute("height", "100%"),
                new XAttribute("fill", "#fff")));

            var letterColors = new Dictionary<int, string>();
            var backgrounds = new XElement(Svg + "g", new XAttribute("class", "highlights"));
            foreach (var highlight in highlights)
            {
                if (highlight.Index < -1 || highlight.Index > length)
                {
                    continue;
                }

                if (highlight.Type == SvgHighlightType.Letter)
                {
                    letterColors[highlight.Index] = highlight.Color;
                    continue;
                }

                var (x, y) = GetSlotCenter(highlight.Index, length, aminoAcidsPerRow);
                backgrounds.Add(new XElement(Svg + "rect",
                    new XAttribute("class", "background-highlight"),
                    new XAttribute("x", Format(x - (SlotWidth / 2))),
                    new XAttribute("y", Format(y - (BoxHeight / 2))),
                    new XAttribute("width", Format(SlotWidth)),
                    new XAttribute("height", Format(BoxHeight)),
                    new XAttribute("fill", highlight.Color ?? "none"),
                    new XAttribute("fill-opacity", Format(highlight.Opacity))));
            }

            root.Add(backgrounds);

            var letters = new XElement(Svg + "g",
                new XAttribute("font-family", "Consolas, 'Courier New', monospace"),
                new XAttribute("text-anchor", "middle"),
                new XAttribute("dominant-baseline", "central"));
            letters.Add(CreateLetter("N", "terminus n-terminus", 11, -1, length, aminoAcidsPerRow, letterColors));
            for (int i = 0; i < length; i++)
            {
                letters.Add(CreateLetter(sequence[i].ToString(), "residue", 16, i, length, aminoAcidsPerRow, letterColors));
            }

            letters.Add(CreateLetter("C", "terminus c-terminus", 11, length, length, aminoAcidsPerRow, letterColors));
            root.Add(letters);

            var marks = new XElement(Svg + "g",
                new XAttribute("class", "cleavages"),
                new XAttribute("fill", "none"),
                new XAttribute("stroke-width", "1.5"));
            var sites = fragments
                .Where(f => f.CleavageSiteIndex >= 1 && f.CleavageSiteIndex < length)
                .GroupBy(f => (f.CleavageSiteIndex, f.IonType.Terminus))
                .OrderBy(g => g.Key.CleavageSiteIndex)
                .ThenBy(g => g.Key.Terminus);
            foreach (var site in sites)
            {
                marks.Add(CreateCleavageMark(site.Key.CleavageSiteIndex, site.Key.Terminus, site, length, aminoAcidsPerRow));
            }

            root.Add(marks);

            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + root.ToString();
        }

        private static XElement CreateLetter(string text, string cssClass, double fontSize, int index, int length, int perRow, Dictionary<int, string> letterColors)
        {
            var (x, y) = GetSlotCenter(index, length, perRow);
            return new XElement(Svg + "text",
                new XAttribute("class", cssClass),
                new XAttribute("x", Format(x)),
                new XAttribute("y", Format(y)),
                new XAttribute("font-size", Format(fontSize)),
                new XAttribute("fill", letterColors.TryGetValue(index, out var color) ? color : "#000"),
                text);
        }

        private static XElement CreateCleavageMark(int cleavageSiteIndex, Terminus terminus, IEnumerable<IMatchedTheoreticalFragment> fragments, int length, int perRow)
        {
            // The mark stands on the right edge of the residue before the cleavage, so a
            // cleavage at the end of a row is drawn at that row's end.
            var (center, y) = GetSlotCenter(cleavageSiteIndex - 1, length, perRow);
            double x = center + (SlotWidth / 2);
            bool nTerminal = terminus == Terminus.N;
            double tip = nTerminal ? y + FlagHeight : y - FlagHeight;
            double start = nTerminal ? y - 4 : y + 4;
            double hook = nTerminal ? x - FlagLength : x + FlagLength;

            return new XElement(Svg + "path",
                new XAttribute("class", nTerminal ? "n-ion" : "c-ion"),
                new XAttribute("data-site", cleavageSiteIndex.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("stroke", nTerminal ? NIonColor : CIonColor),
                new XAttribute("d", $"M {Format(x)} {Format(start)} L {Format(x)} {Format(tip)} L {Format(hook)} {Format(tip)}"),
                new XElement(Svg + "title", string.Join(", ", fragments.Select(f => f.Name))));
        }

        private static (double X, double Y) GetSlotCenter(int index, int length, int perRow)
        {
            int row;
            int column;
            if (index < 0)
            {
                row = 0;
                column = 0;
            }
            else if (index >= length)
            {
                // The C terminus follows the last residue on its row.
                row = length == 0 ? 0 : (length - 1) / perRow;
                column = length == 0 ? 1 : ((length - 1) % perRow) + 2;
            }
            else
            {
                row = index / perRow;
                column = (index % perRow) + 1;
            }

            return (Margin + ((column + 0.5) * SlotWidth), Margin + ((row + 0.5) * RowHeight));
        }

        private static string Format(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
