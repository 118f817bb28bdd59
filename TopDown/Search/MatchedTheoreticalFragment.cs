/*
 * Holds a theoretical fragment's settable description and the observed fragments matched to it.
 */
using System.Collections.Generic;
using TopDown.MassSpectrometry;

namespace TopDown.Search
{
    public class MatchedTheoreticalFragment : IMatchedTheoreticalFragment
    {
        public string Name { get; set; }

        public IIonType IonType { get; set; }

        public int IonNumber { get; set; }

        public double TheoreticalMass { get; set; }

        public int CleavageSiteIndex { get; set; }

        /// <summary>
        /// Starts as an empty list, so matches can be added at once; assigning replaces the whole
        /// collection.
        /// </summary>
        public ICollection<IMatchedObservedFragment> Matches { get; set; } = new List<IMatchedObservedFragment>();
    }
}
