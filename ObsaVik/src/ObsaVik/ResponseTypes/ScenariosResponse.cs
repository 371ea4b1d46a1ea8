/*
 * Turns a success reply, a JSON array of objects, into a list of Scenario models, one per element
 * in array order. A failure status sets only the error key and logs the raw body; Scenarios is
 * assigned only on success, so it stays null then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using ObsaVik.ModelTypes;

using Newtonsoft.Json;

namespace ObsaVik.ResponseTypes
{
    public class ScenariosResponse : BaseResponse
    {
        public List<Scenario> Scenarios;

        public ScenariosResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected override async void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            var responseJson = await responseContent.ReadAsStringAsync();

            if (Success)
            {
                // An empty JSON array yields an empty list here, not null.
                var scenariosJson =
                    JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(responseJson);
                Scenarios = scenariosJson.Select(scenarioDict => BuildScenario(scenarioDict)).ToList();
            }
            else
            {
                ErrorKey = "DownloadScenariosUnknownErrorKey";

                LogService.SharedLogService.Error(string.Format("Get scenario types returned error response {0}",
                                                                    responseJson));
            }

            return;
        }

        #region Constants

        private string _idKey = "id";
        private string _slugKey = "slug";
        private string _labelKey = "label";
        private string _textKey = "text";

        #endregion

        #region Private Methods

        private Scenario BuildScenario(Dictionary<string, object> scenarioJson)
        {
            // Id is read with -1 as its fallback and Slug, Label and Text with null, one lookup
            // per key. The -1 literal makes that lookup's type argument int.
            return new Scenario
                {
                    Id = scenarioJson.GetValueOrFallback(_idKey, -1),
                    Slug = scenarioJson.GetValueOrFallback<string>(_slugKey, null),
                    Label = scenarioJson.GetValueOrFallback<string>(_labelKey, null),
                    Text = scenarioJson.GetValueOrFallback<string>(_textKey, null),
                };
        }

        #endregion

    }
}
