using TopDown.Tools;

namespace TopDown
{
    /// <summary>
    /// A mass tolerance as entered by the user.
    /// </summary>
    public interface ITolerance
    {
        double Value { get; }

        MassUnit Unit { get; }

        /// <summary>
        /// The tolerance in Daltons at the given mass.
        /// </summary>
        double GetTolerance(double mass);
    }
}
