/*
 * Request body for starting a password reset for an email address.
 */
using System.Collections.Generic;
using Renledor.Services;
using MvvmCross.Platform;

namespace ObsaVik.RequestTypes
{
    public class ResetPasswordData : BaseRequestType
    {
		public string Email;

        public override IDictionary<string, object> JsonContent
        {
            get
            {
                // UseEmailLinks is resolved on every read. When it is true only the email is sent;
                // when it is false the body also carries method "code".
                if (Mvx.Resolve<IConfigurationService>().UseEmailLinks)
                {
                    return new Dictionary<string, object>
				    {
					    {ApiKeys.EmailAddress, Email}
				    };
                }
                else
                {
                    return new Dictionary<string, object>
				    {
					    {ApiKeys.EmailAddress, Email},
                        {ApiKeys.Method, "code"}
				    };
                }
            }
        }

    }
}
