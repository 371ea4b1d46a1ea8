/*
 * Turns a successful HTTP reply, whose body is a JSON array of objects, into a list of Page
 * models; on failure it sets an error key and logs the raw body. Each array element goes through
 * Build, which copies only the keys that are present onto a fresh Page, so absent keys leave the
 * Page defaults.
 */
using System.Collections.Generic;
using ObsaVik.ModelTypes;
using Newtonsoft.Json;
using System.Net.Http;
using System.Linq;
using System;

namespace ObsaVik.ResponseTypes
{
	public class ContentResponse : BaseResponse
	{
		const string _idKey = "id";
		const string _slugKey = "slug";
		const string _htmlKey = "html";
		const string _contentTypeKey = "type";
		const string _labelKey = "label";
		const string _lastUpdatedKey = "lastUpdated";

		public List<ObsaVik.ModelTypes.Page> Pages;

		public ContentResponse (HttpResponseMessage response) : base(response)
		{
		}

		ObsaVik.ModelTypes.Page Build (Dictionary<string, object> pageJson)
		{
			ObsaVik.ModelTypes.Page page = new ObsaVik.ModelTypes.Page ();
			pageJson.AssignIfExists (ref page.Id, _idKey);
			pageJson.AssignIfExists (ref page.Slug, _slugKey);
			pageJson.AssignIfExists (ref page.Html, _htmlKey);
			pageJson.AssignIfExists (ref page.Type, _contentTypeKey);
			pageJson.AssignIfExists (ref page.Label, _labelKey);
			pageJson.AssignIfExists (ref page.LastUpdated, _lastUpdatedKey);

			return page;
		}

		/// <summary>
		/// The body is read before the Success check so that the error branch can log it; Pages is
		/// only assigned on success and otherwise stays null.
		/// </summary>
		protected async override void AssignFromHttpResponseContent (HttpContent responseContent)
		{
			var responseString = await responseContent.ReadAsStringAsync ();

			if (Success)
			{
				var jsonResponse = JsonConvert.DeserializeObject<List<Dictionary<string, object>>> (responseString);

				Pages = jsonResponse.Select (pageDict => Build (pageDict)).ToList ();
			}
			else
			{
				ErrorKey = "DownloadQuestionsUnknownErrorKey";
				LogService.SharedLogService.Error (string.Format ("Get content returned error response {0}", responseString));
			}
		}
	}
}
