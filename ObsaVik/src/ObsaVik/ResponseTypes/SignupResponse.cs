/*
 * Parses the reply to a signup post. On a success status the body is a JSON object whose "id"
 * member becomes UserId. On a failure status the body is turned into an error message by the
 * signup parser, given a fixed error key and logged.
 */
using System;
using System.Net.Http;

using DORTALIX;

using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObsaVik.ResponseTypes
{
    public class SignupResponse : BaseResponse
    {
        public SignupResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var responseJson = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                var responseObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseJson);
                // The indexer is used, so a success body without "id" throws KeyNotFoundException.
                // The value is passed through JObjectOrDotNetConversion to obtain a string.
                UserId = JsonUtility.JObjectOrDotNetConversion<string>(responseObject[_signupResponseUserIdKey]);
            }
            else
            {
                ErrorMessage = JsonParsers.ParseSignupErrorMessage(responseJson);
                ErrorKey = "SignupUnknownErrorOccurredMessage";

                LogService.SharedLogService.Error(string.Format("Post signup message returned error response {0}",
                                                                    responseJson));
            }

            return;
        }

        #region Properties

        public string UserId { get; internal set; }

        #endregion

        #region Constant Declarations

        private const string _signupResponseUserIdKey = "id";

        #endregion Constant Declarations
    }
}
