/*
 * Handles the reply to a resend-activation-code post, which yields no data. Success returns
 * without touching the body. On failure the body is read only for the log, and a fixed error key
 * and an empty error message are set because no parser is used.
 */
using System.Net.Http;

namespace ObsaVik.ResponseTypes
{
    public class ResendActivationCodeResponse : BaseResponse
    {
        public ResendActivationCodeResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            if (Success)
            {
                return;
            }

            var responseJson = await responseContent.ReadAsStringAsync();

            ErrorMessage = string.Empty;
            ErrorKey = "ResendActivationCodeUnknownOccurredErrorMessage";

            LogService.SharedLogService.Error(string.Format("Post resend activation code returned error response {0}",
                                                                responseJson));

            return;
        }
    }
}
