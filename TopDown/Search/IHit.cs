using System.Collections.Generic;
using TopDown.Results;

namespace TopDown.Search
{
    /// <summary>
    /// The outcome of matching one candidate against the observed fragments.
    /// </summary>
    public interface IHit
    {
        ICandidateProteoform Proteoform { get; }

        ICollection<IMatchedTheoreticalFragment> MatchedTheoreticalFragments { get; }

        int MatchedTheoreticalFragmentsCount { get; }
    }
}
