namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Enumeration indicating whether a given URL is a SAML redirect
    /// i.e. that the authentication is complete
    /// </summary>
    public enum SamlUrlStatus
    {
        /// <summary>
        /// Specified URI not SAML-related
        /// </summary>
        None,
        /// <summary>
        /// SAMLRedirect detected
        /// </summary>
        Success,
        /// <summary>
        /// SAMLError detected
        /// </summary>
        Failure
    }
}
