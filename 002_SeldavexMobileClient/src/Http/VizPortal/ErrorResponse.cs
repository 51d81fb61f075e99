/*
 * Wraps an ErrorResult as a response's Result and stores the reference without checks.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class ErrorResponse
    {
        readonly ErrorResult result;

        public ErrorResponse(ErrorResult result)
        {
            this.result = result;
        }

        public ErrorResult Result => result;
    }
}
