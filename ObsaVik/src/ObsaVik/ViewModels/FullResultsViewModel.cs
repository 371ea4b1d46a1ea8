/*
 * Shows the results of a full test. While PercentileScore is null it shows a spinner and
 * "calculating" text; once it is set, it shows the score and the joined score paragraphs. Init
 * finds the category's Full question set. On the direct path it applies the scores already stored
 * on that set. Otherwise it posts the current answers and the ability estimate, and reads the
 * scores from the response. In both cases the cached question set is then removed, and back
 * navigation is unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using System.Threading;
using ObsaVik.ModelTypes;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using ObsaVik.ResponseTypes;
using ObsaVik.RequestTypes;
using ObsaVik.Services;
using Renledor.Services;
using ObsaVik.TestsService;
using ObsaVik.Extensions;

namespace ObsaVik.ViewModels
{
	public class FullResultsViewModel : BaseResultsViewModel
	{
		private bool _haveQuestionSetsUpdated;

		private int? _percentileScore;

		private string _paragraphText;

		protected DORTALIX.DisposeBag _disposeBag = new DORTALIX.DisposeBag();

		public bool HaveQuestionSetsUpdated
		{
			get { return _haveQuestionSetsUpdated; }
			set { SetProperty(ref _haveQuestionSetsUpdated, value); }
		}

		public int? PercentileScore
		{
			get { return _percentileScore; }
			set
			{
				// Besides this property, the dependent names are raised so that the spinner flags
				// and CompleteResultsText refresh with the score; MessageText changes only when
				// the value actually changed.
				if (SetProperty (ref _percentileScore, value, "PercentileScore", "ShowNetworkSpinner", "HideNetworkSpinner", "CompleteResultsText")) {
					if (value == null) {
						MessageText = SimpleStrings.CalculatingResultsTitle;
					} else {
						MessageText = SimpleStrings.AllDone;
					}
				}
			}
		}

		public bool ShowNetworkSpinner
		{
			get { return PercentileScore == null; }
		}

		public bool HideNetworkSpinner
		{
			get { return !ShowNetworkSpinner; }
		}

		private string _messageText = SimpleStrings.CalculatingResultsTitle;

		public string MessageText
		{
			get
			{ return _messageText; }
			set
			{ SetProperty(ref _messageText, value); }
		}

		public string ParagraphText
		{
			get { return _paragraphText; }
			set { SetProperty(ref _paragraphText, value, "ParagraphText", "CompleteResultsText"); }
		}

		public string CompleteResultsText
		{
			get
			{
				if (PercentileScore == null)
				{
					return SimpleStrings.CalculatingResultsText;
				} else
				{
					return SimpleStrings.YourResults + "\n\n" + ParagraphText + "\n\n" + SimpleStrings.ResultsTextCommonText;
				}
			}
		}

		public FullResultsViewModel(Renledor.Services.ITestCompositeService services) : base(services)
		{
			
		}

		public override async Task Init(QuestionSetCategory category, QuestionSetType type, bool direct)
		{
			await base.Init(category, type, direct);

			var questionSets = await _services.QuestionService.QuestionSets(Category).ToTask();

			// The first set of type Full supplies the TestId for the post and the Scores for the
			// direct path.
			var fullTest = questionSets.Where(x => x.Type == QuestionSetType.Full).Select(x => new SpecificTestViewModel(x)).FirstOrDefault();

			if (direct)
			{
				await InitDirect(fullTest);
			}
			else
			{
				InitIndirect(fullTest);
			}

			var questionSetKey = Renledor.Services.TaskCacheServiceKeys.QuestionSet(Category, type);
			_services.TaskCacheService.Remove(questionSetKey);

			// InitIndirect only subscribes and returns, so this flag, and with it closing, is set
			// before the post completes.
			HaveQuestionSetsUpdated = true;
		}

		private async Task InitDirect(SpecificTestViewModel fullTest)
		{
			// Waits half a second, then applies the scores already held on the question set, on
			// the main thread.
			await Task.Delay(500);

			InvokeOnMainThread(() => HandleSuccess(fullTest.QuestionSet.Scores));
		}

		private void InitIndirect(SpecificTestViewModel fullTest)
		{
			var testsService = ObsaVik.Services.TestsServiceFactory.Current;

			// Each answer carries the option's own Index through SelectedOptionIndex, which gives
			// -1 for an unanswered question.
			var answers = testsService.AnsweredQuestions.Select(x => new TestData.Answer
			{
				Id = x.Id,
				Index = x.SelectedOptionIndex()
			});

			var testData = new TestData
			{
				Answers = answers,
				Id = fullTest.TestId,
				RaschAbilityEstimate = testsService.RaschAbilityEstimate
			};

			var cts = new CancellationTokenSource();

			// The token source and the subscription go into the dispose bag so that both are
			// released together with it.
			_disposeBag.Add(cts);

			_disposeBag.Add(
				RestService.SharedRestService.PostTest(testData, cts.Token).Subscribe(
					res =>
					{
						if (res.Success)
						{
							HandleSuccess(res.Scores);
							_services.TaskCacheService.Remove(Renledor.Services.TaskCacheServiceKeys.QuestionServiceUpdateQuestionSets);
							// After a successful post, the cached question-set update is removed
							// and started again without awaiting it, so a fresh update runs.
							_services.TaskCacheService.Cache(_services.QuestionService.UpdateQuestionSetsAsync, Renledor.Services.TaskCacheServiceKeys.QuestionServiceUpdateQuestionSets, Renledor.Services.TaskCacheServiceKeys.SuccessPredicate, false).Forget();
						}
						else
						{
							LogService.SharedLogService.Error(res.ErrorMessage);

							ShowViewModel<StandardErrorViewModel>(new StandardErrorViewModelDetails()
							{
								ErrorMessage = res.ErrorMessage,
								DefaultErrorMessageKey = string.Empty
							});
						}
					},
					ex =>
					{
						LogService.SharedLogService.Error(string.Format("Post test raised exception {0}", ex.Message));

						// An exception carries no server text, so the error view falls back to the
						// post-test error key; a failed response instead passes the server message
						// with an empty key.
						ShowViewModel<StandardErrorViewModel>(new StandardErrorViewModelDetails()
						{
							ErrorMessage = string.Empty,
							DefaultErrorMessageKey = ErrorKeys.PostTestDataErrorKey
						});

					},
					() => { }
				)
			);
		}

		protected virtual void HandleSuccess(List<Score> scores)
		{
			// Each paragraph is prefixed with two line breaks and Trim removes the leading ones;
			// for example, "A" and "B" give "\n\nA\n\nB", which becomes "A\n\nB".
			ParagraphText = scores.Select(x => x.ParagraphText).Aggregate(string.Empty, (s, x) => s = s + "\n\n" + x).Trim();
			PercentileScore = scores[0].Percentile;
		}

		/// <summary>
		/// Returning false blocks the back navigation until Init has set HaveQuestionSetsUpdated.
		/// </summary>
		protected override bool CloseViewModel()
		{
			// Only allow back once the question sets have been updated
			if (HaveQuestionSetsUpdated)
			{
				return Close(this);
			} else
			{
				return false;
			}
		}
	}
}
