using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    //
    // Error Code Enum values start with value 0. These values are persisted on android
    // Hence any further changes need to be appended to only the end of the existing enum values
    //
    public enum ClientErrorCode
    {
        Unspecified,                           // Based on our observations, this type of error is treated as fatal by iOS.

        // Connection/Login/Request errors.
        ServerNotFound,                        // .NET => ProtocolError + NameResolutionFailure

        ServerNotSupported,                    // . Seldavex server version is too old. (.NET => ProtocolError)
        ServerInvalidResponse,                 // . The root response is something we don't understand, maybe a non-Seldavex server, or bad proxy configuration.  (.NET => NoContent)

        AuthenticationFailed,                  // .NET => ServerProtocolViolation, iOS=>?

        SiteSuspended,
        SiteLocked,

        SiteUserNotFound,                      // Can't restore session: site.seldavexsoftware.com is not a valid site. Please verify the domain and try again.
        SiteUnlicensedForUser,                 // Authenticated site.seldavexsoftware.com is not licensed for this user. Please contact your site administrator.

        // Others.
        ServerUnexpectedError,                 // Processing of the request ended due to something unexpected.
        ServerErrorMessage,                    // Error observed in a response message from the server (parsable xml containing error info) {e.g. Seldavex Bad Credentials}

        //
        // Application generated errors to report to the user.
        //
        SheetImageViewError,
        SheetImageDataSourceError,

        ServerSessionAlreadyEstablished,

        ServerNotTrusted,

        // Kerberos Authentication failure.
        KerberosAuthenticationFailed,

        // Desktop related error for webview
        RedirectFromHttpsToHttpError,

        //
        // SAML Authentication failures.
        //
        SamlAuthenticationFailed,
        SamlConnectionFailed,

        // Previous Site is no longer valid
        SystemUserNotFound,

        //
        // Added 7/19/2016 for iOS
        //
        SiteUnvisited,                          // Prompt users to visit the Seldavex site before a user account for that site can be added to Seldavex Mobile. (iOS message IDs 0xC0030010 and 0x80042038 currently)

        // Add this for iOS
        // error code that's displayed to the user when an authenticated or pre-authenticated proxy server requires
        // authentication information from the user.
        ProxyAuthenticationNeeded,

        // BEGIN 10.0
        //
        // Added 2017-04-20 for Android due to real device testing. 
        // (This error already exists in iOS).
        //
        CommentingPermissionsDenied,

        AuthenticationCanceled,
        MissingInputValue,
        SwitchSiteFailed,
        UseAlertDialog,
    }
}
