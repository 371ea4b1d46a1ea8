/*
 * Request body for submitting an activation code; JsonContent sends the code and the user id under
 * their API keys.
 */
using System.Collections.Generic;

namespace ObsaVik.RequestTypes
{
	public class ActivationCodeData : BaseRequestType
	{
		public string ActivationCode;
		public string UserId;
		public override IDictionary<string, object> JsonContent
		{
			get
			{
				return new Dictionary<string, object>
				{
					{ApiKeys.ActivationCode, ActivationCode},
					{ApiKeys.ActivationCodeUserId, UserId}
				};
			}
		}
	}
}
