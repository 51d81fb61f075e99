/*
 * Persists the recent server list in one default shared preferences string of newline-separated
 * server addresses, converting in both directions for the base list.
 */
using System.Linq;
using Android.Content;
using Android.Preferences;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Keeps the recent servers in the default shared preferences, one server address per line.
	/// </summary>
	public sealed class SharedPreferencesRecentServerList : BaseRecentServerList
	{
		private const string RecentServersKey = "recentServers";

		private readonly ISharedPreferences preferences;

		public SharedPreferencesRecentServerList(Context context)
		{
			this.preferences = PreferenceManager.GetDefaultSharedPreferences(context);
			// preferences is assigned first so any override Init calls can read it.
			Init();
		}

		protected override bool CanShowSeldavexOnlineInRecents => true;

		protected override void UpdateDatastoreUsingRecentsList()
		{
			this.preferences.Edit().PutString(RecentServersKey, string.Join("\n", this.recentServerList)).Commit();
		}

		protected override void UpdateRecentsListUsingDatastore()
		{
			var stored = this.preferences.GetString(RecentServersKey, string.Empty) ?? string.Empty;
			// A missing key reads as an empty string, and lines for which ParseServerUri returns
			// null are dropped.
			this.recentServerList = stored.Split('\n').Select(ParseServerUri).Where(uri => uri != null).ToList();
		}
	}
}
