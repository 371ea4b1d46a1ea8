/*
 * Parses the given string as a Uri and asks the device to open it; if parsing throws, nothing is
 * opened.
 */
using System;
using ObsaVik;
using Xamarin.Forms;

namespace SollaRix.Services
{
	public class OpenUrlService : IOpenUrlService
	{
		public OpenUrlService()
		{
		}

		public void OpenUrl(string urlString)
		{
			Uri uri = null;
			try
			{
				uri = new Uri(urlString);
			}
			catch (Exception)
			{
			}
			if (uri != null)
			{
				Device.OpenUri(uri);
			}
		}
	}
}
