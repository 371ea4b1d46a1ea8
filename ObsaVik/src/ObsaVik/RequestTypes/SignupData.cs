/*
 * Request body for account signup: the first name, last name, email and password.
 */
using Renledor.Services;
using MvvmCross.Platform;
using System.Collections.Generic;

namespace ObsaVik.RequestTypes
{
	public class SignupData : BaseRequestType
	{
		public string FirstName;
		public string LastName;
		public string EmailAddress;
		public string Password;

		public override IDictionary<string, object> JsonContent
		{
			get
			{
				// The configuration service is resolved each time the body is built. With email
				// links on, the four account fields go alone; with them off, deviceType "android"
				// is added as a fifth entry.
				if (Mvx.Resolve<IConfigurationService>().UseEmailLinks)
				{
					return new Dictionary<string, object>
					{
						{ApiKeys.FirstName, FirstName},
						{ApiKeys.LastName, LastName},
						{ApiKeys.EmailAddress, EmailAddress},
						{ApiKeys.Password, Password}
					};
				}
				else
				{
					return new Dictionary<string, object>
					{
						{ApiKeys.FirstName, FirstName},
						{ApiKeys.LastName, LastName},
						{ApiKeys.EmailAddress, EmailAddress},
						{ApiKeys.Password, Password},
						{ApiKeys.DeviceType, "android"}
					};
				}
			}
		}
	}
}
