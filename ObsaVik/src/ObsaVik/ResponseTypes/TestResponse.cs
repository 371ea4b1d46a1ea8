/*
 * Turns a test-result HTTP response into a completion date and a list of Score objects. The body
 * is read as either an object holding a scores array plus a completion date, or a bare array of
 * scores. Each element is then converted to a dictionary and mapped field by field. A failed
 * response is logged and marked with a fixed error key.
 */
using System;
using System.Net.Http;
using ObsaVik.ModelTypes;
using System.Collections.Generic;
using Newtonsoft.Json;
using DORTALIX;


namespace ObsaVik.ResponseTypes
{
    public class TestResponse : BaseResponse
    {
        /// <summary>
        /// These are the JSON key names; their mixed casing is kept as written, because the scores
        /// key is looked up with the dictionary indexer, which compares keys exactly.
        /// </summary>
        const string _zScoreKey = "ZScore";
        const string _tScoreKey = "TScore";
        const string _rawScoreKey = "rawScore";
        const string _stenScoreKey = "sten";
        const string _percentileKey = "percentile";
        const string _paragraphTextKey = "paragraphText";
        const string _dateCompletedKey = "dateCompleted";
        const string _scoresKey = "scores";
        const string _constructTypeKey = "constructType";

        public DateTime DateCompleted;
        /// <summary>
        /// This list is created up front so the loop can append to it; scores are added, never
        /// replaced.
        /// </summary>
        public List<Score> Scores = new List<Score>();

        public TestResponse(HttpResponseMessage response) : base(response)
        {
        }

        protected async override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
            string content = await responseContent.ReadAsStringAsync();

            if (Success)
            {


                List<object> scoresList;

                // Any exception in this block, such as a missing scores key or a non-object body,
                // makes the code reparse the whole content as a bare array.
                try
                {
                    var fullDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                    scoresList = JsonUtility.JObjectOrDotNetConversion<List<object>>(fullDictionary[_scoresKey]);

                    // A missing date falls back to default(DateTime); on the bare-array path this
                    // line is never reached, so DateCompleted stays at that default.
                    DateCompleted = fullDictionary.GetValueOrFallback<DateTime>(_dateCompletedKey, default(DateTime));
                }
                catch (Exception)
                {
                    scoresList = JsonConvert.DeserializeObject<List<object>>(content);
                }

                foreach (var unparsedScore in scoresList)
                {
                    var dictionary = JsonUtility.JObjectOrDotNetConversion<Dictionary<string, object>>(unparsedScore);
                    // Missing numeric keys yield 0.0 and missing text keys yield null. Percentile
                    // is read as a double and cast to int, which truncates toward zero, so 73.9
                    // becomes 73.
                    var score = new Score
                    {
                        RawScore = dictionary.GetValueOrFallback(_rawScoreKey, 0.0),
                        ZScore = dictionary.GetValueOrFallback(_zScoreKey, 0.0),
                        TScore = dictionary.GetValueOrFallback(_tScoreKey, 0.0),
                        StenScore = dictionary.GetValueOrFallback(_stenScoreKey, 0.0),
                        Percentile = ((int) dictionary.GetValueOrFallback(_percentileKey, 0.0)),
                        // this is an optional field sometime
                        ParagraphText = dictionary.GetValueOrFallback<string>(_paragraphTextKey, null),
                        ConstructType = dictionary.GetValueOrFallback<string>(_constructTypeKey, null)
                    };

                    Scores.Add(score);
                }

            }
            else
            {
                LogService.SharedLogService.Error(string.Format("Test response {0}", content));
                ErrorMessage = string.Empty;
                // On failure, Scores stays empty and DateCompleted keeps its default value.
                ErrorKey = "PostTestDataErrorKey";
            }
        }
    }
}
