/*
 * Records one observed fragment's match, with both mass differences computed once at construction.
 */
using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    public class MatchedObservedFragment : IMatchedObservedFragment
    {
        public MatchedObservedFragment(IInferredNeutralMass matchingFragment, double observedNeutralMass, double theoreticalMass)
        {
            MatchingFragment = matchingFragment;
            MassDifferenceDaltons = observedNeutralMass - theoreticalMass;
            // The ppm value is relative to the theoretical mass: observed 1000.01 against
            // theoretical 1000.00 gives 0.01 Da and 10 ppm.
            MassDifferencePpm = MassDifferenceDaltons / theoreticalMass * 1e6;
        }

        public IInferredNeutralMass MatchingFragment { get; }

        public double MassDifferenceDaltons { get; }

        public double MassDifferencePpm { get; }
    }
}
