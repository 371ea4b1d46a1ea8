/*
 * Wraps an HTTP response carrying birth-year strings. On success, JsonParsers.ParseBornYear turns
 * the body into a list of strings and DownloadDate is stamped; on failure, the body is logged and
 * a fixed error key is set.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;


namespace ObsaVik.ResponseTypes
{
    public class BornYearResponse : BaseResponse
    {
        public DateTime DownloadDate { get; internal set; }
        public List<string> BornYearData { get; internal set; }

        public BornYearResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected async override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            string content = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                BornYearData = JsonParsers.ParseBornYear(content);
                // This is the local clock time when parsing finished, not when the request was
                // sent.
                DownloadDate = DateTime.Now;
            }
            else
            {
                ErrorMessage = string.Empty;
                ErrorKey = "FailedToDownloadReguiredDataError";

                LogService.SharedLogService.Error(string.Format("Download born year returned error response {0}", content));
            }

        }
    }
}
