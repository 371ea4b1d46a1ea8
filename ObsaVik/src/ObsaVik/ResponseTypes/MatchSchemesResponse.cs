/*
 * Parses the scheme-matching reply. On success the body must be a JSON array of objects, and each
 * object becomes a Scheme through the inherited BuildScheme. On failure Schemes stays unset,
 * ErrorKey gets a fixed value and the raw body is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Renledor.Services;
using ObsaVik.ModelTypes;
using Newtonsoft.Json;

namespace ObsaVik.ResponseTypes
{
    public class MatchSchemesResponse : SchemesResponse
    {
        public MatchSchemesResponse(HttpResponseMessage response) : base(response)
        {
            // Stamps the local date with no time part when the response object is constructed.
            this.DownloadDate = DateTime.Today;
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var messageString = await responseContent.ReadAsStringAsync();
            if (this.Success)
            {
                // Each array element becomes a string-keyed dictionary; a body that is not a JSON
                // array of objects makes DeserializeObject throw.
                var list = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>(messageString);
                this.Schemes = (list.Select(schemeDict => BuildScheme(schemeDict))).ToList();
            } else
            {
                this.ErrorKey = "PostMatchSchemesUnknownErrorKey";
                LogService.SharedLogService.Error(String.Format("Post match schemes returned error {0}", messageString));
            }

        }
      
        public DateTime DownloadDate
        {
            get;
            internal set;
        }

        public List<Scheme> Schemes
        {
            get;
            internal set;
        }
    }
}
