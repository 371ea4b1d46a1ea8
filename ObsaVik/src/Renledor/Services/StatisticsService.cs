/*
 * Computes a mean, population and sample variances, and a Rasch-style ability estimate from a raw
 * score; both variance methods accept a precomputed mean so callers can skip the extra pass
 * through Mean.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Renledor.Services
{
    public class StatisticsService : IStatisticsService
    {
        #region Constructor

        public StatisticsService()
        {

        }

        #endregion

        #region IStatisticsService Implementation

        public double RaschAbilityEstimate(double mean, double variance, int observedScore, int maximumPossibleScore)
        {
            double adjustedMaxScore = (double)maximumPossibleScore - (double)observedScore;
            // A zero score would give log(0); e.g. observed 0 of 10 becomes 1 right against 9
            // remaining, so log(1/9) ≈ -2.197.
            if (adjustedMaxScore == maximumPossibleScore)
            { // minimum score fix: count one right answer, so the log stays finite
                observedScore = 1;
                adjustedMaxScore = maximumPossibleScore - 1;
            }
            // A perfect score would divide by zero; e.g. 10 of 10 becomes log(10/1) ≈ 2.303.
            if (adjustedMaxScore == 0)
            { // perfect score fix
                adjustedMaxScore = 1;
            }
            double raschScore = Math.Log((double)observedScore / adjustedMaxScore);

            // Scales the logit spread; a variance of 2.9 gives sqrt(2) ≈ 1.414.
            double varianceCorrection = Math.Sqrt(1 + (variance / 2.9));

            return mean + (raschScore * varianceCorrection);
        }

        public double Mean(IReadOnlyCollection<double> values)
        {
            double sum = values.Sum();
            int count = values.Count();
            return sum / count;
        }

        public double PopulationVariance(IReadOnlyCollection<double> values, double? preCalculatedMean = null)
        {
            double mean = preCalculatedMean ?? Mean(values);

            int count = values.Count();
            double sumSquared = values.Sum(x => (x - mean) * (x - mean));
            return sumSquared / count;
        }

        public double SampleVariance(IReadOnlyCollection<double> values, double? preCalculatedMean = null)
        {
            double mean = preCalculatedMean ?? Mean(values);

            int count = values.Count();
            double sumSquared = values.Sum(x => (x - mean) * (x - mean));
            // Divides by n-1, so a single value yields 0/0, which is NaN.
            return sumSquared / (count - 1);
        }

        #endregion
    }
}
