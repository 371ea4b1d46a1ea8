/*
 * Turns the reply to an activation-code post into an access token and user id, or into error
 * details. The body is read as text once. On a success status it must be a JSON object whose
 * "message" member holds the token, and a success reply without one is downgraded to failure. On a
 * failure status the body goes to the activation error parser and to the log.
 */
using System;
using System.Net.Http;

using DORTALIX;

using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObsaVik.ResponseTypes
{
    public class ActivationCodeResponse : BaseResponse
    {
        public ActivationCodeResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var responseJson = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                var responseObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseJson);
                // Newtonsoft leaves nested objects inside a Dictionary<string, object> as JObject,
                // so the message value is passed through JObjectOrDotNetConversion before it is
                // used as a dictionary. null is passed as the lookup's fallback for a missing
                // "message" key.
                var messageObject = JsonUtility.JObjectOrDotNetConversion<Dictionary<string, object>>(responseObject.GetValueOrFallback<object>(_messageKey, null));

                if (messageObject != null && messageObject.ContainsKey(_accessTokenKey))
                {
                    // Only "id" is required here and "userId" is optional:
                    // {"message":{"id":"abc"}} gives AccessToken "abc" and leaves UserId null.
                    AccessToken = JsonUtility.JObjectOrDotNetConversion<string>(messageObject[_accessTokenKey]);
                    if (messageObject.ContainsKey(_userIdKey))
                    {
                        UserId = JsonUtility.JObjectOrDotNetConversion<string>(messageObject[_userIdKey]);
                    }
                }
                else
                {
                    // Success is cleared, but this branch sets no error key or message and logs
                    // nothing.
                    Success = false;
                }
            }
            else
            {
                ErrorMessage = JsonParsers.ParseActivationCodeErrorMessage(responseJson);
                ErrorKey = "ActivationUnknownErrorOccurredMessage";

                LogService.SharedLogService.Error(string.Format("Post activation code returned error response {0}",
                                                                    responseJson));
            }

            return;
        }

        #region Properties

        public string UserId { get; internal set; }
        public string AccessToken { get; internal set; }

        #endregion

        #region Constant Declarations

        private const string _messageKey = "message";
        private const string _accessTokenKey = "id";
        private const string _userIdKey = "userId";

        #endregion Constant Declarations
    }
}
