/*
 * Wraps an HTTP response carrying gender strings. A successful body goes through
 * JsonParsers.ParseGender and is stamped with local time; a failed body is logged, and the shared
 * required-data error key is set.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;


namespace ObsaVik.ResponseTypes
{
    public class GenderResponse : BaseResponse
    {
        public DateTime DownloadDate { get; internal set; }
        public List<string> GenderData { get; internal set; }

        public GenderResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected async override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            string content = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                GenderData = JsonParsers.ParseGender(content);
                // Set only on success, so it stays at its default value whenever the download
                // failed.
                DownloadDate = DateTime.Now;
            }
            else
            {
                ErrorMessage = string.Empty;
                ErrorKey = "FailedToDownloadReguiredDataError";

                LogService.SharedLogService.Error(string.Format("Download gender returned error response {0}", content));
            }

        }
    }
}
