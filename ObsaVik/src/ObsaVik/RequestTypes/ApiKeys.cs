/*
 * Holds the JSON key names that the request types put into their JsonContent dictionaries.
 * Changing a value here changes the field name the server receives.
 */
namespace ObsaVik.RequestTypes
{
	class ApiKeys
	{
		// Account creation and password change keys
		internal const string FirstName = "firstName";
		internal const string LastName = "lastName";
		internal const string EmailAddress = "email";
		internal const string Password = "password";
		internal const string ActivationCode = "activationCode";
		/// <summary>
		/// This has the same value, "id", as Id below. The user id and the question or test id
		/// therefore go out under one key name.
		/// </summary>
		internal const string ActivationCodeUserId = "id";
		internal const string ResetToken = "resetToken";

		// User Type
		internal const string UserType = "userType";


		//QUESTION KEYS
		internal const string Id = "id";
		internal const string Index = "index";
		internal const string RaschAbilityEstimate = "raschAbilityEstimate";
		internal const string Answers = "answers";
		internal const string Ttl = "ttl";

		//MISC
		internal const string Method = "method";
		internal const string DeviceType = "deviceType";
		
	}
}
