/*
 * Writes feature flag values into the app's default shared preferences, which it reaches through a
 * context held only by a weak reference.
 */
using System;

using Android.Content;
using Android.Preferences;

using Seldavex.Mobile.Test.Shims;

namespace Seldavex.Mobile.Test.Shim.Android
{
    public class FeatureFlagHandler : IFeatureFlagHandler
    {
        WeakReference applicationContext;

        public FeatureFlagHandler(WeakReference context)
        {
            applicationContext = context;
        }

        /// <summary>
        /// Each call gets a fresh editor from the default preferences of the referenced context;
        /// callers put one value on it and commit.
        /// </summary>
        private ISharedPreferencesEditor GetSharedPreferencesEditor()
        {
            return PreferenceManager
                    .GetDefaultSharedPreferences((Context)applicationContext.Target)
                    .Edit();
        }

        public void UpdateBooleanValueForKey(string key, bool value)
        {
            var editor = GetSharedPreferencesEditor();
            editor.PutBoolean(key, value);
            // Commit writes synchronously, so the flag is stored before the method returns.
            editor.Commit();
        }

        public void UpdateStringValueForKey(string key, string value)
        {
            var editor = GetSharedPreferencesEditor();
            editor.PutString(key, value);
            editor.Commit();
        }
    }
}
