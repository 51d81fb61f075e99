/*
 * Signs a test user in or out without the normal login flow. ShortcutLogon parses a JSON LogonData
 * string, stores the credentials, asks the portal discovery client for connection info, saves
 * enrollment flags for the first site, then saves a ServerPortalConnectionInfo session and
 * publishes a sign-in message. The asynchronous discovery runs to completion on a worker task, so
 * logon returns only after the session is saved. ShortcutLogout clears the saved session and
 * publishes a sign-out message, or clears stored credentials when no session is saved.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.Test.Shims
{
    public class SlimAuthLoginTestShim : ILoginShim
    {
        /// <summary>
        /// All three services are required and checked for null; rootFolder may be null.
        /// </summary>
        public SlimAuthLoginTestShim(ICredentialStorage credentialStorage, ISlimSavedSession savedSession, SlimPortalDiscoveryClient portalDiscoveryClient, string rootFolder = null)
        {
            if (credentialStorage == null)
                throw new ArgumentNullException(nameof(credentialStorage));
            if (savedSession == null)
                throw new ArgumentNullException(nameof(savedSession));
            if (portalDiscoveryClient == null)
                throw new ArgumentNullException(nameof(portalDiscoveryClient));
            this.credentialStorage = credentialStorage;
            this.slimSavedSession = savedSession;
            this.portalDiscoveryClient = portalDiscoveryClient;
            this.platformRootFolder = rootFolder;
        }

        public void ShortcutLogon(string loginData)
        {
            if (loginData == null)
                throw new ArgumentNullException(nameof(loginData));

            LogonData data = JsonSerializer.Deserializer<LogonData>(loginData);
            credentialStorage.SaveCredentials(data.UserName, data.Password);
            // Blocks until the session is saved, so the sign-in message below is published only
            // afterwards; a failure inside surfaces from Wait as an AggregateException.
            Task.Run(async () =>
            {
                await CreateSlimTestSavedSession(data);
            }).Wait();

            MessageManager.Singleton.Publish<TestShimShortcutSignInMessage>(TestShimShortcutSignInMessage.Singleton);
        }

        async Task CreateSlimTestSavedSession(LogonData data)
        {
            var serverUri = new ServerUri(data.Server, data.IsSecure, data.Port);
            var user = new AuthenticatedUser(data.UserDisplayName, data.UserName, null, null);

            // Discovery supplies the auth info and both server URIs, while the user and the sites
            // come from the login data.
            var serverInfo = await portalDiscoveryClient.GetConnectionInfo(serverUri);
            var siteInfo = GetSiteInfoAndCreateCacheFolder(data);
            var sessionToSave = new ServerPortalConnectionInfo(serverInfo.AuthInfo, serverInfo.ServerUri, serverInfo.EffectiveServerUri, user, siteInfo.Item1, siteInfo.Item2);
            slimSavedSession.SaveSession(sessionToSave);
        }

        /// <summary>
        /// Every site in the login data becomes a Site in the same order, and the first is the
        /// current site: for sites A and B the result is (A, [A, B]). Missing or empty site data
        /// throws ArgumentException.
        /// </summary>
        Tuple<Site, List<Site>> GetSiteInfoAndCreateCacheFolder(LogonData data)
        {
            var sites = data.Sites;
            if (sites == null || sites.Count < 1)
                throw new ArgumentException("Site data is missing.");

            var siteList = new List<Site>();
            foreach (var site in sites)
            {
                var s = new Site(site.SiteIdentifier, site.SiteName);
                siteList.Add(s);
            }

            // Enrollment flags come only from the first site and are stored under the server and
            // that site's identifier.
            EnrollDeviceInfo enrollInfo = new EnrollDeviceInfo(sites[0].SheetImageCachingAllowed, null, null, sites[0].CommentingAllowed);
            FileBasedEnrollDeviceInfoStorage.Singleton.SaveEnrollDeviceInfo(data.Server, sites[0].SiteIdentifier, enrollInfo);

            if (sites[0].SheetImageCachingAllowed)
                CreatePersistentStorage(data.Server, sites[0].SiteIdentifier);

            return new Tuple<Site, List<Site>>(siteList[0], siteList);
        }

        IPersistentSheetItemStorage CreatePersistentStorage(string serverId, string siteId)
        {
            if (platformRootFolder == null)
                return null;

            return null;
        }

        /// <summary>
        /// A saved session takes precedence: it is cleared and a sign-out message is published, but
        /// credentials stay stored; with no saved session only the credentials are cleared and
        /// nothing is published.
        /// </summary>
        public void ShortcutLogout()
        {
            if (slimSavedSession != null && slimSavedSession.HasSavedSession())
            {
                slimSavedSession.ClearSession();
                MessageManager.Singleton.Publish<TestShimShortcutSignOutMessage>(TestShimShortcutSignOutMessage.Singleton);
            }
            else
            {
                credentialStorage.ClearCredentials();
            }
        }

        private ICredentialStorage credentialStorage;
        private ISlimSavedSession slimSavedSession;
        private SlimPortalDiscoveryClient portalDiscoveryClient;
        private string platformRootFolder;
    }
}
