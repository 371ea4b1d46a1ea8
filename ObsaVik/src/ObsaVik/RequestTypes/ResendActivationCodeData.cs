/*
 * Request body for resending an activation code; its shape depends on the configuration service's
 * UseEmailLinks setting.
 */
using System.Collections.Generic;
using Renledor.Services;
using MvvmCross.Platform;

namespace ObsaVik.RequestTypes
{
	public class ResendActivationCodeData : BaseRequestType
	{
		public string UserId;
		public override IDictionary<string, object> JsonContent
		{
		    get
		    {
		        // The flag is resolved each time JsonContent is read. When it is set the body is
		        // empty; otherwise the body asks for method "code" and deviceType "android".
		        if (Mvx.Resolve<IConfigurationService>().UseEmailLinks)
		        {
		            return new Dictionary<string, object>
		            {

		            };
		        }
		        else
		        {
		            return new Dictionary<string, object>
		            {
                        {ApiKeys.Method, "code"},
                        {ApiKeys.DeviceType, "android"}
		            };
		        }
		    }
		}
	}
}
