using System;
using System.Globalization;
using System.Text.RegularExpressions;
using TopDown.Tools;

namespace TopDown
{
    /// <summary>
    /// A tolerance in ppm or Da. The text form is the value followed by the unit, as "10ppm",
    /// "0.02Da" or "0.02mz".
    /// </summary>
    public class Tolerance : ITolerance
    {
        private static readonly Regex TextPattern = new Regex(@"^\s*([0-9]*\.?[0-9]+(?:[eE][-+]?[0-9]+)?)\s*(ppm|da|mz)\s*$", RegexOptions.IgnoreCase);

        private Tolerance(double value, MassUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; }

        public MassUnit Unit { get; }

        public static Tolerance Create(double value, MassUnit unit)
        {
            return new Tolerance(value, unit);
        }

        /// <summary>
        /// Reads the text form; "Da" and "mz" both give an absolute tolerance. Any other text
        /// throws FormatException.
        /// </summary>
        public static Tolerance Create(string text)
        {
            var match = TextPattern.Match(text ?? string.Empty);
            if (!match.Success)
            {
                throw new FormatException("Can't read tolerance '" + text + "'; expected a value and ppm or Da, as 10ppm.");
            }

            var value = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var unit = match.Groups[2].Value.ToLowerInvariant() == "ppm" ? MassUnit.PartsPerMillion : MassUnit.Mz;
            return new Tolerance(value, unit);
        }

        public double GetTolerance(double mass)
        {
            return Unit == MassUnit.PartsPerMillion ? mass * Value / 1e6 : Value;
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture) + (Unit == MassUnit.PartsPerMillion ? "ppm" : "Da");
        }
    }
}
