/*
 * Holds a question set id, but JsonContent is always an empty dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ObsaVik.RequestTypes
{
	public class QuestionsData : BaseRequestType
	{
		public string QuestionSetId;

		public override IDictionary<string, object> JsonContent
		{
			get
			{
				return new Dictionary<string, object>();
			}
		}

	}
}
