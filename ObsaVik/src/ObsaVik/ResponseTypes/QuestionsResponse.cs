/*
 * Converts a JSON array of question objects into Question models, then rejects the whole batch if
 * any question has no options or fewer than two. On rejection Questions stays unset, Success is
 * cleared and StatusCode is forced to 300, with the same error key as the HTTP failure path, so
 * callers see one failure shape for both cases.
 */
using System.Collections.Generic;
using System.Linq;
using ObsaVik.ModelTypes;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;
using System;

namespace ObsaVik.ResponseTypes
{
	public class QuestionsResponse : BaseResponse
	{
		const string _idKey = "id";
		const string _codeKey = "code";
		const string _optionsKey = "options";
		const string _questionsetIdKey = "questionSetId";
		const string _heroTextKey = "heroText";
		const string _heroImageKey = "heroImage";
		const string _heroImageUrlKey = "heroImageUrl";
		const string _blurbKey = "blurb";
		const string _smallTextKey = "smallText";
		const string _optionLayoutKey = "optionLayout";
		const string _timeLimitKey = "timeLimit";
		const string _difficultyKey = "difficulty";
		const string _scenarioIdKey = "scenarioTypeId";
		const string _explanationKey = "explanation";
		const string _orderKey = "order";

		public List<Question> Questions;

		public QuestionsResponse (HttpResponseMessage response) : base(response)
		{
		}

		/// <summary>
		/// Each field is copied only when its key exists, so absent keys leave the Question
		/// defaults, including a null Options.
		/// </summary>
		Question BuildQuestion (Dictionary<string, object> questionJson)
		{
			Question question = new Question ();
			questionJson.AssignIfExists (ref question.Id, _idKey);
			questionJson.AssignIfExists (ref question.Code, _codeKey);
			questionJson.AssignIfExists (ref question.Options, _optionsKey);
			questionJson.AssignIfExists (ref question.QuestionSetId, _questionsetIdKey);
			questionJson.AssignIfExists (ref question.HeroText, _heroTextKey);
			questionJson.AssignIfExists (ref question.HeroImage, _heroImageKey);
			questionJson.AssignIfExists (ref question.HeroImageUrl, _heroImageUrlKey);
			questionJson.AssignIfExists (ref question.Blurb, _blurbKey);
			questionJson.AssignIfExists (ref question.SmallText, _smallTextKey);
			questionJson.AssignIfExists (ref question.OptionLayout, _optionLayoutKey);
			questionJson.AssignIfExists (ref question.TimeLimit, _timeLimitKey);
			questionJson.AssignIfExists (ref question.Difficulty, _difficultyKey);
			questionJson.AssignIfExists (ref question.ScenarioTypeId, _scenarioIdKey);

			questionJson.AssignIfExists (ref question.Explanation, _explanationKey);
			questionJson.AssignIfExists (ref question.Order, _orderKey);

			return question;
		}

		protected async override void AssignFromHttpResponseContent (HttpContent responseContent)
		{
			var responseString = await responseContent.ReadAsStringAsync ();

			if (Success)
			{
				var jsonResponse = JsonConvert.DeserializeObject<List<Dictionary<string, object>>> (responseString);

				var questions = jsonResponse.Select (questionDict => BuildQuestion (questionDict)).ToList ();

				// A question with a null Options or a single option counts as malformatted; one
				// with two options passes.
				var malformattedQuestions = questions.Where (question => question.Options == null || question.Options.Count() <= 1);
				// One bad question discards every question in the reply rather than just dropping
				// that question.
				if (malformattedQuestions.Count() == 0)
				{
					Questions = questions;
				}
				else
				{
					ErrorKey = "DownloadQuestionsUnknownErrorKey";
					LogService.SharedLogService.Error (string.Format ("Get questions returned one or more malformatted questions {0}", responseString));
					// Success and StatusCode are reset here because the HTTP call itself
					// succeeded; only the content check failed.
					Success = false;
					StatusCode = (HttpStatusCode)300;
				}
			}
			else
			{
				ErrorKey = "DownloadQuestionsUnknownErrorKey";
				LogService.SharedLogService.Error (string.Format ("Get questions returned error response {0}", responseString));
			}
		}
	}
}
