/*
 * Wraps the outcome of an image download pass over questions as a response object built on a
 * synthetic 200 HTTP message rather than a real reply. Success is derived from the failed-download
 * list instead of from HTTP.
 */
using ObsaVik.ModelTypes;
using System.Net;
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;

namespace ObsaVik.ResponseTypes
{
	public class QuestionImagesResponse : BaseResponse
	{
		public QuestionImagesResponse (List<Question> questionsWithoutImages, List<Question> questionsWithImages, List<Question> questionsWithFailedDownloads, string errorMessage, string errorKey)
			: base(new HttpResponseMessage{ StatusCode = HttpStatusCode.OK })
		{
			QuestionsWithoutImages = questionsWithoutImages;
			QuestionsWithImages = questionsWithImages;
			QuestionsWithFailedDownloads = questionsWithFailedDownloads;
			// A null or empty failed list counts as success; one failed question makes Success
			// false.
			Success = questionsWithFailedDownloads == null || questionsWithFailedDownloads.Count () == 0;
			ErrorKey = errorKey;
			ErrorMessage = errorMessage;
			// StatusCode mirrors Success: 200 when no downloads failed, otherwise 300.
			if (Success)
			{
				this.StatusCode = HttpStatusCode.OK;
			}
			else
			{
				this.StatusCode = (HttpStatusCode)300;
			}
		}

		public List<Question> QuestionsWithoutImages {
			get;
			private set;
		}

		public List<Question> QuestionsWithImages {
			get;
			private set;
		}

		public List<Question> QuestionsWithFailedDownloads {
			get;
			private set;
		}

		/// <summary>
		/// No body is parsed here; all state comes from the constructor arguments.
		/// </summary>
		protected override void AssignFromHttpResponseContent (HttpContent responseContent)
		{
		}
	}
}
