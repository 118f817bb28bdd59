using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    /// <summary>
    /// What a candidate is matched against: the precursors and the observed fragments.
    /// </summary>
    public interface IMatcherTargetInfo
    {
        IInferredNeutralMass[] Precursors { get; }

        ShiftedFragments ShiftedFragments { get; }
    }
}
