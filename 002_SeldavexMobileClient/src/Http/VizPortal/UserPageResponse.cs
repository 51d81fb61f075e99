/*
 * Wraps one UserPageResult as the result of a users request, unchanged.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class UserPageResponse
    {
        private readonly UserPageResult result;

        public UserPageResponse(UserPageResult result)
        {
            this.result = result;
        }

        public UserPageResult Result => result;
    }
}
