/*
 * Turns JSON response bodies into display strings and option lists. Error bodies go through one
 * shared lookup of error.message, or, for signup, a deeper walk to the first email message. Both
 * catch every exception and hand back the original text, so a caller always has something to show.
 * Option lists come from an array of slug/data objects: each list method passes its own slug to a
 * shared filter, which flattens the matching entries' data into one list. Nothing here keeps
 * changing state, so calls need no order.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;

using System.Reflection;
using System.Diagnostics;

using DORTALIX;

namespace ObsaVik {
	public class JsonParsers {
		
		/// <summary>
		/// JObject lookups by these key names are case-sensitive, so they must match the response
		/// exactly.
		/// </summary>
		private static string s_errorKey = "error";
        private static string s_detailsKey = "details";
		private static string s_messagesKey = "messages";

		private static string s_messageKey = "message";
		private static string s_emailKey = "email";

        private static string s_slugKey = "slug";
        private static string s_dataKey = "data";

        /// <summary>
        /// Each slug is compared with == against an entry's "slug" string, an ordinal,
        /// case-sensitive match. An entry spelled differently is skipped, which gives an empty list
        /// rather than an error.
        /// </summary>
        private static string s_ukUniversitiesSlug = "UKUniversitiesList";
        private static string s_degreeTypesSlug = "degreeGrouping";
        private static string s_degreeGradesSlug = "expectedGrades";
        private static string s_genderSlug = "gender";
        private static string s_ethnicitySlug = "ethnicity";
        private static string s_sexualOrientationSlug = "sexualOrientation";
        private static string s_religionSlug = "religion";
        private static string s_bornYearSlug = "dob";
        private static string s_graduationYearSlug = "graduationYear";

        /// <summary>
        /// Expects {"error":{"message":...}}. On any failure, such as bad JSON or a missing key, it
        /// returns the raw content so the caller still has text to show.
        /// </summary>
        private static string ParseErrorMessageStringFromErrorDictionary (string content)
        {
            try {
                var parsedDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                // If "error" holds an array or a string, the as cast gives null and the next line
                // throws. The catch turns that into the raw-content fallback.
                var errorDictionary = parsedDictionary[s_errorKey] as JObject;

                return errorDictionary[s_messageKey].ToObject<string>();
            } catch (Exception e) {
                // Debug.WriteLine is conditional on DEBUG, so in release builds only the returned
                // raw text shows that parsing failed.
                Debug.WriteLine ("{0} Exception caught. in {1}", e.Message, MethodBase.GetCurrentMethod().Name);
                return content;
            }
        }

        public JsonParsers ()
        {
        }

		/// <summary>
		/// Reads error.details.messages.email and returns its first entry. It returns an empty
		/// string when that array is missing or empty, and the raw content when the shape doesn't
		/// match.
		/// </summary>
		public static string ParseSignupErrorMessage (String content)
        {
            try {
                var parsedDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                var errorDictionary = parsedDictionary[s_errorKey] as JObject;
                // Each level is read with as JObject. A missing key or a non-object value at any
                // depth ends in an exception, which returns the raw content, not an empty string.
                var mergedDictionary = errorDictionary[s_detailsKey] as JObject;
                var messageDictionary = mergedDictionary[s_messagesKey] as JObject;

                string firstEmailMessage = null;
                // Never assigned, so the password check below can't return.
                string firstPasswordMessage = null;

                // The JObject indexer returns null for a missing "email" key instead of throwing,
                // so that case falls through to the empty-string result.
                var emailErrorEnum = messageDictionary [s_emailKey] as JArray;
                if (emailErrorEnum != null && emailErrorEnum.Count > 0) {
                    // Only the first entry is kept: ["taken","too long"] returns "taken". A
                    // non-string first entry makes the cast throw, which returns the raw content.
                    firstEmailMessage = (string)emailErrorEnum.First;
                }

                // This 'return' statement depends on the API not providing both error reasons
                if (firstEmailMessage != null) {
                    return firstEmailMessage;
                }

                if (firstPasswordMessage != null) {
                    return firstPasswordMessage;
                }

                return string.Empty;
            } catch (Exception e) {
                Debug.WriteLine ("{0} Exception caught. in {1}", e.Message, MethodBase.GetCurrentMethod().Name);
                return content;
            }
        }

		/// <summary>
		/// These four wrappers share one parser, so each endpoint's error body is expected in the
		/// same {"error":{"message":...}} form.
		/// </summary>
		public static string ParseActivationCodeErrorMessage (String content)
        {
            return ParseErrorMessageStringFromErrorDictionary(content);
        }

		public static string ParseLoginCredentialsErrorMessage (String content)
		{
			return ParseErrorMessageStringFromErrorDictionary(content);
		}

        public static string ParseResetPasswordErrorMessage (string content)
        {
            return ParseErrorMessageStringFromErrorDictionary (content);
        }

        public static string ParseNewPasswordErrorMessage (string content)
        {
            return ParseErrorMessageStringFromErrorDictionary (content);
        }

        /// <summary>
        /// Expects a JSON array of objects, each with "slug" and "data". Data lists from every
        /// object whose slug matches are joined in order. No match gives an empty list, and bad
        /// JSON throws to the caller.
        /// </summary>
        private static List<string> ParseListFromSlugResponse (string content, string slug) {

            var parsedEntries = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);

            // The query is lazy, so nothing is filtered until SelectMany runs on the return line.
            // Errors from a matching entry without a usable "data" array surface there.
            // ContainsKey skips entries that lack "slug", but "data" is read with no check.
            var entryInDictionary = 
                from parsedEntry in parsedEntries
                where parsedEntry.ContainsKey(s_slugKey) && slug == parsedEntry [s_slugKey] as string

                    let listEntries = parsedEntry [s_dataKey] as JContainer

                select (from u in listEntries select JsonUtility.JObjectOrDotNetConversion<string>(u));

            // With slug "gender",
            // [{"slug":"gender","data":["A","B"]},{"slug":"religion","data":["C"]}] gives
            // ["A","B"]. Two "gender" entries would have their data joined in array order.
            return new List<string> (entryInDictionary.SelectMany(u => u));
        }

        /// <summary>
        /// Each list method differs only in the slug it passes, so they all share one response
        /// shape and one failure behaviour.
        /// </summary>
        public static List<string> ParseUkUniversities (String content)
        {
            return ParseListFromSlugResponse(content, s_ukUniversitiesSlug);
        }

        public static List<string> ParseDegreeTypes (String content)
        {
            return ParseListFromSlugResponse(content, s_degreeTypesSlug);
        }

        public static List<string> ParseDegreeGrades (String content)
        {
            return ParseListFromSlugResponse(content, s_degreeGradesSlug);
        }

        public static List<string> ParseGender (String content)
        {
            return ParseListFromSlugResponse(content, s_genderSlug);
        }

        public static List<string> ParseEthnicity (String content)
        {
            return ParseListFromSlugResponse(content, s_ethnicitySlug);
        }

        public static List<string> ParseSexualOrientation (String content)
        {
            return ParseListFromSlugResponse(content, s_sexualOrientationSlug);
        }

        public static List<string> ParseReligion (String content)
        {
            return ParseListFromSlugResponse(content, s_religionSlug);
        }

        public static List<string> ParseBornYear (String content)
        {
            return ParseListFromSlugResponse(content, s_bornYearSlug);
        }

        public static List<string> ParseGraduationYear (String content)
        {
            return ParseListFromSlugResponse(content, s_graduationYearSlug);
        }
    }
}
