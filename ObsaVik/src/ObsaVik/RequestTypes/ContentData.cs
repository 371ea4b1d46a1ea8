/*
 * Request body that filters content items by a list of slugs.
 */
using System.Collections.Generic;
using ObsaVik.ModelTypes;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Renledor.Services;

namespace ObsaVik.RequestTypes
{
	public class ContentData : BaseRequestType
	{
		public List<string> Slugs;
		public ContentData(List<string> slugs)
		{
		    Slugs = slugs;
		}

		public override IDictionary<string, object> JsonContent
		{
		    get
		    {
                // Builds the nested filter where → slug → inq → Slugs. For example, slugs
                // ["a","b"] serialise as {"where":{"slug":{"inq":["a","b"]}}}.
                return new Dictionary<string, object>
		        {
                    {"where", new Dictionary<string, object>()
                        {
                            {"slug", new Dictionary<string, object>()
                                {
                                    {"inq", Slugs}
                                }
                            }
                        }
                    }
		        };
		    }
		}
	}
}
