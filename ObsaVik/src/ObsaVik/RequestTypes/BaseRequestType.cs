/*
 * Base for request bodies; each subclass builds its key-value map in JsonContent.
 */
using System.Collections.Generic;

namespace ObsaVik.RequestTypes
{
	public abstract class BaseRequestType
	{
		public abstract IDictionary<string, object> JsonContent
		{
			get;
		}
	}
}
