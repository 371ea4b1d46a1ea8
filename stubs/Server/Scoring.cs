// Part of the back end's stand-in (stubs/Server): scores a posted Full test against its set's norm group, and
// matches schemes to a user's profile and stored scores.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public static class Scoring
    {
        /// <summary>A JSON number that always has a decimal part (the client reads these as doubles).</summary>
        public static JsonNode D(double x) => JsonNode.Parse(Math.Round(x, 4).ToString("0.0###", CultureInfo.InvariantCulture));

        static double Num(JsonNode n, double fallback = 0) => n == null ? fallback : n.GetValue<double>();

        /// <summary>Standard normal distribution function (Abramowitz and Stegun 7.1.26).</summary>
        static double Phi(double z)
        {
            double x = Math.Abs(z) / Math.Sqrt(2), t = 1 / (1 + 0.3275911 * x);
            double erf = 1 - ((((1.061405429 * t - 1.453152027) * t + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return 0.5 * (1 + Math.Sign(z) * erf);
        }

        /// <summary>z → T, sten (1-10), percentile and the paragraph of the band the sten falls in (1-3, 4-7, 8-10).</summary>
        static JsonObject Score(double raw, double z, JsonArray bands, string construct)
        {
            double sten = Math.Clamp(Math.Floor(2 * z + 6), 1, 10);
            return new JsonObject
            {
                ["rawScore"] = D(raw), ["ZScore"] = D(z), ["TScore"] = D(50 + 10 * z), ["sten"] = D(sten),
                ["percentile"] = D(Math.Round(100 * Phi(z), 1)),
                ["paragraphText"] = bands[sten <= 3 ? 0 : sten <= 7 ? 1 : 2].GetValue<string>(), ["constructType"] = construct
            };
        }

        /// <summary>
        /// Scores answers ((question, posted option index; -1 = unanswered)) of a set of the given collection.
        /// Numerical, Verbal, Critical Thinking, Inductive Reasoning: raw = right answers, z from the Rasch ability
        /// estimate (the client's formula, half an answer standing in for none right or none wrong) against the norm
        /// group; Situational Judgement: raw = sum of the chosen options' effectiveness; Personality: per construct,
        /// raw = mean agreement (reverse-keyed items turned round).
        /// </summary>
        public static JsonArray Test(JsonObject collection, JsonObject set, List<(JsonObject Q, int Index)> answers)
        {
            double mean = Num(set["normGroupMean"]), sd = Num(set["normGroupSD"], 1);
            var bands = collection["bands"];
            switch ((string)set["category"])
            {
                case "Personality":
                    return new JsonArray(answers.Where(a => a.Index > 0).GroupBy(a => (string)a.Q["construct"]).Select(g =>
                    {
                        var raw = g.Average(a => a.Q["reverse"] != null ? 6 - a.Index : a.Index);
                        return (JsonNode)Score(raw, (raw - mean) / sd, bands[g.Key].AsArray(), g.Key);
                    }).ToArray());
                case "Situational Judgement":
                    var sum = answers.Sum(a => Math.Max(a.Index, 0));
                    return new JsonArray(Score(sum, (sum - mean) / sd, bands.AsArray(), null));
                default:
                    var right = answers.Count(a => a.Q["options"].AsArray().First(o => (int)o["index"] >= 0)["index"].GetValue<int>() == a.Index);
                    var d = answers.Select(a => Num(a.Q["difficulty"])).ToList();
                    double dm = d.Average(), variance = d.Count > 1 ? d.Sum(x => (x - dm) * (x - dm)) / (d.Count - 1) : 0;
                    var ability = dm + Math.Log(Math.Max(right, 0.5) / Math.Max(d.Count - right, 0.5)) * Math.Sqrt(1 + variance / 2.9);
                    return new JsonArray(Score(right, (ability - mean) / sd, bands.AsArray(), null));
            }
        }

        /// <summary>
        /// Schemes not withdrawn whose entry requirements the profile meets (UCAS points, degree grade), each with
        /// totalWeightingScore = the scheme's test weights applied to the user's percentiles (0-1), best first.
        /// </summary>
        public static IEnumerable<(JsonObject Scheme, double Score)> Match(JsonArray schemes, User u)
        {
            var ucas = u.Profile["totalUCASPoints"] is JsonValue v && v.TryGetValue(out int n) ? n : 0;
            var grades = new[] { (string)u.Profile["bachelorAttainment"], (string)u.Profile["postGraduateAttainment"] };
            foreach (JsonObject s in schemes)
            {
                var req = s["requirements"];
                var accepted = req["attainments"].AsArray().Select(a => (string)a).ToList();
                if ((bool)s["schemeDeleted"] || ucas < (int)req["minUCASPoints"] || accepted.Count > 0 && !grades.Any(accepted.Contains))
                    continue;
                var weights = req["weights"].AsObject();
                var score = weights.Sum(w => (double)w.Value * (u.Scores.TryGetValue(w.Key, out var sc) && sc.Count > 0
                    ? sc.Average(x => (double)x["percentile"]) / 100 : 0)) / weights.Sum(w => (double)w.Value);
                yield return (s, score);
            }
        }
    }
}
