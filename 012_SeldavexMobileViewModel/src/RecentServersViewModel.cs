/*
 * Builds the recent-servers list for display, labelling each server by its display name unless
 * several servers share that name, in which case each of those servers is labelled by its full
 * ServerUri string. The constructor and UpdateRecentServers both pass the labelled pairs to the
 * base list, and ShowClearButton reads that list's count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
    public class RecentServersViewModel : ServerListViewModel
    {
        public bool ShowClearButton
        {
            get
            {
                // With the flag set, the button needs at least two entries; without it, one entry
                // is enough.
                return this.canShowSeldavexOnlineInRecents ? base.serverList.Count > 1 : base.serverList.Count > 0;
            }
        }

        private bool canShowSeldavexOnlineInRecents;

        public RecentServersViewModel(IReadOnlyList<ServerUri> servers, bool canShowSeldavexOnlineInRecentsList)
            : base(DisambiguateServerDisplayName(servers))
        {
            this.canShowSeldavexOnlineInRecents = canShowSeldavexOnlineInRecentsList;
        }

        public void UpdateRecentServers(IReadOnlyList<ServerUri> newServerUris)
        {
            this.serverList = DisambiguateServerDisplayName(newServerUris);
        }

        private static IReadOnlyList<Tuple<string, ServerUri>> DisambiguateServerDisplayName(IReadOnlyList<ServerUri> serverUris)
        {
            // A null input gives null, so the base constructor throws ArgumentNullException, while
            // UpdateRecentServers stores the null as the list.
            if (serverUris == null)
            {
                return null;
            }

            // Example: display names A, A, B give the set {A}, so both A servers are labelled by
            // ToString() and B keeps its display name.
            var duplicatedServerUrisToDisplayName = new HashSet<string>(serverUris.GroupBy(serverUri => serverUri.ServerDisplayName)
                .Select(serverGroup => new { DisplayName = serverGroup.Key, Count = serverGroup.Count() })
                .Where(grouping => grouping.Count > 1)
                .Select(grouping => grouping.DisplayName));

            var serverAndDisplayName = new List<Tuple<string, ServerUri>>();
            foreach (var serverUri in serverUris)
            {
                string serverUriDisplayName;
                if (duplicatedServerUrisToDisplayName.Contains(serverUri.ServerDisplayName))
                {
                    serverUriDisplayName = serverUri.ToString();
                }
                else
                {
                    serverUriDisplayName = serverUri.ServerDisplayName;
                }
                serverAndDisplayName.Add(new Tuple<string, ServerUri>(serverUriDisplayName, serverUri));
            }
            return serverAndDisplayName;
        }
    }
}
