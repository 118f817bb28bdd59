using System.Collections.Generic;
using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    public class ShiftedFragments
    {
        public IList<IInferredNeutralMass> OriginalFragments { get; private set; }
    }
}
