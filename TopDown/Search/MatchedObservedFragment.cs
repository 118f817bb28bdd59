using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    public class MatchedObservedFragment : IMatchedObservedFragment
    {
        public MatchedObservedFragment(IInferredNeutralMass matchingFragment, double theoreticalMass)
        {
            MatchingFragment = matchingFragment;
            MassDifferenceDaltons = matchingFragment.Mass - theoreticalMass;
            MassDifferencePpm = MassDifferenceDaltons / theoreticalMass * 1e6;
        }

        public IInferredNeutralMass MatchingFragment { get; }

        public double MassDifferenceDaltons { get; }

        public double MassDifferencePpm { get; }
    }
}
