/*
 * Handles the reply to a reset-password post, which carries nothing on success. The body is read
 * only on a failure status, then passed to the reset-password error parser for the message, given
 * a fixed error key and logged in full.
 */
using System;
using System.Net.Http;

namespace ObsaVik.ResponseTypes
{
    public class ResetPasswordResponse : BaseResponse
    {
        public ResetPasswordResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            if (Success)
            {
                return;
            }

            var responseJson = await responseContent.ReadAsStringAsync();

            ErrorMessage = JsonParsers.ParseResetPasswordErrorMessage(responseJson);
            ErrorKey = "ResetPasswordUnknownErrorOccurredErrorMessage";

            LogService.SharedLogService.Error(string.Format("Post reset password returned error response {0}",
                                                                responseJson));

            return;
        }
    }
}
