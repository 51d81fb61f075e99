/*
 * Loading screen driven by intent actions: ActionShowProgress leaves it showing and
 * ActionDismissProgress finishes it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
    using static Log;

    /// <summary>
    /// SingleInstance keeps one running instance, so a later intent reaches it through OnNewIntent
    /// instead of starting another.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard,
              LaunchMode = LaunchMode.SingleInstance)]
    [IntentFilter(new[] { "ActionShowProgress" },
                  Categories = new string[] { Intent.CategoryDefault })]
    [IntentFilter(new[] { "ActionDismissProgress" },
                  Categories = new string[] { Intent.CategoryDefault })]
    public class ProgressActivity : BaseActivity
    {
        protected override int LayoutResource => Resource.Layout.loader;

        protected override bool AppDrawerEnabled => false;

        protected override bool ToolbarEnabled => true;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            InitializeUI(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Uses the intent passed in, so show and dismiss requests arriving after creation are
            // acted on.
            InitializeUI(intent);
        }

        void InitializeUI(Intent intent)
        {
            var action = intent.Action;
            // Any other action, including none, matches no case and changes nothing.
            switch (action)
            {
                case "ActionShowProgress":
                    break;

                case "ActionDismissProgress":
                    Finish();
                    break;
            }
        }
    }
}
