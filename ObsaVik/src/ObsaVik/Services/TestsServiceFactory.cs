/*
 * Chooses which tests service to build for a question set. It keeps the newest one in the static
 * Current property, replacing the previous one on each call.
 */
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik.Services
{
	public class TestsServiceFactory
	{
		public TestsServiceFactory ()
		{
		}

		public static TestsService.ITestsService Current
		{
			get; private set;
		}

		public static TestsService.ITestsService TestsService(IStatisticsService statisticsService, IQuestionService questionService, QuestionSetCategory questionSetCategory, QuestionSetType questionSetType)
		{
			// Adaptive wins when a set is also scenario-based. Anything that is neither adaptive
			// nor scenario-based gets the sequential service.
			if (QuestionSet.IsAdaptive(questionSetCategory, questionSetType))
			{
				Current = new AdaptiveTestsService(statisticsService, questionService, questionSetCategory, questionSetType);
				return Current;
			}

			if (questionSetCategory.HasScenarios())
			{
				Current = new ScenarioTestsService(statisticsService, questionService, questionSetCategory, questionSetType);
				return Current;
			}

			Current = new SequentialTestsService(statisticsService, questionService, questionSetCategory, questionSetType);
			return Current;
		}
	}
}
