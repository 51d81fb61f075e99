/*
 * Takes a snapshot of connection-screen settings from FeatureFlags at construction. Custom server
 * entries are parsed into name and URI pairs, dropping any whose link fails to parse, and the
 * remaining flags are copied as they are. Values are read once, so later FeatureFlags changes are
 * not seen by an existing instance.
 */
using Seldavex.Mobile.Client;

using System;
using System.Linq;
using System.Collections.Generic;

using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel {
    public class ServerPortalConnectionOptions : IServerPortalConnectionOptions {
        public ServerPortalConnectionOptions() {
            var serverAndLinks = FeatureFlags.CustomServers.Select(ParseServerUri);

            // ToArray forces the lazy Select, so parsing happens once, here. Entries that failed
            // to parse come back null and are filtered out.
            this.CustomServers = serverAndLinks.Where(serverNameURIPair => serverNameURIPair != null).ToArray();
            this.CustomServerListTitle = FeatureFlags.CustomServerListTitle;

            this.DefaultUsername = FeatureFlags.DefaultUsername;
            this.DisableUsernameField = FeatureFlags.DisableUsernameField;

            this.RemoveSeldavexOnlineButton = FeatureFlags.RemoveSeldavexOnlineButton;
            this.HideServerNameField = FeatureFlags.HideServerNameField;

            this.DisableKerberosError = FeatureFlags.DisableKerberosError;
            this.DisableSavedCredentials = FeatureFlags.DisableSavedCredentials;
            this.DisableDataDownload = FeatureFlags.DisableDataDownload;
        }

        public IReadOnlyList<Tuple<string, ServerUri>> CustomServers { get; }
        public string CustomServerListTitle { get; }

        public string DefaultUsername { get; }

        public bool DisableUsernameField { get; }
        public bool RemoveSeldavexOnlineButton { get; }
        public bool HideServerNameField { get; }

        public bool DisableKerberosError { get; }

        public bool DisableSavedCredentials { get; }

        public bool DisableDataDownload { get; }

        /// <summary>
        /// Returns null instead of throwing when TryParse yields no URI, so the caller must filter
        /// out nulls.
        /// </summary>
        private static Tuple<string, ServerUri> ParseServerUri(NamedServer serverNameURIPair) {
            ServerUri.TryParse(serverNameURIPair.Link, false, out ServerUri? uri, out _);
            Tuple<string, ServerUri> nameUriPair = null;
            if (uri != null) {
                nameUriPair = Tuple.Create(serverNameURIPair.Name, uri!);
            }
            return nameUriPair;
        }
    }
}
