/*
 * Parses the login reply into an access token, a user id and profile fields, exposed as read-only
 * properties over private fields that AssignIfExists fills by reference. A success body is a JSON
 * object with the token and user id at top level and a nested "user" object holding names, email
 * and an activation flag. After parsing, a success reply lacking the token, user id or email is
 * turned into a failure with a fixed error key. A failure status is instead run through the login
 * error parser and logged.
 */
using System;
using System.Net.Http;

using DORTALIX;

using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObsaVik.ResponseTypes
{
    public class LoginResponse : BaseResponse
    {
        private string _accessToken;
        private string _firstName;
        private string _lastName;
        private string _userId;
        private string _emailAddress;
        private bool _activated;

        public LoginResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var responseJson = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                var dictionaryJson = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseJson);
                // Top level: the token comes from "id" and the user id from "userId".
                dictionaryJson.AssignIfExists(ref _accessToken, _accessTokenKey);
                dictionaryJson.AssignIfExists(ref _userId, _userIdKey);

                Dictionary<string, object> userObject = null;
                if (dictionaryJson.ContainsKey(_userKey))
                {
                    var userJson = dictionaryJson[_userKey];
                    // Newtonsoft hands the nested user value back as a JObject, so it is converted
                    // to a dictionary. If "user" is absent, userObject stays null and the else
                    // branch logs that.
                    userObject = JsonUtility.JObjectOrDotNetConversion<Dictionary<string, object>>(userJson);
                }

                if (userObject != null)
                {
                    userObject.AssignIfExists(ref _firstName, _firstNameKey);
                    userObject.AssignIfExists(ref _lastName, _lastNameKey);
                    userObject.AssignIfExists(ref _emailAddress, _emailAddressKey);
                    userObject.AssignIfExists(ref _activated, _activatedKey);
                }
                else
                {
                    LogService.SharedLogService.Error("User object is missing from login response");
                }

                // Email is read only from the user object, so a reply without "user" also fails
                // here. For example, {"id":"t","userId":"u"} sets the token and user id but leaves
                // EmailAddress null, so Success becomes false. First name, last name and the
                // activation flag are not checked.
                if (AccessToken == null || UserId == null || EmailAddress == null)
                {
                    Success = false;
                    ErrorKey = "LoginUnknownErrorOccurredMessage";
                    ErrorMessage = string.Empty;

                    LogService.SharedLogService.Error("Missing data in post login credentials response");
                }
            }
            else
            {
                ErrorMessage = JsonParsers.ParseLoginCredentialsErrorMessage(responseJson);
                ErrorKey = "LoginUnknownErrorOccurredMessage";

                LogService.SharedLogService.Error(string.Format("Post login credentials returned error response {0}",
                                                               responseJson));
            }

            return;
        }

        #region Properties

        public string AccessToken
        {
            get { return _accessToken; }
        }

        public string FirstName
        {
            get { return _firstName; }
        }

        public string LastName
        {
            get { return _lastName; }
        }

        public string UserId
        {
            get { return _userId; }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
        }

        public bool Activated
        {
            get { return _activated; }
        }

        #endregion

        #region Constant Declarations

        private const string _userIdKey = "userId";
        private const string _accessTokenKey = "id";
        private const string _firstNameKey = "firstName";
        private const string _lastNameKey = "lastName";
        private const string _userKey = "user";
        private const string _activatedKey = "activated";
        private const string _emailAddressKey = "email";

        #endregion Constant Declarations
    }
}
