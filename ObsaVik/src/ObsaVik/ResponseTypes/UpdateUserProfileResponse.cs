/*
 * Wraps the response to a user-profile update; it carries no data and only records an error when
 * the request failed.
 */
using System;
using System.Net.Http;


namespace ObsaVik.ResponseTypes
{
    public class UpdateUserProfileResponse : BaseResponse
    {
        public UpdateUserProfileResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected async override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            // The body is read only on failure, where it is logged; a successful response's
            // content is never read.
            if (!Success)
            {
                string content = await responseContent.ReadAsStringAsync();

                LogService.SharedLogService.Error(string.Format("Update profile error response {0}", content));
                ErrorMessage = string.Empty;
                ErrorKey = "PostUserProfileUnknownErrorKey";
            }
        }
    }
}
