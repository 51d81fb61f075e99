using System;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Indicates that the resource/page needed to obtain user information after
    /// SAML authentication succeeded but the server would not give us the info.
    /// </summary>
    public class SiteSamlUserNotFoundException : ClientException
    {
        /// <summary>
        /// Client error with an unspecified error code. It is raised when SAML login succeeds but
        /// user details cannot be fetched afterwards.
        /// </summary>
        public SiteSamlUserNotFoundException() : base(ClientErrorCode.Unspecified)
        {
        }

        public SiteSamlUserNotFoundException(string message)
            : base(message, ClientErrorCode.Unspecified)
        {
        }

        public SiteSamlUserNotFoundException(string message, Exception innerException)
            : base(message, innerException, ClientErrorCode.Unspecified)
        {
        }
    }
}
