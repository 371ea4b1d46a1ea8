/*
 * Statistics contract: the mean and the population and sample variance over read-only collections,
 * plus a Rasch ability estimate from difficulty statistics and scores.
 */
using System.Collections.Generic;

namespace Renledor.Services
{
    public interface IStatisticsService
    {
        double RaschAbilityEstimate(double meanDifficulty, double varianceOfDifficulty, int observedScore, int maximumPossibleScore);
        double Mean(IReadOnlyCollection<double> values);
        /// <summary>
        /// The optional preCalculatedMean lets a caller pass in a mean it has already computed. It
        /// defaults to null.
        /// </summary>
        double PopulationVariance(IReadOnlyCollection<double> values, double? preCalculatedMean = null);
        double SampleVariance(IReadOnlyCollection<double> values, double? preCalculatedMean = null);
    }
}
