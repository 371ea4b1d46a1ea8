/*
 * Handles the reply to applying for a scheme. A successful reply is not parsed further; a failure
 * sets a fixed error key and logs the body.
 */
using System;
using System.Net.Http;
using Renledor.Services;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace ObsaVik.ResponseTypes
{
    public class ApplySchemeResponse: BaseResponse
    {
        public ApplySchemeResponse(HttpResponseMessage response) : base(response) {}

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var messageString = await responseContent.ReadAsStringAsync();
            // The body is read before the Success check so that the server's text can be logged
            // next to the error key.
            if (!this.Success)
            {
                this.ErrorKey = "PostMatchSchemesUnknownErrorKey";
                LogService.SharedLogService.Error(String.Format("Apply scheme returned error {0}", messageString));
            }
        }
    }
}
