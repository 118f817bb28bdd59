namespace TopDown.SpectralProcessing
{
    /// <summary>
    /// One charge state that a neutral mass was inferred from.
    /// </summary>
    public interface IInferredChargeState
    {
    }
}
