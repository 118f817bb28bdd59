using System.Collections.Generic;
using TopDown.MassSpectrometry;

namespace TopDown.Search
{
    /// <summary>
    /// A theoretical fragment with the observed fragments that match it. CleavageSiteIndex is
    /// the number of residues before the cleavage.
    /// </summary>
    public interface IMatchedTheoreticalFragment
    {
        string Name { get; }

        IIonType IonType { get; }

        int IonNumber { get; }

        double TheoreticalMass { get; }

        int CleavageSiteIndex { get; }

        ICollection<IMatchedObservedFragment> Matches { get; }
    }
}
