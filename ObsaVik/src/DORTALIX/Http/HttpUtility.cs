/*
 * Parses a query string into an HttpValueCollection after dropping one leading '?'. A null query
 * throws ArgumentNullException, and an empty one is passed on as is.
 */
using System;

namespace DORTALIX.Http
{
    public sealed class HttpUtility
    {
        #region Methods

        public static HttpValueCollection ParseQueryString(string query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            if (query.Length > 0 && query[0] == '?')
                query = query.Substring(1);
            return new HttpValueCollection(query, true);
        }

        #endregion
    }
}
