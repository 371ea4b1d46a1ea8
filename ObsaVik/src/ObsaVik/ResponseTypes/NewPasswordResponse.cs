/*
 * Interprets the reply to a new-password post. A success status carries nothing to parse, so the
 * method returns before reading the body. Otherwise the body is read once, turned into an error
 * message by the new-password parser, given a fixed error key and logged.
 */
using System;
using System.Net.Http;

namespace ObsaVik.ResponseTypes
{
    public class NewPasswordResponse : BaseResponse
    {
        public NewPasswordResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            if (Success)
            {
                return;
            }

            var responseJson = await responseContent.ReadAsStringAsync();

            ErrorMessage = JsonParsers.ParseNewPasswordErrorMessage(responseJson);
            ErrorKey = "NewPasswordUnknownErrorOccurredErrorMessage";

            LogService.SharedLogService.Error(string.Format("Post new password returned error response {0}",
                                                                responseJson));

            return;
        }
    }
}
