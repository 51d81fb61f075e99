using System;
using Newtonsoft.Json;

namespace Seldavex.Mobile.Client;

/// <summary>
/// Holds the antiforgery token from the who-am-I call. A null token is rejected, so
/// AuthenticityToken is never null.
/// </summary>
public class WhoAmIResult
{
    private readonly string authenticityToken;

    /// <summary>
    /// Constructor.
    /// 
    /// WhoAmIResult is used to hold the response of Who Am I endpoint REST API Calls in VizPortal;
    /// wheareas the other endpoints retrieves ViewPath and IIS session cookies, this one retrieves the antiforgery token
    /// to provide CSRF support and verification. Token is retireved from HTML [document metadata](https://www.w3schools.com/tags/att_meta_content.asp).
    /// </summary>
    public WhoAmIResult(string authenticityToken)
    {
        if (authenticityToken == null)
        {
            throw new ArgumentNullException(nameof(authenticityToken));
        }

        this.authenticityToken = authenticityToken;
    }

    public string AuthenticityToken => this.authenticityToken;
}
