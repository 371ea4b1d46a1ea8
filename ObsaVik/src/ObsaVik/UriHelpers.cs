/*
 * Pulls values out of the query string of incoming links: an activation link becomes an
 * ActivationCode holding its endpoint, code and id parameters, and a password-reset link yields
 * only its token parameter. Both methods are static, keep no state and read the query names from
 * the private static key fields.
 */
using System;
using DORTALIX.Http;

namespace ObsaVik {
    public class ActivationCode {
        public String Endpoint;
        public String Code;
        public String UserId;
    }

    public class UriHelpers {

        public UriHelpers ()
        {
        }

        private static string s_endpointKey = "endpoint";
        private static string s_codeKey = "code";
        private static string s_userIdKey = "id";
        private static string s_tokenKey = "token";

        public static ActivationCode ParseActivationCodeUri (Uri activationCodeUri)
        {
            var queryParams = HttpUtility.ParseQueryString(activationCodeUri.Query);

            var endpoint = queryParams [s_endpointKey];
            var code = queryParams [s_codeKey];
            var userId = queryParams [s_userIdKey];

            return new ActivationCode {
                Endpoint = endpoint,
                Code = code,
                UserId = userId
            };
        }

        public static String ParseResetPasswordUri (Uri resetPasswordUri)
        {
			var queryParams = HttpUtility.ParseQueryString(resetPasswordUri.Query);

			return queryParams [s_tokenKey];
        }
    }
}
