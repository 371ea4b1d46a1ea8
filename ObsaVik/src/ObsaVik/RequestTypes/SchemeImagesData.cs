/*
 * Carries a set of schemes, but JsonContent is always an empty dictionary.
 */
using System.Collections.Generic;
using ObsaVik.ModelTypes;

namespace ObsaVik.RequestTypes
{
	public class SchemeImagesData : BaseRequestType
	{
		public IEnumerable<Scheme> Schemes;
		
		public override IDictionary<string, object> JsonContent
		{
			get
			{
				return new Dictionary<string, object>();
			}
		}
	}
}
