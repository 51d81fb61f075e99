/*
 * Gives names to numeric VizPortal error codes.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public enum VizPortalErrorCode
    {
        /// <summary>
        /// Values are set explicitly and leave gaps, so each number stands on its own rather than
        /// following declaration order.
        /// </summary>
        SiteUserNotFound = 4, 
        SystemUserNotFound = 5,
        LoginFailed = 16, 
        UnexpectedErrorOccurred = 17,
        KerberosSsoFailure = 43,
        UserLoginFailedUnlicensedOnSite = 10028,
        UserLoginFailedSuspendedSite = 10029,
        UserLoginFailedLockedSite = 10030,
        UserLoggedIntoSiteAlready = 10056,

        // Errors from commenting
        CommentingPermissionsDenied = 220010
    }
}
