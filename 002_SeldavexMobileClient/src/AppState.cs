/*
 * Holds the current server and site identifiers as process-wide static state and lazily caches the
 * enrollment info for that pair, for use by the commenting check. Initialize sets the pair and
 * drops the cached info, so the next check reads storage again. Reset also clears
 * ProxyAuthConnection.
 */
using Seldavex.Mobile.Core;


namespace Seldavex.Mobile.Client
{
	public static class AppState
	{
		public static string CurrentServerId {
			get;
			private set;
		}

		public static string CurrentSiteId {
			get;
			private set;
		}

		/// <summary>
		/// This is null until the first IsCommentingAllowed call after Initialize, which then reads
		/// it once for the current server and site.
		/// </summary>
		static EnrollDeviceInfo enrollDeviceInfo = null;

		public static void Initialize (string serverId, string siteId)
		{
			AppState.CurrentServerId = serverId;
			AppState.CurrentSiteId = siteId;
			enrollDeviceInfo = null;
		}

		public static void Reset ()
		{
			AppState.Initialize (null, null);
			AppState.ProxyAuthConnection = null;
		}

		public static class Settings
		{
			public static bool IsCommentingAllowed ()
			{
				// The server id must be non-empty, but only a null site id is rejected, so an
				// empty site id still passes.
				if (string.IsNullOrEmpty (AppState.CurrentServerId) || AppState.CurrentSiteId == null)
					return false;

				if (enrollDeviceInfo == null) {
					enrollDeviceInfo = FileBasedEnrollDeviceInfoStorage.Singleton.ReadEnrollDeviceInfo (AppState.CurrentServerId, AppState.CurrentSiteId);
				}
	
				// The enrollment info has already been read and cached by this point, even when
				// the mock flag alone decides the answer.
				return FeatureFlags.IsCommentingMockDataEnabled || enrollDeviceInfo.CommentingAllowed;
			}
		}

		/// <summary>
		/// Initialize leaves this field unchanged; only Reset sets it back to null.
		/// </summary>
		public static System.Tuple<System.Uri, bool> ProxyAuthConnection;

	}
}
