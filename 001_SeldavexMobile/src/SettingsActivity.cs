/*
 * Shows a settings screen of switches, each bound to a boolean in the default shared preferences.
 * When the screen opens, each switch shows the stored value, or the default if nothing is stored,
 * and every toggle is written back at once.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Preferences;
using Android.Widget;

namespace Seldavex.Mobile
{
	/// <summary>
	/// One switch per preference that UIFeatureFlags.LoadFromSettings reads, kept in the default
	/// shared preferences; the defaults match UIFeatureFlags.UpdateFlag.
	/// </summary>
	[Activity]
	public class SettingsActivity : BaseActivity
	{
		/// <summary>
		/// Keyed by switch view id; each value is the preference key and the value used when
		/// nothing is stored yet.
		/// </summary>
		private static readonly Dictionary<int, Tuple<string, bool>> Switches = new Dictionary<int, Tuple<string, bool>>
		{
			{ Resource.Id.settings_analytics, Tuple.Create("uiAnalytics", true) },
			{ Resource.Id.settings_finger_tips, Tuple.Create("uiFingerTips", false) },
			{ Resource.Id.settings_customer_support, Tuple.Create("uiCustomerSupport", false) },
			{ Resource.Id.settings_web_auth, Tuple.Create("uiWebAuth", false) },
		};

		protected override int LayoutResource => Resource.Layout.settings_activity;

		protected override bool AppDrawerEnabled => false;

		protected override bool ToolbarEnabled => true;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			var preferences = PreferenceManager.GetDefaultSharedPreferences(this);
			foreach (var entry in Switches)
			{
				var key = entry.Value.Item1;
				var view = FindViewById<CompoundButton>(entry.Key);
				view.Checked = preferences.GetBoolean(key, entry.Value.Item2);
				// Commit writes synchronously, so the new value is stored before the handler
				// returns.
				view.CheckedChange += (sender, e) => preferences.Edit().PutBoolean(key, e.IsChecked).Commit();
			}
		}
	}
}
