/*
 * Persists one serialized server connection in settings storage and reads it back. SaveSession
 * writes it under ServerPortalSessionKey and drops the separate authentication result.
 * GetSavedSession deserializes the connection and, when it has no site, takes the site and site
 * list from that stored authentication result. Missing keys are detected through a sentinel
 * default value, and JSON failures are reported to analytics.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using Newtonsoft.Json;
    using Seldavex.Mobile.Core;
    
    public class SlimSavedSession : ISlimSavedSession
    {
        public static readonly string ServerPortalSessionKey = "savedServerPortalSessionKey";
        public static readonly string AuthenticationResultKey = "savedAuthenticationResultKey";
        /// <summary>
        /// This value is passed as the default on storage reads so that a missing key can be told
        /// apart. A stored value equal to this text is also treated as missing.
        /// </summary>
        private const string NotFound = "NotFound";

        private readonly ISettingsStorage settingsStorage;
        private readonly ISlimServerPortalSessionDeserializer sessionDeserializer;

        public SlimSavedSession(ISettingsStorage settingsStorage, ISlimServerPortalSessionDeserializer sessionDeserializer)
        {
            if(null == settingsStorage)
            {
                throw new ArgumentNullException(nameof(settingsStorage));
            }

            if(null == sessionDeserializer)
            {
                throw new ArgumentNullException(nameof(sessionDeserializer));
            }

            this.settingsStorage = settingsStorage;
            this.sessionDeserializer = sessionDeserializer;
        }
        
        public void SaveSession(ServerPortalConnectionInfo serverInfo)
        {
            try
            {
                // A missing user name is only reported as a warning, and the session is still
                // saved.
                if (string.IsNullOrEmpty(serverInfo?.User?.UserName))
                {
                    Analytics.Instance.Report(
                        new Exception($"Missing User info in {nameof(SlimSavedSession)}.{nameof(this.SaveSession)}"),
                        Analytics.SeverityLevel.Warning);
                }
                var serializedSession = sessionDeserializer.Serialize(serverInfo);
                this.settingsStorage.Set(ServerPortalSessionKey, serializedSession);
                // The authentication result is removed so that GetSavedSession can no longer fill
                // a missing site from a result that was stored before this save.
                this.settingsStorage.Remove(AuthenticationResultKey);
            }
            catch (JsonException ex)
            {
                Analytics.Instance.Report(ex);
                Log.Error(this, "Unable to save session info exception: {0}", ex);
                // If Serialize throws, neither key has been changed yet. The error is rethrown
                // after it is reported.
                throw;
            }
        }

        public void ClearSession()
        {
            this.settingsStorage.Remove(ServerPortalSessionKey);
            this.settingsStorage.Remove(AuthenticationResultKey);
        }

        public bool HasSavedSession()
        {
            // This only checks that the key exists. The stored value may still fail to
            // deserialize, in which case GetSavedSession returns null.
            return GetStoredSetting(ServerPortalSessionKey) != null;
        }

        public ServerPortalConnectionInfo GetSavedSession()
        {
            var serializedSession = GetStoredSetting(ServerPortalSessionKey);
            if (serializedSession != null)
            {
                try
                {
                    var result = this.sessionDeserializer.Deserialize(serializedSession);
                    if (string.IsNullOrEmpty(result?.User?.UserName))
                    {
                        Analytics.Instance.Report(
                            new Exception($"Missing User info in {nameof(SlimSavedSession)}.{nameof(this.GetSavedSession)}"),
                            Analytics.SeverityLevel.Warning);
                    }
                    // There are three outcomes when the site is missing. A stored authentication
                    // result with a site rebuilds the info with that site and its site list, or
                    // with the saved list if that is null. A result without a site discards the
                    // session as null. If no result is stored, the info is returned with a null
                    // Site.
                    if (result != null && result.Site == null)
                    {
                        var serializedAuthResult = GetStoredSetting(AuthenticationResultKey);
                        if (serializedAuthResult != null)
                        {
                            var authResultDeserializer = new AuthenticationResultDeserializer();
                            var authResult = authResultDeserializer.Deserialize(serializedAuthResult);
                            if ((authResult != null) && (authResult.Site != null))
                            {
                                result = new ServerPortalConnectionInfo(result.AuthInfo, result.ServerUri, result.EffectiveServerUri, result.User, authResult.Site, authResult.SiteList ?? result.SiteList);
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                    return result;
                }
                catch (JsonException ex)
                {
                    // This covers both deserializers. A parse failure is reported and logged, then
                    // the method falls through to return null.
                    Analytics.Instance.Report(ex);
                    Log.Error(this, "Unable to parse session info exception: {0}", ex);
                }
            }
            return null;
        }

        private string GetStoredSetting(string key)
        {
            var result = this.settingsStorage.Get(key, SlimSavedSession.NotFound);
            if (result == NotFound)
            {
                return null;
            }
            return result;
        }
    }
}
