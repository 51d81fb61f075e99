/*
 * Immutable holder for one result of any type, set at construction.
 */
namespace Seldavex.Mobile.Client
{
    public class Response<TResult>
    {
        public Response(TResult result)
        {
            Result = result;
        }

        public TResult Result { get; }
    }
}
