using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Seldavex.Mobile.Core;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Threading;

namespace Seldavex.Mobile
{
	public class ViewDataFragment : SupportWebViewFragment
	{
        readonly ISubject<string> launchExportViewSubject = new Subject<string>();
        public IObservable<string> LaunchExportViewNotification => launchExportViewSubject.AsObservable();

		const string UrlKey = "url";

		string url;

		public ViewDataFragment() : base() 
		{}

		public ViewDataFragment (string url) : this()
		{
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

			this.url = url;
			var args = new Bundle();
			args.PutString(UrlKey, url);
			Arguments = args;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			if (url == null)
			{
				url = Arguments?.GetString(UrlKey);
			}
            //Request Options menu to add refresh action bar
            HasOptionsMenu = true;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
				//Required to add back button to the ActionBar
			case global::Android.Resource.Id.Home:
				// The Home action pops this fragment off the back stack rather than passing the
				// event to the activity.
				FragmentManager.PopBackStack();
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);
            // This runs after base.OnCreateView so WebView already exists; url must have been set
            // by the constructor that takes it or restored from the fragment arguments.
            InitializeWebView();
            return view;
		}

        void InitializeWebView()
        {
			WebView.Settings.JavaScriptEnabled = true;
			WebView.LayoutParameters = new FrameLayout.LayoutParams(
				ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.MatchParent);

            var client = new ObservableWebViewClient();
            // Every navigation inside the web view is cancelled by returning true and is reported
            // through LaunchExportViewNotification instead.
            client.SetShouldOverrideUrlLoading(url =>
			{
                launchExportViewSubject.OnNext(url);
                return true;
			});
			WebView.SetWebViewClient(client);

			//Load URL onto webview
			WebView.LoadUrl(url);
        }
	}
}
