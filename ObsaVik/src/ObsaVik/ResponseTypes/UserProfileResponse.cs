/*
 * Handles the user profile download reply. Only failures are processed here.
 */
using System;
using System.Net.Http;
using Renledor.Services;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace ObsaVik.ResponseTypes
{
    public class UserProfileResponse: BaseResponse
    {
        public UserProfileResponse(HttpResponseMessage response): base(response) {}

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            if (!this.Success)
            {
                // On failure the body is read just for logging. ErrorMessage is set to empty and a
                // fixed ErrorKey is set, so the key alone identifies the error.
                var errorMessageString = await responseContent.ReadAsStringAsync();
                this.ErrorMessage = string.Empty;
                this.ErrorKey = "DownloadUserProfileUnknownErrorKey";
                LogService.SharedLogService.Error(String.Format("Download user profile returned error response {0}", errorMessageString));
            }
        }
    }
}
