/*
 * Carries a list of questions, but JsonContent is always an empty dictionary.
 */
using System.Collections.Generic;
using ObsaVik.ModelTypes;

namespace ObsaVik.RequestTypes
{
	public class QuestionImagesData : BaseRequestType
	{
		public List<Question> Questions;

		public override IDictionary<string, object> JsonContent
		{
			get
			{
				return new Dictionary<string, object>();
			}
		}
	}
}
