/*
 * Serves questions adaptively. Each call to Next recomputes an ability estimate from the questions
 * already served, then picks a remaining question whose difficulty fits that estimate, and finally
 * moves the question from the pool to the served list. While responses are all correct or all
 * wrong, a simple step rule sets the estimate. Once both correct and wrong answers exist, the
 * statistics service's Rasch estimate takes over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik
{
	public class AdaptiveTestsService : AbstractTestsService
	{
		/// <summary>
		/// Current ability estimate. It is recomputed before every selection and read by
		/// GetQuestion to set the target difficulty.
		/// </summary>
		private double _simpleAbilityEstimate;

		private List<Question> _answeredQuestions = new List<Question>();

		public AdaptiveTestsService (IStatisticsService statisticsService, IQuestionService questionService, QuestionSetCategory questionSetCategory, QuestionSetType questionSetType):
			base(statisticsService, questionService, questionSetCategory, questionSetType)
		{

		}

		public override IReadOnlyCollection<Question> AnsweredQuestions
		{
			get
			{
				return new ReadOnlyCollection<Question>(_answeredQuestions);
			}
		}

		public override Question Next()
		{
			if (RemainingQuestionCount == 0)
			{
				return null;
			}

			var nextQuestion = DetermineNextQuestion();

			// The question is recorded as served before it is answered. An unset SelectedOption
			// counts as wrong everywhere in this class.
			_answeredQuestions.Add(nextQuestion);

			_questionList.Remove(nextQuestion);
			RemainingQuestionCount--;

			return nextQuestion;
		}

		private Question DetermineNextQuestion()
		{
			CalculateRunningEstimate();

			return GetQuestion();
		}

		private void CalculateRunningEstimate()
		{
			if (_answeredQuestions.Count == 0)
			{
				_simpleAbilityEstimate = QuestionSet.NormGroupMean.Value;
			}

			// The step rule applies unless at least one correct and at least one wrong answer
			// exist. Example: a first difficulty of 1.2 followed by two correct answers gives
			// 1.2+0.4=1.6, then 2.0. With no answers the loop is skipped and the norm mean stays.
			if (!(_answeredQuestions.Any(x => x.SelectedOption == x.CorrectOption() && x.SelectedOption != null)
			      && _answeredQuestions.Any(x => x.SelectedOption != x.CorrectOption() || x.SelectedOption == null)))
			{
				double estimate = 0.00;

				foreach (var question in _answeredQuestions)
				{
					// The first question seeds the estimate with its difficulty.
					if (question == _answeredQuestions[0])
					{
						estimate = question.Difficulty.Value;
					}

					if (question.SelectedOption == question.CorrectOption() && question.SelectedOption != null)
					{
						estimate += 0.4; 
					}
					else
					{
						estimate -= 0.4;
					}

					_simpleAbilityEstimate = estimate;
				}
			}
			else
			{
				_simpleAbilityEstimate = CalculateRaschEstimate(_answeredQuestions);
			}

			LogService.SharedLogService.Error(string.Format("Estimated difficulty: {0}", _simpleAbilityEstimate));
		}


		public override double RaschAbilityEstimate
		{
			get
			{
				return CalculateRaschEstimate(_answeredQuestions);
			}
		}

		public List<Question> GetQuestions()
		{
			return _questionList;
		}

		private Question GetQuestion()
		{
			if (_questionList == null || _questionList.Count == 0)
			{
				return null;
			}

			Question nextQ;

			if (_answeredQuestions.Count == 0)
			{
				LogService.SharedLogService.Error(string.Format("Target range: {0} - {1}", _simpleAbilityEstimate - 0.5, _simpleAbilityEstimate));

				// Nullable comparisons are false for a null difficulty, so such questions never
				// enter this window. With a norm mean of 0.0, the window is the open range from
				// -0.5 to 0.0.
				var searchSet = _questionList.Where(q => q.Difficulty < _simpleAbilityEstimate && q.Difficulty > _simpleAbilityEstimate - 0.5);

				//Get a random question from the search set
				Random random = new Random();
				// With an empty set, Next(0,0) returns 0 and FirstOrDefault yields null, which
				// triggers the fallback to the list's first question.
				int index = random.Next(0, searchSet.Count());

				nextQ = searchSet.Skip(index).FirstOrDefault();

				if (nextQ == null)
				{
					nextQ = _questionList.First();

					LogService.SharedLogService.Error("No question in range");
				}
			}
			else
			{
				double targetDifficulty = _simpleAbilityEstimate;

				if (_answeredQuestions.Any(x => x.SelectedOption == x.CorrectOption() && x.SelectedOption != null)
					&& _answeredQuestions.Any(x => x.SelectedOption != x.CorrectOption() || x.SelectedOption == null))
				{
					// Once answers are mixed, the Rasch estimate is targeted 0.7 lower. OrderBy is
					// stable, so ties go to the earliest question in the list.
					targetDifficulty -= 0.7;
				}

				LogService.SharedLogService.Error(string.Format("Target: {0}", targetDifficulty));

				nextQ = _questionList.OrderBy(q => Math.Abs(q.Difficulty.Value - targetDifficulty)).First();
			}

			return nextQ;
		}

		private double CalculateRaschEstimate(List<Question> answeredQuestions)
		{
			// A missing difficulty is averaged in as 0.0.
			ReadOnlyCollection<double> difficultyValues = new ReadOnlyCollection<double>(
				_answeredQuestions.Select(x => x.Difficulty.HasValue ? x.Difficulty.Value : 0.0).ToList());

			double mean = _statisticsService.Mean(difficultyValues);
			double sampleVariance = _statisticsService.SampleVariance(difficultyValues, mean);

			// The score is the correct count over the number served so far, so 3 correct out of 5
			// served passes 3 and 5.
			int observedScore = ObservedScore;
			int maxPossibleScore = MaximumPossibleScoreSoFar;

			return _statisticsService.RaschAbilityEstimate(mean, sampleVariance, observedScore, maxPossibleScore);
		}

		private int MaximumPossibleScoreSoFar
		{
			get
			{
				return _answeredQuestions.Count();
			}
		}

		private int ObservedScore
		{
			get
			{
				return _answeredQuestions.Count(x => x.SelectedOption == x.CorrectOption() && x.SelectedOption != null);
			}
		}

		public override IReadOnlyList<ReadOnlyCollection<bool>> PracticeScenarioResults
		{
			get
			{
				return null;
			}
		}

		public override IReadOnlyList<bool> PracticeResults
		{
			get
			{
				// One flag per served question, in serving order. A flag is true only for a
				// non-null selection that matches the correct option.
				return new ReadOnlyCollection<bool>(
				 _answeredQuestions.Select(x => x.SelectedOption == x.CorrectOption() && x.SelectedOption != null).ToList());
			}
		}
	}
}
