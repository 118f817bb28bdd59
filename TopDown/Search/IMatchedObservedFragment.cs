using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    /// <summary>
    /// An observed fragment that falls on a theoretical one, with the difference observed minus
    /// theoretical.
    /// </summary>
    public interface IMatchedObservedFragment
    {
        IInferredNeutralMass MatchingFragment { get; }

        double MassDifferenceDaltons { get; }

        double MassDifferencePpm { get; }
    }
}
