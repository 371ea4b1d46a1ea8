using Renledor.Services;
using ObsaVik.ModelTypes;
using ObsaVik.Extensions;
using ObsaVik.TestsService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using MvvmCross.Platform;

namespace ObsaVik
{
	public abstract class AbstractTestsService : ITestsService
	{
        protected readonly IStatisticsService _statisticsService;

        protected readonly IQuestionService _questionService;

        protected readonly ITaskCacheService _taskCacheService;

        protected List<Question> _questionList;

        public abstract Question Next();

        public abstract IReadOnlyList<ReadOnlyCollection<bool>> PracticeScenarioResults
        {
            get;
        }

        public bool DoQuestionsExist { get; private set; }

        public QuestionSet QuestionSet { get; private set; }

        public int TotalQuestionCount { get; private set; }

        public int RemainingQuestionCount { get; protected set; }

        public virtual IReadOnlyList<bool> PracticeResults
        {
            get
            {
                return
                    new ReadOnlyCollection<bool>
                    (
                        _questionList.Select
                        (
                            x =>
                            {
                                var selected = x.SelectedOption;

                                // An option is selected, and it is the right one
                                return selected == x.CorrectOption() && selected != null;
                            }
                        ).ToList()
                    );
            }
        }

        public abstract IReadOnlyCollection<Question> AnsweredQuestions
        {
            get;
        }

        public abstract double RaschAbilityEstimate
        { get; }



        /// <summary>
        /// The constructor blocks on .Result while loading, so it must not be called on a thread
        /// those tasks need in order to finish.
        /// </summary>
        public AbstractTestsService(IStatisticsService statisticsService, IQuestionService questionService, QuestionSetCategory questionSetCategory, 
            QuestionSetType questionSetType)
		{
            _statisticsService = statisticsService;

            _questionService = questionService;

            if (questionSetCategory.SupportsPreCachingQuestions())
            {
                // Get pre-cached question data
                _taskCacheService = Mvx.Resolve<ITaskCacheService>();

                // The question set and questions come from the task cache, keyed by category and
                // type, so repeated construction reuses the loaded data.
                var questionSet = _taskCacheService.Cache(() => _questionService.QuestionSet(questionSetCategory, questionSetType).ToTask(),
                    Renledor.Services.TaskCacheServiceKeys.QuestionSet(questionSetCategory, questionSetType), false).Result;

                var questions = _taskCacheService.Cache(() => _questionService.Questions(questionSet).ToTask(), Renledor.Services.TaskCacheServiceKeys.Questions(questionSet), false).Result;

                QuestionSet = questionSet;

                DoQuestionsExist = questions.Any();
                _questionList = questions.ToList();

            } else
            {
                // Load straight from the question service at time of consumer access
                DoQuestionsExist = _questionService.QuestionSet(questionSetCategory, questionSetType).SelectMany(questionSet =>
                {
                    QuestionSet = questionSet;
                    return _questionService.Questions(questionSet);
                }).Select(questions =>
                    {
                        _questionList = questions.ToList();
                        // A null or empty question list sets DoQuestionsExist to false, but
                        // _questionList is assigned before this check, so a null source throws in
                        // ToList first.
                        return questions != null && questions.Count() > 0;
                    }).Take(1).ToTask().Result;

				if (questionSetCategory.HasImages())
				{
					// Only image-backed questions with a cached image are kept, so DoQuestionsExist
					// is counted again after this filter.
					_questionList = _questionList.Where(question => question.HasCachedImage).ToList();
					DoQuestionsExist = _questionList.Any();
				}
            }



            // Adaptive sets with a QuestionsPerTest value ask only that many questions, so the
            // total can be below the list size, for example 20 out of 150, but never above it.
            if (QuestionSet.QuestionsPerTest != null && QuestionSet.IsAdaptive(QuestionSet))
            {
                TotalQuestionCount = Math.Min((int)QuestionSet.QuestionsPerTest, _questionList.Count);
            } else
            {
                TotalQuestionCount = _questionList.Count();
            }

            // We start off the same as total, and set up in subclass as needed
            RemainingQuestionCount = TotalQuestionCount;
        }
	}
}
