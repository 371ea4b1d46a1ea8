/*
 * Parses a JSON array of test objects, each holding a questionSets array and a scores list, into
 * QuestionSet models grouped by category. ParseQuestionSetDictionaries first flattens the nested
 * sets, keeping only those with a category and copying the parent's id (as testId) and scores into
 * each one. The async handler then collects the distinct categories and, for each, builds the
 * matching sets through BuildQuestionSet, which reads scalar fields, intro-screen flags, scores
 * and pre-test screens. On failure it sets an error key and logs the body, leaving QuestionSets
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using DORTALIX;
using ObsaVik.ModelTypes;
using Newtonsoft.Json;

namespace ObsaVik.ResponseTypes
{
	public class QuestionSetsResponse : BaseResponse
	{
		const string _categoryKey = "category";
		const string _idKey = "id";
		const string _typeKey = "type";
		const string _introScreensKey = "introScreens";
		const string _environmentKey = "environment";
		const string _interruptionsKey = "interruptions";
		const string _instructionsKey = "instructions";
		const string _doneKey = "done";
		const string _algorithmKey = "algorithm";
		const string _normGroupMeanKey = "normGroupMean";
		const string _normGroupSDKey = "normGroupSD";
		/// <summary>
		/// The JSON field timeLimit feeds QuestionSet.TimePerQuestion.
		/// </summary>
		const string _timePerQuestionKey = "timeLimit";
		/// <summary>
		/// The JSON field noOfQuestions feeds QuestionSet.QuestionsPerTest.
		/// </summary>
		const string _questionsPerTestKey = "noOfQuestions";
		const string _guestPermittedKey = "guestPermitted";
		const string _questionSetsKey = "questionSets";
		const string _testIdKey = "testId";
		const string _preTestScreensKey = "preTestScreens";
		const string _htmlFullKey = "htmlFull";
		const string _screenKey = "screen";
		const string _zScoreKey = "ZScore";
		const string _tScoreKey = "TScore";
		const string _rawScoreKey = "rawScore";
		const string _stenScoreKey = "sten";
		const string _percentileKey = "percentile";
		const string _paragraphTextKey = "paragraphText";
		const string _dateCompletedKey = "dateCompleted";
		const string _scoresKey = "scores";
		const string _constructTypeKey = "constructType";

		public QuestionSetsResponse (HttpResponseMessage response) : base(response)
		{
		}

		/// <summary>
		/// Keyed by category string; each list keeps its sets in the order they appear in the
		/// flattened response.
		/// </summary>
		public Dictionary<string, List<QuestionSet>> QuestionSets { get; private set; }

		/// <summary>
		/// Reads timeLimit as a nullable double and turns a negative value into null, so -1 and a
		/// missing key both give null, while 0 is kept.
		/// </summary>
		double? ParseTimePerQuestion (Dictionary<string, object> questionSetJson)
		{
			var timePerQuestion = questionSetJson.GetValueOrFallback (_timePerQuestionKey, (double?)null);
			if (timePerQuestion.HasValue)
			{
				if (timePerQuestion.HasValue && timePerQuestion < 0)
				{
					timePerQuestion = null;
				}
			}
			return timePerQuestion;
		}

		/// <summary>
		/// Same rule as ParseTimePerQuestion for the question count: -5 becomes null, 0 and
		/// positive counts pass through.
		/// </summary>
		int? ParseQuestionsPerTest (Dictionary<string, object> questionSetJson)
		{
			var questionsPerTest = questionSetJson.GetValueOrFallback (_questionsPerTestKey, (int?)null);
			if (questionsPerTest.HasValue)
			{
				if (questionsPerTest.HasValue && questionsPerTest < 0)
				{
					questionsPerTest = null;
				}
			}
			return questionsPerTest;
		}

		QuestionSet BuildQuestionSet (Dictionary<string, object> questionSetJson)
		{
			// introScreens is indexed directly, so every set must carry that key or a
			// KeyNotFoundException is thrown; each screen flag falls back to false when absent.
			var introScreens = JsonUtility.JObjectOrDotNetConversion<Dictionary<string, bool>>(questionSetJson [_introScreensKey]);
			return new QuestionSet {
				Id = questionSetJson.GetValueOrFallback (_idKey, (string)null),
				Category = QuestionSet.ToCategory (questionSetJson.GetValueOrFallback (_categoryKey, (string)null)),
				Type = QuestionSet.ToType (questionSetJson.GetValueOrFallback (_typeKey, (string)null)),
				Algorithm = questionSetJson.GetValueOrFallback (_algorithmKey, (string)null),
				ShowEnvironmentScreen = introScreens.GetValueOrFallback (_environmentKey, false),
				ShowInstructionsScreen = introScreens.GetValueOrFallback (_instructionsKey, false),
				ShowInterruptionsScreen = introScreens.GetValueOrFallback (_interruptionsKey, false),
				ShowDoneScreen = introScreens.GetValueOrFallback (_doneKey, false),
				NormGroupMean = questionSetJson.GetValueOrFallback (_normGroupMeanKey, (double?)null),
				NormGroupSD = questionSetJson.GetValueOrFallback (_normGroupSDKey, (double?)null),
				TimePerQuestion = ParseTimePerQuestion (questionSetJson),
				QuestionsPerTest = ParseQuestionsPerTest (questionSetJson),
				GuestPermitted = questionSetJson.GetValueOrFallback (_guestPermittedKey, false),
				TestId = questionSetJson.GetValueOrFallback (_testIdKey, (string)null),
				Scores = ParseScores (questionSetJson),
				PreTestScreens = ParsePreTestScreens (questionSetJson)
			};
		}

		/// <summary>
		/// Filters all flattened sets once per category, so the work grows with categories times
		/// sets; the string cast assumes category always holds a string.
		/// </summary>
		List<QuestionSet> BuildQuestionSets (string category, List<Dictionary<string, object>> questionSetsJson)
		{
			var matchingQuestionSets = questionSetsJson.Where(questionSet => (string)questionSet[_categoryKey] == category);
			return matchingQuestionSets.Select(questionSetJson => BuildQuestionSet(questionSetJson)).ToList();
		}

		/// <summary>
		/// A missing preTestScreens key gives an empty list. Entries without htmlFull are skipped,
		/// and screen stays an empty string when absent; the as casts give null for non-string
		/// values.
		/// </summary>
		List<PreTestScreen> ParsePreTestScreens (Dictionary<string, object> responseDictionary)
		{
			if (!responseDictionary.ContainsKey (_preTestScreensKey))
			{
				return new List<PreTestScreen>();
			}

			var preTestScreens = new List<PreTestScreen> ();
			var screensJson = JsonUtility.JObjectOrDotNetConversion<List<object>>(responseDictionary [_preTestScreensKey]);
			foreach (var screenJson in screensJson) {
				var screenDict = JsonUtility.JObjectOrDotNetConversion<Dictionary<string, object>>(screenJson);
				if (!screenDict.ContainsKey (_htmlFullKey))
				{
					continue;
				}
				var html = screenDict [_htmlFullKey] as string;
				var screen = string.Empty;
				if (screenDict.ContainsKey (_screenKey))
				{
					screen = screenDict [_screenKey] as string;
				}
				preTestScreens.Add (new PreTestScreen { Html = html, Screen = screen });
			}

			return preTestScreens;
		}

		List<Dictionary<string, object>> ParseQuestionSetDictionaries(List<Dictionary<string, object>> responseList)
		{
			var questionSets = new List<Dictionary<string, object>> ();
			foreach (var questionSetCollectionJson in responseList)
			{
				// questionSets is indexed directly, so each top-level object must have it.
				var questionSetJsons = JsonUtility.JObjectOrDotNetConversion<List<Dictionary<string, object>>>(questionSetCollectionJson [_questionSetsKey]);
				foreach (var questionSetJson in questionSetJsons) {
					if (questionSetJson.ContainsKey (_categoryKey)) {
						// testId and scores are copied onto each child so BuildQuestionSet can
						// read them from the set alone; any value the child had under those keys
						// is overwritten. scores is indexed directly, so every parent must carry
						// it.
						questionSetJson [_testIdKey] = questionSetCollectionJson.GetValueOrFallback (_idKey, (string)null);
						questionSetJson [_scoresKey] = questionSetCollectionJson [_scoresKey];
						questionSets.Add (questionSetJson);
					}
				}
			}
			return questionSets;
		}

		/// <summary>
		/// Missing scores give an empty list. Numeric fields fall back to 0.0, and percentile is
		/// read as a double and truncated to int, so 72.9 becomes 72.
		/// </summary>
		List<Score> ParseScores (Dictionary<string, object> responseDictionary)
		{
			if (!responseDictionary.ContainsKey (_scoresKey))
			{
				return new List<Score>();
			}

			var scores = new List<Score> ();
			var scoresJson = JsonUtility.JObjectOrDotNetConversion<List<object>>(responseDictionary [_scoresKey]);
			foreach(var scoreJson in scoresJson)
			{
				var scoreDict = JsonUtility.JObjectOrDotNetConversion<Dictionary<string, object>>(scoreJson);
				var score = new Score 
				{ 
					RawScore = scoreDict.GetValueOrFallback(_rawScoreKey, 0.0), 
					ZScore = scoreDict.GetValueOrFallback(_zScoreKey, 0.0), 
					TScore = scoreDict.GetValueOrFallback(_tScoreKey, 0.0),
					StenScore = scoreDict.GetValueOrFallback(_stenScoreKey, 0.0),
					Percentile = (int)scoreDict.GetValueOrFallback(_percentileKey, 0.0),
					ParagraphText = scoreDict.GetValueOrFallback(_paragraphTextKey, (string)null),
					ConstructType = scoreDict.GetValueOrFallback (_constructTypeKey, (string)null)
				};
				scores.Add (score);
			}

			return scores;
		}
			
		protected async override void AssignFromHttpResponseContent (HttpContent responseContent)
		{
			var questionSets = new Dictionary<string, List<QuestionSet>>();
			var responseString = await responseContent.ReadAsStringAsync ();

			if (Success)
			{
				var jsonResponse = JsonConvert.DeserializeObject<List<Dictionary<string, object>>> (responseString);
				var questionSetsJson = ParseQuestionSetDictionaries (jsonResponse);
				// Distinct uses ordinal, case-sensitive string equality, so "A" and "a" form
				// separate groups.
				var categories = questionSetsJson.Select (questionSetResponse => (string)questionSetResponse [_categoryKey]).Distinct ();
				foreach (var category in categories) {
					questionSets [category] = BuildQuestionSets(category, questionSetsJson);
				}
				QuestionSets = questionSets;
			}
			else
			{
				ErrorKey = "DownloadQuestionSetsUnknownErrorKey";
				LogService.SharedLogService.Error (string.Format ("Get question sets returned error response {0}", responseString));
			}
		}
	}
}
