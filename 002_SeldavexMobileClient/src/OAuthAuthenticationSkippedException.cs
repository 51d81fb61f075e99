using System;
using Newtonsoft.Json;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// An exception that describes a failure using OAuth, due to no authentication processing actually being performed.
    /// Thrown when using <see cref="NonInteractiveOAuthHandler"/>
    /// </summary>
    /// <seealso cref="Seldavex.Mobile.Client.OAuthFailureException" />
    public sealed class OAuthAuthenticationSkippedException : OAuthFailureException
    {
        /// <summary>
        /// Always uses the Unspecified code, so IsInvalidTokenError and IsOAuthDisabled are false
        /// for this exception.
        /// </summary>
        public OAuthAuthenticationSkippedException()
            : base(OAuthErrorCode.Unspecified)
        {
        }

        public OAuthAuthenticationSkippedException(string message)
            : base(message, OAuthErrorCode.Unspecified)
        {
        }

        public OAuthAuthenticationSkippedException(string message, Exception innerException)
            : base(message, innerException, OAuthErrorCode.Unspecified)
        {
        }

        public void SetServer(ServerUri server)
        {
            // The server is stored as JSON text rather than as the object.
            Data["Server"] = JsonConvert.SerializeObject(server);
        }
    }
}
