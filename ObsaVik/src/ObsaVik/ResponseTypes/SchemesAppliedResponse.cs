/*
 * Parses the reply listing the schemes applied to, in the same array-of-objects form as the match
 * reply. Each object is built into a Scheme by the inherited BuildScheme. Failures reuse the
 * match-schemes error key and log the body.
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
    public class SchemesAppliedResponse: SchemesResponse
    {
        public SchemesAppliedResponse(HttpResponseMessage response) : base(response)
        {
            // Records the local date, with no time part, at construction.
            this.DownloadDate = DateTime.Today;
        }

        protected override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            // Blocking on Result means the method returns only after Schemes or ErrorKey has been
            // set.
            var messageString = responseContent.ReadAsStringAsync().Result;
            if (this.Success)
            {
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
