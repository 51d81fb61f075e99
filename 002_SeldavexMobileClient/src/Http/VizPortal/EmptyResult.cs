/*
 * Deserialization targets for replies with no payload; the result constructor only hands the
 * server's error array to ThrowIfPopulated.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class EmptyResult
    {
        public EmptyResult(Error[] errors)
        {
            errors.ThrowIfPopulated();
        }
    }

    public sealed class EmptyResponse
    {
        private readonly EmptyResult result;

        public EmptyResponse(EmptyResult result)
        {
            this.result = result;
        }

        public EmptyResult Result => result;
    }
}
