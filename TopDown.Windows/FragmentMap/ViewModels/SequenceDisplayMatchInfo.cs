using TopDown.Search;

namespace TopDown.FragmentMap.ViewModels
{
    /// <summary>
    /// A matched fragment, drawn as a cleavage flag on the map.
    /// </summary>
    public class SequenceDisplayMatchInfo
    {
        public SequenceDisplayMatchInfo(IMatchedTheoreticalFragment matchingTheoreticalFragment)
        {
            MatchingTheoreticalFragment = matchingTheoreticalFragment;
        }

        public IMatchedTheoreticalFragment MatchingTheoreticalFragment { get; }
    }
}
