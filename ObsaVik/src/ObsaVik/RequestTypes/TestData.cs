/*
 * Request body for submitting a test: the test id, the ability estimate and one small map per
 * answer.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObsaVik.RequestTypes
{
	public class TestData : BaseRequestType
	{
		public class Answer
		{
			public string Id;
			public int Index;
			public IDictionary<string, object> JsonContent
			{
				get
				{
					return new Dictionary<string, object>
					{
					   {ApiKeys.Id, Id},
					   {ApiKeys.Index, Index}
					};
				}
			}
		}

		public string Id;

		public IEnumerable<Answer> Answers;

		public double RaschAbilityEstimate;

		public override IDictionary<string, object> JsonContent
		{
			get
			{
				// Answers must not be null, because Select on null throws. Each answer becomes its
				// own {id, index} dictionary, so three answers give a list of three.
				return new Dictionary<string, object>
				{
					{ApiKeys.Id, Id},
					{ApiKeys.RaschAbilityEstimate, RaschAbilityEstimate},
					{ApiKeys.Answers, Answers.Select(x => x.JsonContent).ToList()}
				};
			}
		}
	}
}
