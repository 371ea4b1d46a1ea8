/*
 * Request body for creating a guest account: the email and password, with userType always set to
 * the literal "guest".
 */
using System.Collections.Generic;
using Renledor.Services;
using MvvmCross.Platform;

namespace ObsaVik.RequestTypes
{
	public class GuestUserData : BaseRequestType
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
                    {ApiKeys.UserType, "guest"}
				};
			}
		}
	}
}
