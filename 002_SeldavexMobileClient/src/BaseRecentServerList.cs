using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Most-recent-first list of servers, at most 20 entries, kept in step with persistent storage.
	/// </summary>
	public abstract class BaseRecentServerList : IRecentServerList
	{
		public static readonly int MaxRecentServerCount = 20;

		protected List<ServerUri> recentServerList;

		/// <summary>
		/// Decides whether the online server is pinned in the list.
		/// </summary>
		protected abstract bool CanShowSeldavexOnlineInRecents { get; }

		// List<string> peristent
		protected abstract void UpdateDatastoreUsingRecentsList ();

		// List<ServerUri> from persistent
		protected abstract void UpdateRecentsListUsingDatastore ();


		public BaseRecentServerList ()
		{
		}

		/// <summary>
		/// Subclasses must call this once their storage is ready; it loads, adds or removes the
		/// online entry, then writes back.
		/// </summary>
		protected void Init ()
		{
			UpdateRecentsListUsingDatastore ();

			AddOrRemoveSeldavexOnline ();

			UpdateDatastoreUsingRecentsList ();
		}

		void AddOrRemoveSeldavexOnline ()
		{
			var recentServerList = this.recentServerList;

			if (this.CanShowSeldavexOnlineInRecents) {
				if (!recentServerList.Contains (ServerUri.OnlineServerUri)) {
					// Goes to the front so it leads the list when shown.
					recentServerList.Insert (0, ServerUri.OnlineServerUri);
				}
			} else {
				if (recentServerList.Contains (ServerUri.OnlineServerUri)) {
					recentServerList.Remove (ServerUri.OnlineServerUri);
				}
			}
		}

		public void AddToRecentServerList (ServerUri serverUri)
		{
			// Matched by display name, so any URI with the online server's display name is
			// skipped.
			if (!this.CanShowSeldavexOnlineInRecents && serverUri.ServerDisplayName == ServerUri.OnlineServerUri.ServerDisplayName) {
				return;
			}
			if (recentServerList == null) {
				recentServerList = new List<ServerUri> ();
			}

			// Matched by string form, so the same server with a different URI text counts as a new
			// entry.
			int index = recentServerList.FindIndex (uri => uri.ToString () == serverUri.ToString ());

			// Already first, so neither the list nor storage is changed.
			if (index == 0) {
				// there is nothing to do!
				return;
			}

			if (index > 0) {
				// remove in case the new serverUri differs to the one that exists in list
				recentServerList.RemoveAt (index);
			}
			// now insert it at the top (i.e. index 0)
			recentServerList.Insert (0, serverUri); 

			// enforce list boundaries of 20 servers
			this.EnsureValidServerCount ();

			// update the storage
			this.UpdateDatastoreUsingRecentsList ();
		}

		public void ClearList ()
		{
			// Clearing keeps the online entry when it is allowed to show.
			recentServerList.Clear ();

			AddOrRemoveSeldavexOnline ();

			this.UpdateDatastoreUsingRecentsList ();
		}

		/// <summary>
		/// Exposes the live list, not a copy, so later changes show through.
		/// </summary>
		public IReadOnlyList<ServerUri> RecentServers => recentServerList;

		public static ServerUri ParseServerUri (string serverUrlString)
		{
			ServerUri serverUri;
			bool requiresHttp;
			// Null is returned for anything TryParse rejects; the requires-HTTP flag is thrown
			// away.
			if (ServerUri.TryParse (serverUrlString, false, out serverUri, out requiresHttp)) {
				// This server is recognized
				return serverUri;
			}
			return null;
		}

		// purge extra servers beyond the maximum count
		void EnsureValidServerCount ()
		{
			// Extra entries are cut from the tail, e.g. 21 entries lose just the oldest one.
			if (this.recentServerList.Count > MaxRecentServerCount) {
				int countToRemove = (this.recentServerList.Count - MaxRecentServerCount);
				this.recentServerList.RemoveRange (MaxRecentServerCount, countToRemove);
			}
		}
	}
}
