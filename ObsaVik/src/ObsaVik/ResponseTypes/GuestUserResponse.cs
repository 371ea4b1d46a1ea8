/*
 * Reads the reply to a guest-user post and, on a success status, copies four string members of the
 * top-level JSON object into properties. On a failure status it sets a fixed error key and an
 * empty error message, logs the raw body, and consults no error parser.
 */
using System;
using System.Net.Http;

using DORTALIX;

using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObsaVik.ResponseTypes
{
    public class GuestUserResponse : BaseResponse
    {
        public GuestUserResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var responseJson = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                var responseObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseJson);
                
                // The dictionary indexer is used rather than a fallback lookup. A success body
                // missing any of accessToken, id, email or userType therefore throws
                // KeyNotFoundException instead of leaving that property null.
                AccessToken = JsonUtility.JObjectOrDotNetConversion<string>(responseObject[_guestUserAccessTokenKey]);
                UserId = JsonUtility.JObjectOrDotNetConversion<string>(responseObject[_userIdKey]);
                EmailAddress = JsonUtility.JObjectOrDotNetConversion<string>(responseObject[_emailAddressKey]);
                UserType = JsonUtility.JObjectOrDotNetConversion<string>(responseObject[_userTypeKey]);
            }
            else
            {
                ErrorMessage = string.Empty;
                ErrorKey = "UserAsGuestUnknownErrorKey";

                LogService.SharedLogService.Error(string.Format("Post guest user returned error response {0}",
                                                                    responseJson));
            }

            return;
        }

        #region Properties

        public string AccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string EmailAddress { get; internal set; }
        public string UserType { get; internal set; }

        #endregion

        #region Constant Declarations

        /// <summary>
        /// Here the token has its own key and "id" holds the user id, whereas the login and
        /// activation replies read their token from "id".
        /// </summary>
        private const string _guestUserAccessTokenKey = "accessToken";
        private const string _userIdKey = "id";
        private const string _emailAddressKey = "email";
        private const string _userTypeKey = "userType";

        #endregion Constant Declarations
    }
}
