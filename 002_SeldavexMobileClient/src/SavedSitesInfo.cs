using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Seldavex.Mobile.Core;


namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Keeps every site's info as one JSON object under a single settings key, mapping site id to a
	/// dictionary of string pairs.
	/// </summary>
	public class SavedSitesInfo : ISavedSitesInfo
	{
		public static readonly string SitesInfoDictionaryKey = "savedSitesInfoKey";
		public static readonly string UserIdDictionaryKey = "userId";
		/// <summary>
		/// Sentinel default for reads; a stored value equal to this text is treated as absent.
		/// </summary>
		private const string NotFound = "NotFound";

		private ISettingsStorage settingsStorage;

		public SavedSitesInfo (ISettingsStorage userSettings)
		{
			if (userSettings == null) {
				throw new ArgumentNullException (nameof (userSettings));
			}

			settingsStorage = userSettings;
		}

		/// <summary>
		/// Creates sites info data (if doesn't exist already)
		/// and stores the key value pairs passed.
		/// </summary>
		/// <param name="siteId">SiteId</param>
		/// <param name="data">dictionary of site info</param>
		public void SaveSiteInfo (string siteId, IDictionary <string, string> data)
		{
			// A stored value that cannot be parsed is cleared here and comes back as null, so this
			// save then starts a fresh dictionary.
			var sitesInfoDictionary = GetSavedSitesInfo ();
			if (sitesInfoDictionary == null) {
				// create a new one
				sitesInfoDictionary = new Dictionary <string, IDictionary<string, string>> { { siteId, data } };
			} else {
				// Replaces the whole entry for the site rather than merging keys, so any keys not
				// in data are dropped.
				sitesInfoDictionary [siteId] = data;
			}

			try {
				var s = JsonConvert.SerializeObject (sitesInfoDictionary);
				settingsStorage.Set<string> (SitesInfoDictionaryKey, s);
			} catch (JsonException e) {
				Log.Error (this, "Unable to save site info exception: {0}", e);
				// Rethrown after logging so callers know nothing was written.
				throw;
			}
		}
			
		/// <summary>
		/// Overrides current sites info data (if exists already).
		/// </summary>
		/// <param name="data">dictionary of sites info</param>
		public void SaveSitesInfo (IDictionary <string, IDictionary <string, string>> data)
		{
			try {
				var s = JsonConvert.SerializeObject (data);
				settingsStorage.Set<string> (SitesInfoDictionaryKey, s);
			} catch (JsonException e) {
				Log.Error (this, "Unable to save sites info exception: {0}", e);
				throw;
			}
		}

		/// <summary>remove a certain site's info from the app</summary>
		/// <param name="siteId">site's id</param>
		public void ClearSiteInfo (string siteId)
		{
			var sitesInfoDictionary = GetSavedSitesInfo ();
			if (sitesInfoDictionary != null && sitesInfoDictionary.ContainsKey (siteId)) {
				sitesInfoDictionary.Remove (siteId);
				this.SaveSitesInfo (sitesInfoDictionary);
			}
		}

		/// <summary>remove sites info from the app</summary>
		public void ClearSitesInfo ()
		{
			settingsStorage.Remove (SitesInfoDictionaryKey);
		}

		/// <summary>check if info exists for particular site</summary>
		/// <param name="siteId">site's id</param>
		public bool HasSavedSiteInfo (string siteId)
		{
			// Also false when the stored JSON is unreadable, and that read deletes the stored
			// JSON.
			return GetSavedSiteInfo (siteId) != null;
		}
 
		/// <summary>check if any sites info exists</summary>
		public bool HasSavedSitesInfo ()
		{
			// Only checks that the key exists; it does not parse, so unreadable data still counts
			// as present.
			return settingsStorage.Get<string> (SitesInfoDictionaryKey, NotFound) != NotFound;
		}

		/// <summary>fetch info for particular site</summary>
		/// <param name="siteId">site's id</param>
		public IDictionary<string, string> GetSavedSiteInfo (string siteId)
		{
			IDictionary<string, string> siteInfo = null;
			var sitesInfoDictionary = GetSavedSitesInfo ();
			if (sitesInfoDictionary != null && sitesInfoDictionary.ContainsKey (siteId)) {
				sitesInfoDictionary.TryGetValue (siteId, out siteInfo);
			}
			return siteInfo;
		}

		/// <summary>
		/// Returns null when nothing is stored or parsing fails; a parse failure also removes the
		/// stored data.
		/// </summary>
		public IDictionary <string, IDictionary <string, string>> GetSavedSitesInfo ()
		{
			IDictionary<string, IDictionary<string, string>> savedSitesInfo = null;
			var sitesInfo = settingsStorage.Get<string> (SitesInfoDictionaryKey, NotFound);
			if (!string.Equals (sitesInfo, NotFound)) {
				try {
					savedSitesInfo = JsonConvert.DeserializeObject <IDictionary <string, IDictionary <string, string>>> (sitesInfo);
				} catch (JsonException e) {
					Log.Error (this, "Unable to parse saved sites info exception: {0}", e);
					// delete the sitesInfo that could not be deserialized
					this.ClearSitesInfo ();
				}
			}
			return savedSitesInfo;
		}

		/// <summary>Get userId from the saved site info</summary>
		/// <returns>The userId</returns>
		public string ReadUserIdFromSavedSitesInfo (string siteId)
		{
			// Returns an empty string, never null, when the site or its user id is missing.
			string userId = string.Empty;
			var siteInfo = GetSavedSiteInfo (siteId);
			if (siteInfo != null && siteInfo.ContainsKey (UserIdDictionaryKey)) {
				userId = siteInfo [UserIdDictionaryKey];
			}
			return userId;
		}

		/// <summary>Saves the userId to the saved info of the given site</summary>
		public void SaveUserIdToSavedSitesInfo (string siteIdentifier, string userId)
		{
			// don't save null or empty user id
			if (!String.IsNullOrEmpty (userId)) {
				try {
					// Replaces the site's whole entry with a dictionary holding only the user id,
					// so other saved keys for that site are lost.
					this.SaveSiteInfo (siteIdentifier, new Dictionary<string, string> { { UserIdDictionaryKey, userId } });
				} catch (JsonException exc) {
					Log.Error (this, "Failed to save site info: {0}", exc);
					throw;
				} catch (Exception e) {
					Analytics.Instance.Report (e);
				}
			}
		}

	}
}
