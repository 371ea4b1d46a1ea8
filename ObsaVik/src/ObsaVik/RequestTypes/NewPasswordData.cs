/*
 * Request body for setting a new password, sending the email, the reset token and the new password
 * together.
 */
using System.Collections.Generic;

namespace ObsaVik.RequestTypes
{
	public class NewPasswordData : BaseRequestType
	{
		public string Email;
		public string ResetToken;
		public string Password;
		
		public override IDictionary<string, object> JsonContent
		{
			get
			{
				return new Dictionary<string, object>
				{
					{ApiKeys.EmailAddress, Email},
					{ApiKeys.ResetToken, ResetToken},
					{ApiKeys.Password, Password}
				};
			}
		}
	}
}
