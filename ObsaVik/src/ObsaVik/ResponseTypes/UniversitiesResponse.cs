/*
 * Parses a success reply into a list of UK university names with the universities parser and
 * records when that happened. A failure status sets a fixed error key and an empty message and
 * logs the body, leaving the list null and the date at its default.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;

namespace ObsaVik.ResponseTypes
{
    public class UniversitiesResponse : BaseResponse
    {
        public UniversitiesResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var responseJson = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                UKUniversities = JsonParsers.ParseUkUniversities(responseJson);
                // DownloadDate is the local clock time at parsing, not a value from the server.
                DownloadDate = DateTime.Now;
            }
            else
            {
                ErrorMessage = string.Empty;
                ErrorKey = "DownloadUniversitiesUnknownErrorKey";

                LogService.SharedLogService.Error(string.Format("Download universities returned error response {0}",
                                                                    responseJson));
            }

            return;
        }

        #region Properties

        public DateTime DownloadDate { get; internal set; }
        public List<string> UKUniversities { get; internal set; }

        #endregion
    }
}
