/*
 * Keeps a read-only list of recently used servers, with add and clear.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Client
{
    public interface IRecentServerList
    {
        void AddToRecentServerList(ServerUri server);
        void ClearList();
        IReadOnlyList<ServerUri> RecentServers { get; }
    }
}
