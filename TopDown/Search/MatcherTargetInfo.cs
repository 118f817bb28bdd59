/*
 * Bundles the precursors and observed fragments with the mass type of each and the fragmentation
 * method id, all fixed at construction.
 */
using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    public class MatcherTargetInfo : IMatcherTargetInfo
    {
        public MatcherTargetInfo(IInferredNeutralMass[] precursors, MassType precursorMassType, ShiftedFragments shiftedFragments,
            MassType fragmentMassType, string fragmentationMethodId)
        {
            Precursors = precursors;
            PrecursorMassType = precursorMassType;
            ShiftedFragments = shiftedFragments;
            FragmentMassType = fragmentMassType;
            FragmentationMethodId = fragmentationMethodId;
        }

        /// <summary>
        /// Null when no precursor mass was given.
        /// </summary>
        public IInferredNeutralMass[] Precursors { get; }

        /// <summary>
        /// The mass types and the method id are on this class only; code holding the
        /// IMatcherTargetInfo interface sees just Precursors and ShiftedFragments.
        /// </summary>
        public MassType PrecursorMassType { get; }

        public ShiftedFragments ShiftedFragments { get; }

        public MassType FragmentMassType { get; }

        public string FragmentationMethodId { get; }
    }
}
