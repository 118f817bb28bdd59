/*
 * Keeps the candidate and the collection of its matched theoretical fragments exactly as passed
 * in, without copying either.
 */
using System.Collections.Generic;
using TopDown.Results;

namespace TopDown.Search
{
    public class Hit : IHit
    {
        public Hit(ICandidateProteoform proteoform, ICollection<IMatchedTheoreticalFragment> matchedTheoreticalFragments)
        {
            Proteoform = proteoform;
            MatchedTheoreticalFragments = matchedTheoreticalFragments;
        }

        public ICandidateProteoform Proteoform { get; }

        public ICollection<IMatchedTheoreticalFragment> MatchedTheoreticalFragments { get; }

        /// <summary>
        /// Reads Count on each access, so it follows any additions to or removals from the passed
        /// collection.
        /// </summary>
        public int MatchedTheoreticalFragmentsCount => MatchedTheoreticalFragments.Count;
    }
}
