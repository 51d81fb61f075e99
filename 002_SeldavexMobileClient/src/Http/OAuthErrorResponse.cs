/*
 * Turns the error string from a failed OAuth token reply into an OAuthErrorCode when the object is
 * built; only the mapped code is kept.
 */
namespace Seldavex.Mobile.Client.Http
{
    public sealed class OAuthErrorResponse
    {
        public OAuthErrorResponse(string error)
        {
            ErrorCode = MapErrorCode(error);
        }

        public OAuthErrorCode ErrorCode { get; }

        private OAuthErrorCode MapErrorCode(string error)
        {
            // A null or empty string means the server gave no error name, and it maps to
            // Unspecified rather than Unknown.
            if (string.IsNullOrEmpty(error))
                return OAuthErrorCode.Unspecified;
            else
            {
                // Matching is exact and case-sensitive, so "Disabled", or an unlisted name such as
                // "invalid_client", maps to Unknown.
                switch (error)
                {
                    case "disabled":
                        return OAuthErrorCode.Disabled;
                    case "invalid_grant_type":
                        return OAuthErrorCode.InvalidGrantType;
                    case "invalid_request":
                        return OAuthErrorCode.InvalidRequest;
                    case "exceeded_max_refresh_token_count":
                        return OAuthErrorCode.ExceededMaxRefreshTokenCount;
                    case "token_disabled_site":
                        return OAuthErrorCode.TokenDisabledSite;
                    case "invalid_refresh_token":
                        return OAuthErrorCode.InvalidRefreshToken;
                    default:
                        return OAuthErrorCode.Unknown;
                }
            }
        }
    }
}
