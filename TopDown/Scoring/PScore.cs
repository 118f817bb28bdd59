using System;

namespace TopDown.Scoring
{
    /// <summary>
    /// The Poisson P-score of Meng et al., Nature Biotechnology 19 (2001) 952: the chance that a
    /// random sequence explains at least as many of the observed fragments.
    /// </summary>
    public class PScore
    {
        /// <summary>
        /// The average mass of a residue, which spaces the theoretical fragments.
        /// </summary>
        public const double AverageResidueMass = 110.0;

        private readonly double _expectedRandomMatches;
        private readonly bool _calculateExpectation;
        private readonly int _candidateCount;

        /// <summary>
        /// The tolerance is in Da. With calculateExpectation the score is the expected number of
        /// the candidateCount candidates that match as well by chance (P times the count);
        /// without it, the chance that the best of them does (1 - (1 - P)^count, which is P for a
        /// single candidate).
        /// </summary>
        public PScore(int fragmentCount, double tolerance, int ionTypeCount, bool calculateExpectation, int candidateCount)
        {
            _expectedRandomMatches = fragmentCount * 2 * tolerance * ionTypeCount / AverageResidueMass;
            _calculateExpectation = calculateExpectation;
            _candidateCount = candidateCount;
        }

        /// <summary>
        /// 1 with no matches. The tail is summed from its first term up, in logarithms, so a good
        /// match gives a small positive score, never 0 (at the least the smallest positive double).
        /// </summary>
        public double Calculate(int matchedCount)
        {
            var p = Math.Max(PoissonTail(_expectedRandomMatches, matchedCount), double.Epsilon);
            if (_calculateExpectation)
            {
                return p * _candidateCount;
            }

            return _candidateCount == 1 ? p : -double.ExpM1(_candidateCount * double.LogP1(-p));
        }

        /// <summary>
        /// P(X >= n) for X Poisson with mean x: the sum over i >= n of e^-x x^i / i!.
        /// </summary>
        private static double PoissonTail(double x, int n)
        {
            if (n <= 0)
            {
                return 1.0;
            }

            if (x <= 0)
            {
                return 0.0;
            }

            var logX = Math.Log(x);
            var logFactorial = 0.0;
            for (var i = 2; i <= n; i++)
            {
                logFactorial += Math.Log(i);
            }

            // Terms relative to the first one, exp(logFirst) * sum of ratios; past i = x each
            // term is smaller than the one before, so the loop stops once they no longer count.
            var logFirst = -x + n * logX - logFactorial;
            var sum = 1.0;
            var term = 1.0;
            for (var i = n + 1; term > sum * 1e-17 || i <= x; i++)
            {
                term *= x / i;
                sum += term;
            }

            return Math.Min(1.0, Math.Exp(logFirst + Math.Log(sum)));
        }
    }
}
