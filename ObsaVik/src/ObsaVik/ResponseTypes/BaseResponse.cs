/*
 * Records an HTTP reply's status code and success flag, then hands its content to the subclass's
 * AssignFromHttpResponseContent, which reads the body and may set ErrorMessage and ErrorKey
 * through their protected setters.
 */
using System.Net;
using System.Net.Http;

namespace ObsaVik.ResponseTypes
{
    /// <summary>
    /// Base of every reply: status first, then the subclass reads the body.
    /// </summary>
    public abstract class BaseResponse
    {
        protected BaseResponse(HttpResponseMessage response)
        {
            StatusCode = response.StatusCode;
            Success = response.IsSuccessStatusCode;
            // This runs inside the base constructor, so the override executes before the
            // subclass's own constructor body has run.
            AssignFromHttpResponseContent(response.Content);
        }

        public bool Success { get; protected set; }

        public HttpStatusCode StatusCode { get; protected set; }

        public string ErrorMessage { get; protected set; }

        public string ErrorKey { get; protected set; }

        protected abstract void AssignFromHttpResponseContent(HttpContent responseContent);
    }
}
