/*
 * Turns the error list of a failed server response into an exception that callers can throw. Only
 * one error is expected; its numeric code selects a client error code, and most outcomes are a
 * VizPortalException carrying the whole list.
 */
using System;
using System.Collections.Generic;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public static class VizPortalErrorCodeMapper
    {
        public static Exception MapError(IReadOnlyList<Error> errors)
        {
            // Two or more errors throw here rather than being returned, flagged as an invalid
            // server response.
            if (errors.Count > 1)
                throw new ClientException("Unexpected number of errors returned from server: " + errors.Count, ClientErrorCode.ServerInvalidResponse);

            // Only the first entry is read, so callers pass at least one error.
            var error = errors[0];

            // Codes with no matching enum member, or unlisted ones, fall to the default case.
            switch ((VizPortalErrorCode)error.Code)
            {
                // Already being logged in yields a distinct exception that does not carry the
                // error list.
                case VizPortalErrorCode.UserLoggedIntoSiteAlready:
                    return new ClientConnectionAlreadyEstablishedException();
                case VizPortalErrorCode.LoginFailed:
                    return new VizPortalException(errors, ClientErrorCode.AuthenticationFailed);
                case VizPortalErrorCode.SiteUserNotFound:
                    return new VizPortalException(errors, ClientErrorCode.SiteUserNotFound);
                case VizPortalErrorCode.SystemUserNotFound:
                    return new VizPortalException(errors, ClientErrorCode.SystemUserNotFound);
                case VizPortalErrorCode.UserLoginFailedLockedSite:
                    return new VizPortalException(errors, ClientErrorCode.SiteLocked);
                case VizPortalErrorCode.UserLoginFailedSuspendedSite:
                    return new VizPortalException(errors, ClientErrorCode.SiteSuspended);
                case VizPortalErrorCode.UserLoginFailedUnlicensedOnSite:
                    return new VizPortalException(errors, ClientErrorCode.SiteUnlicensedForUser);
                // The Kerberos single sign-on failure maps to KerberosAuthenticationFailed.
                case VizPortalErrorCode.KerberosSsoFailure:
                    return new VizPortalException(errors, ClientErrorCode.KerberosAuthenticationFailed);
                case VizPortalErrorCode.CommentingPermissionsDenied:
                    return new VizPortalException(errors, ClientErrorCode.CommentingPermissionsDenied);
                default:
                    return new VizPortalException(errors, ClientErrorCode.ServerErrorMessage);
            }
        }
    }
}
