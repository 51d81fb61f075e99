using System;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Indicates the SAML single sign-on server responded with an unexpected
    /// HTML response instead of JSON.
    /// </summary>
    public class HtmlResponseException : Exception
    {
        public string Url { get; }

        /// <summary>
        /// The Url is required and is kept so callers can see which response was HTML.
        /// </summary>
        public HtmlResponseException(string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }
            this.Url = url;
        }
    }
}
