using TopDown.MassSpectrometry;
using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    /// <summary>
    /// An observed fragment read as one ion type: Mass is its neutral mass less the ion type's
    /// offset, so it equals the sum of the fragment's residues when the two match.
    /// </summary>
    public class ShiftedFragment
    {
        public ShiftedFragment(IInferredNeutralMass originalFragment, double neutralMass, IIonType ionType, double mass)
        {
            OriginalFragment = originalFragment;
            NeutralMass = neutralMass;
            IonType = ionType;
            Mass = mass;
        }

        public IInferredNeutralMass OriginalFragment { get; }

        public double NeutralMass { get; }

        public IIonType IonType { get; }

        public double Mass { get; }
    }
}
