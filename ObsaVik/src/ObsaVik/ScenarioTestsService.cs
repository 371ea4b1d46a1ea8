/*
 * Keeps the sequential question order. Answered questions and per-scenario practice results come
 * from two settable properties that a caller fills in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik
{
	public class ScenarioTestsService : SequentialTestsService
	{
		public ScenarioTestsService(IStatisticsService statisticsService, IQuestionService questionService, QuestionSetCategory questionSetCategory, QuestionSetType questionSetType)
			: base(statisticsService, questionService, questionSetCategory, questionSetType)
		{
			_nextQuestionIndex = 0;
		}

		public override IReadOnlyList<ReadOnlyCollection<bool>> PracticeScenarioResults
		{
			get
			{
				return TemporaryPracticeScenarioResults;
			}
		}

		public override IReadOnlyCollection<Question> AnsweredQuestions
		{
			get
			{
				// TemporaryScenarios must be set before this is read, because SelectMany throws on
				// a null source. Questions are flattened in scenario order.
				return new ReadOnlyCollection<Question>(TemporaryScenarios.SelectMany(x => x.Questions).ToList());
			}
		}

		public ReadOnlyCollection<Scenario> TemporaryScenarios
		{
			get;
			set;
		}

		public ReadOnlyCollection<ReadOnlyCollection<bool>> TemporaryPracticeScenarioResults
		{
			get;
			set;
		}
	}
}
