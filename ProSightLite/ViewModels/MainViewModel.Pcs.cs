using MathNet.Numerics.Distributions;
using MathNet.Numerics.Integration;

namespace ProSightLite.ViewModels
{
    public partial class MainViewModel
    {
        /// <summary>
        /// The probability of the distribution above centerResult: its density integrated from
        /// centerResult to rightEnd, past which the density is 0 in double precision.
        /// </summary>
        private static double EvaluatePcsFunction(Gamma distribution, double rightEnd, double centerResult)
        {
            return DoubleExponentialTransformation.Integrate(distribution.Density, centerResult, rightEnd, 1e-10);
        }
    }
}
