/*
 * Wraps an HTTP response listing degree grades. A successful body is parsed by
 * JsonParsers.ParseDegreeGrades and stamped with the local time. A failed body is logged and
 * leaves DegreeGrades and DownloadDate unset.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;


namespace ObsaVik.ResponseTypes
{
    public class DegreeGradesResponse : BaseResponse
    {
        public DateTime DownloadDate { get; internal set; }
        public List<string> DegreeGrades { get; internal set; }

        public DegreeGradesResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected async override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            string content = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                DegreeGrades = JsonParsers.ParseDegreeGrades(content);
                DownloadDate = DateTime.Now;
            }
            else
            {
                ErrorMessage = string.Empty;
                // This key is specific to degree grades, unlike the shared required-data key used
                // by the born-year, gender and similar responses.
                ErrorKey = "DownloadDegreeGradesUnknownErrorKey";

                LogService.SharedLogService.Error(string.Format("Download degree grades returned error response {0}", content));
            }

        }
    }
}
