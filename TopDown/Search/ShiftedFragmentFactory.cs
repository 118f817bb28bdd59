/*
 * Reads an observed neutral mass as one ion type by subtracting that type's delta mass; for
 * example, 1000.0 with a delta of 18.0 gives 982.0.
 */
using TopDown.MassSpectrometry;
using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    public class ShiftedFragmentFactory
    {
        public ShiftedFragment Create(IInferredNeutralMass originalFragment, double neutralMass, IIonType ionType, MassType massType)
        {
            return new ShiftedFragment(originalFragment, neutralMass, ionType, neutralMass - ionType.GetDeltaMass(massType));
        }
    }
}
