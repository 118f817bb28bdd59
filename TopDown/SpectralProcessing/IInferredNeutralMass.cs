using System.Collections.Generic;

namespace TopDown.SpectralProcessing
{
    /// <summary>
    /// A neutral mass inferred from observed peaks.
    /// </summary>
    public interface IInferredNeutralMass
    {
        double Score { get; }

        MassType MassType { get; }

        double Mass { get; }

        double Intensity { get; }

        double SumIntensity { get; }

        ICollection<IInferredChargeState> ChargeStates { get; }
    }
}
