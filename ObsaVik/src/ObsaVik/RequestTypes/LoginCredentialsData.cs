/*
 * Login request body holding the email and password. A fixed ttl value, the same on every login,
 * is added to it.
 */
using System.Collections.Generic;

namespace ObsaVik.RequestTypes
{
    public class LoginCredentialsData : BaseRequestType
    {
		public string Email;
		public string Password;

        public override IDictionary<string, object> JsonContent
        {
            get
            {
                return new Dictionary<string, object>
				{ 
					{ApiKeys.EmailAddress, Email},
					{ApiKeys.Password, Password},
				    {ApiKeys.Ttl, 31536000}
				};
            }
        }

    }
}
