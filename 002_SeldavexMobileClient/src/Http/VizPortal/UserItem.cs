/*
 * Turns a server user record into a domain User, parsing the string id with invariant culture, so
 * a non-numeric id makes the constructor throw instead of yielding an item.
 */
using System.Globalization;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class UserItem
    {
        private readonly Domain.User user;

        public UserItem(string id, string username, string displayName, string userImageUrl)
        {
            UserIdentifier = int.Parse(id, CultureInfo.InvariantCulture);
            user = new Domain.User(UserIdentifier, displayName) { UserName = username, UserImageUrl = userImageUrl };
        }

        public Domain.User User => user;

        public int UserIdentifier { get; private set; }
    }
}
