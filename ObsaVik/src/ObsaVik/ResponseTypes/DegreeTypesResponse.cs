/*
 * Wraps an HTTP response listing degree types. On success, JsonParsers.ParseDegreeTypes turns the
 * body into strings and the local time is recorded. On failure, the raw body goes to the shared
 * log and only the error fields are set.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;


namespace ObsaVik.ResponseTypes
{
    public class DegreeTypesResponse : BaseResponse
    {
        public DateTime DownloadDate { get; internal set; }
        public List<string> DegreeTypes { get; internal set; }

        public DegreeTypesResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected async override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            string content = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                DegreeTypes = JsonParsers.ParseDegreeTypes(content);
                DownloadDate = DateTime.Now;
            }
            else
            {
                ErrorMessage = string.Empty;
                // This key belongs to degree types alone, so a failure here can be told apart from
                // the required-data downloads that share one key.
                ErrorKey = "DownloadDegreeTypesUnknownErrorKey";

                LogService.SharedLogService.Error(string.Format("Download degree types returned error response {0}", content));
            }

        }
    }
}
