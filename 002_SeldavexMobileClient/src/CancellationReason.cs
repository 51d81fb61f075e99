/*
 * Lists reasons a login or authentication attempt can be cancelled.
 */
namespace Seldavex.Mobile.Client
{
    public enum CancellationReason
    {
        AbortLoggingInToServer,
        AbortAuthenticationProcess,
        // Keep this last
        None
    }
}
