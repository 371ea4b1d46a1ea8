/*
 * Carries a list of schemes that have images as a response object, built on a synthetic 200 HTTP
 * message; no body is parsed, and the list is stored as given.
 */
using ObsaVik.ModelTypes;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;

namespace ObsaVik.ResponseTypes
{
	public class SchemeImagesResponse : BaseResponse
	{
		public SchemeImagesResponse (List<Scheme> schemesWithImages)
			: base(new HttpResponseMessage{ StatusCode = HttpStatusCode.OK })
		{
			SchemesWithImages = schemesWithImages;
		}

		public List<Scheme> SchemesWithImages {
			get;
			private set;
		}

		protected override void AssignFromHttpResponseContent (HttpContent responseContent)
		{
		}
	}
}
