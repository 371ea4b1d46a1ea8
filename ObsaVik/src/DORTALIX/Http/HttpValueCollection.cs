using System.Collections.Specialized;

namespace DORTALIX.Http
{
    /// <summary>
    /// The name/value pairs of a URL-encoded query, decoded; a missing name reads as null.
    /// </summary>
    public class HttpValueCollection : NameValueCollection
    {
        public HttpValueCollection(string query, bool urlencoded)
        {
            Add(System.Web.HttpUtility.ParseQueryString(query));
        }
    }
}
