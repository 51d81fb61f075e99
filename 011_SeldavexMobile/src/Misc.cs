/*
 * Provides Android plumbing for moving between activities, feeding a paged list adapter, building
 * email share intents and bridging a web view's internal JavaScript API back to C#. For
 * navigation, ActivityTransitionManager puts view-model store keys into a Bundle under
 * IntentParams names. The extension methods then load that bundle into an activity-typed
 * transition context and execute it. ActivityTransitionContext turns the data into an Intent, so
 * transition data must be set before any Execute call. PagedDataSourceViewModel keeps its own
 * count and more-pages snapshot of a collection view model, updates it from observed events and
 * tells the adapter which rows changed.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Seldavex.Mobile;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Core.InternalJSApi;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
	public interface IHideableWebView
	{
		void Hide();
		void Show();
	}

	public interface IInteractiveWebView : IHideableWebView
	{
		void SetWebViewClient(WebViewClient webViewClient);
		void SetWebChromeClient(WebChromeClient webChromeClient);
		void ClearHistory();
		bool CanGoBack();
		void GoBack();
		WebBackForwardList CopyBackForwardList();
		Task<string> EvaluateJavaScriptAsync(string command, CancellationTokenSource cancellationTokenSource);
		void AddToLayout(FrameLayout frameLayout);
		void RemoveFromLayout(FrameLayout frameLayout);
		void OnPause();
		void OnResume();
		string GetUserAgent();
		void SetUserAgent(string userAgent);
		void ZoomBy(float zoomFactor);

		bool ZoomOut();
		void Reload();

		void LoadUrl(string url);

		void SetSheetCommandHandler(ISheetCommandHandler sheetCommandHandler);

		void NotifySuccessfulLoad();
		void NotifyError();

		void InitializeInternalJSApi(ISheetCommandReceiver commandReciever, Action<ViewingToolbarState> viewingToolbarUpdated);

		void DetatchInternalJSApi(Action<ViewingToolbarState> viewingToolbarUpdated);

		void AttachInternalJsApiInfrastructure();

		void JSApiUndo();
		void JSApiRedo();

		InternalJSApi GetInternalJSApi();

		string Url { get; }

		string OriginalUrl { get; }

	}

	public enum WebViewLoadNotificationKind
	{
		Started,
		Success,
		Error
	}
}

namespace Seldavex.Mobile.UI
{
	public interface IActivityTypes
	{
		Type InteractiveActivityType { get; }
		Type PreviewActivityType { get; }
		Type SheetNavigatorActivityType { get; }
		Type SignInActivityType { get; }
	}

	public interface IPagedViewAdapter
	{
		void NotifyDataSetChanged();
		void NotifyItemRangeChanged(int positionStart, int itemCount);
		void NotifyItemRemoved(int position);
		void NotifyItemRangeRemoved(int positionStart, int itemCount);
		void NotifyError(Exception exception);
	}

	/// <summary>
	/// Holds the shared extra names for bundles, so the code that writes a value and the activity
	/// that reads it must use the same constant or the lookup finds nothing.
	/// </summary>
	public static class IntentParams
	{
		public static readonly string ViewModelStoreKey = "ViewModelStoreKey";
		public static readonly string PageIndexKey = "PageIndexKey";
		public static readonly string SheetIndexKey = "SheetIndexKey";
		public static readonly string ServerMetaDataRepositoryKey = "ServerMetaDataRepositoryKey";
		public static readonly string SessionViewModelStoreKey = "SessionViewModelStoreKey";
	}

	/// <summary>
	/// Carries everything needed to build an Intent. The null checks here let
	/// ActivityTransitionContext use Bundle and ViewType without checking them again, and a null
	/// ActivityFlags means no flags are applied.
	/// </summary>
	public class ActivityTransitionData
	{
		public ActivityTransitionData(Bundle bundle, Type viewType, ActivityFlags? activityFlags = null, bool finishCurrentActivity = false)
		{
			if (bundle == null)
			{
				throw new ArgumentNullException("bundle");
			}

			if (viewType == null)
			{
				throw new ArgumentNullException("viewType");
			}

			ActivityFlags = activityFlags;
			Bundle = bundle;
			ViewType = viewType;
			FinishCurrentActivity = finishCurrentActivity;
		}

		public ActivityFlags? ActivityFlags { get; private set; }

		public Bundle Bundle { get; private set; }
		public Type ViewType { get; private set; }
		public bool FinishCurrentActivity { get; private set; }
	}

	public static class ViewTransitionContextExtensions
	{
		/// <summary>
		/// Stores the bundle and target type on the context, then starts the transition; it throws
		/// InvalidOperationException when the context is not activity-based.
		/// </summary>
		public static void ExecuteTransition(this IViewTransitionContext context, Bundle bundle, Type activityType, ActivityFlags? activityFlags = null)
		{
			GetPlatformContext(context, bundle, activityType, activityFlags).ExecuteTransition();
		}

		/// <summary>
		/// With ActivityTransitionContext, this starts the new activity and then finishes the
		/// current one.
		/// </summary>
		public static void ExecuteReplaceTopTransition(this IViewTransitionContext context, Bundle bundle, Type activityType, ActivityFlags? activityFlags = null)
		{
			GetPlatformContext(context, bundle, activityType, activityFlags).ExecuteReplaceTopTransition();
		}

		/// <summary>
		/// Only contexts that accept ActivityTransitionData can be used. FinishCurrentActivity is
		/// left false here, because replacing the top activity is handled by
		/// ExecuteReplaceTopTransition instead.
		/// </summary>
		private static IViewTransitionContext GetPlatformContext(IViewTransitionContext context, Bundle bundle, Type activityType, ActivityFlags? activityFlags = null)
		{
			var activityTransitionContext = context as IViewTransitionContext<ActivityTransitionData>;

			if(!(context is IViewTransitionContext<ActivityTransitionData>)) {
				throw new InvalidOperationException("Invalid context type used.");
			}

			var data = new ActivityTransitionData(bundle, activityType, activityFlags);
			activityTransitionContext.SetTransitionData(data);
			return activityTransitionContext;
		}
	}

	public static class EmailIntentHelper
	{
		/// <summary>
		/// Builds an ActionSend email intent from the optional subject and body query parameters of
		/// the given URI; a missing parameter just leaves that extra unset.
		/// </summary>
		public static Intent GetEmailIntent(global::Android.Net.Uri uri)
		{
			if (uri == null)
			{
				throw new ArgumentNullException("uri");
			}

			var emailIntent = new Intent(Intent.ActionSend);
			emailIntent.SetData(global::Android.Net.Uri.Parse("mailto:"));
			emailIntent.SetType("text/html");

			var queryParams = uri.Query.ParseQueryString();

			string subject;
			if (queryParams.TryGetValue("subject", out subject))
			{
				// Unescaping turns percent sequences back into characters, for example
				// "Q3%20report" becomes "Q3 report".
				emailIntent.PutExtra(Intent.ExtraSubject, Uri.UnescapeDataString(subject));
			}

			string body;
			if (queryParams.TryGetValue("body", out body))
			{
				// The body is wrapped in an anchor whose target and text are both the body, so it
				// renders as a link. From API 24 the overload taking FromHtmlOptions is used,
				// because the one-argument FromHtml is deprecated there.
				if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.N)
				{
					emailIntent.PutExtra(Intent.ExtraText, Html.FromHtml(string.Format(@"<a href={0}>{0}</a>", Uri.UnescapeDataString(body)), FromHtmlOptions.ModeLegacy));
				}
				else
				{
					emailIntent.PutExtra(Intent.ExtraText, Html.FromHtml(string.Format(@"<a href={0}>{0}</a>", Uri.UnescapeDataString(body))));
				}
			}

			return emailIntent; 
		}
	}

	/// <summary>
	/// Gives the adapter a stable row count and a loading-row flag. Count only moves when an event
	/// is handled, so it can lag the collection's own count until then.
	/// </summary>
	public class PagedDataSourceViewModel<T>: IDisposable
	{
		private readonly ICollectionViewModel<T> collectionViewModel;
		private readonly IDisposable subscriptions;
		/// <summary>
		/// Backs ShowLoadingView and is refreshed from the collection after each reset or accepted
		/// page.
		/// </summary>
		private bool hasMorePages;

		public int Count { get; private set; }
		public bool ShowLoadingView => hasMorePages;

		public PagedDataSourceViewModel(ICollectionViewModel<T> collectionViewModel, IPagedViewAdapter pagedViewAdapter, IScheduler scheduler = null)
		{
			if (collectionViewModel == null)
			{
				throw new ArgumentNullException("collectionViewModel");
			}

			if (pagedViewAdapter == null)
			{
				throw new ArgumentNullException("pagedViewAdapter");
			}

			// With no scheduler given, every handler, and so every adapter notification, runs on
			// MainQueueScheduler.Instance.
			if (scheduler == null)
			{
				scheduler = MainQueueScheduler.Instance;
			}

			this.collectionViewModel = collectionViewModel;

			// The initial snapshot is taken before subscribing, and later events adjust it from
			// there.
			hasMorePages = collectionViewModel.HasMorePages;
			Count = this.collectionViewModel.Count;

			var handleCollectionChangedSubscription = this.collectionViewModel.CollectionChanged.ObserveOn(scheduler).Subscribe(_ =>
			{
				HandleCollectionChanged(pagedViewAdapter);
			});

			var handlePageAddedSubscription = this.collectionViewModel.PageAdded.ObserveOn(scheduler).Subscribe(pageAddedEventArgs =>
				{
					HandlePageAdded(pagedViewAdapter, pageAddedEventArgs);
				});

			var pageFetchErrorSubscription = this.collectionViewModel.PageFetchError.ObserveOn(scheduler).Subscribe(exception =>
				{
					HandlePageFetchError(pagedViewAdapter, exception);
				});

			// Disposing this composite stops all three adapter callbacks, so Dispose must be
			// called once the adapter is gone.
			subscriptions = new CompositeDisposable(handleCollectionChangedSubscription, handlePageAddedSubscription, pageFetchErrorSubscription);
		}

		public void Dispose()
		{
			subscriptions.Dispose();
		}

		/// <summary>
		/// A row outside the collection yields default(T), which is null for reference types,
		/// instead of throwing. Only ArgumentOutOfRangeException is swallowed.
		/// </summary>
		public T GetItem(int row)
		{			
			try
			{
				return collectionViewModel.GetItem(row);
			}
			catch (ArgumentOutOfRangeException)
			{
				return default(T);
			}
		}

		/// <summary>
		/// Results come back asynchronously through PageAdded or PageFetchError, not through a
		/// return value.
		/// </summary>
		public void FetchNextPage()
		{
			collectionViewModel.FetchNextPage();
		}

		/// <summary>
		/// A general change resynchronises both values and redraws every row.
		/// </summary>
		void HandleCollectionChanged(IPagedViewAdapter pagedViewAdapter)
		{
			Count = collectionViewModel.Count;
			this.hasMorePages = collectionViewModel.HasMorePages;
			pagedViewAdapter.NotifyDataSetChanged();
		}

		void HandlePageAdded(IPagedViewAdapter pagedViewAdapter, PageAddedEventArgs pageAddedEventArgs)
		{
			// check against count to see if this new page is what we really wanted to see. it's possible that we receive updates to a page
			// that we don't need at all.
			if (pageAddedEventArgs.StartIndex == Count)
			{
				// Example: with Count at 20, a page with StartIndex 20 and Count 10 raises Count
				// to 30 and notifies rows 20 to 29. A page starting at 10 is only logged. An empty
				// page at 20 changes nothing, not even hasMorePages.
				if (pageAddedEventArgs.Count > 0)
				{
					Count += pageAddedEventArgs.Count;

					// we may receive a new page, but it may also end on a boundary of dashboards. we need to set this after
					// we set Count so that we can see if we've reached the end.
					this.hasMorePages = collectionViewModel.HasMorePages;

					pagedViewAdapter.NotifyItemRangeChanged(pageAddedEventArgs.StartIndex, pageAddedEventArgs.Count);
				}
			}
			else
			{
				Log.Debug(this, "Ignoring page addition {0}", pageAddedEventArgs.StartIndex);
			}
		}

		/// <summary>
		/// Errors go straight to the adapter, and Count and hasMorePages stay as they were.
		/// </summary>
		void HandlePageFetchError(IPagedViewAdapter pagedViewAdapter, Exception exception)
		{
			pagedViewAdapter.NotifyError(exception);
		}
	}

	/// <summary>
	/// Holds one pending Intent. Each SetTransitionData call replaces it, and it is not cleared
	/// after execution, so a second Execute starts the same intent again.
	/// </summary>
	public class ActivityTransitionContext : IViewTransitionContext<ActivityTransitionData>
	{
		Activity activity;
		Intent intent;

		public ActivityTransitionContext(Activity activity)
		{
			if (activity == null)
			{
				throw new ArgumentNullException("activity");
			}

			this.activity = activity;
		}

		public void SetTransitionData(ActivityTransitionData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			SetTransitionData(data.Bundle, data.ViewType, data.ActivityFlags);
		}

		void SetTransitionData(Bundle bundle, Type viewType, ActivityFlags? activityFlags)
		{
			// The intent targets viewType within this activity's application, and the bundle's
			// entries are copied in as extras.
			intent = new Intent(activity, viewType);
			intent.PutExtras(bundle);

			if (activityFlags.HasValue)
			{
				// SetFlags replaces any flags already on the intent rather than adding to them.
				intent.SetFlags(activityFlags.Value);
			}
		}

		public void ExecuteTransition()
		{
			if (intent == null)
			{
				throw new InvalidOperationException("Transition data must be set before transition execution.");
			}

			activity.StartActivity(intent);
		}

		public void ExecuteResetTransition()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The new activity is started before this one finishes. If no data was set,
		/// ExecuteTransition throws and Finish is never reached.
		/// </summary>
		public void ExecuteReplaceTopTransition()
		{
			ExecuteTransition();

			activity.Finish();
		}
	}

	/// <summary>
	/// Maps each navigation target to the activity type supplied by IActivityTypes and passes the
	/// view-model store key along in the bundle.
	/// </summary>
	public class ActivityTransitionManager : IViewTransitionManager
	{
		readonly IActivityTypes types;

		public ActivityTransitionManager(IActivityTypes activityTypes)
		{
			if (activityTypes == null) 
			{
				throw new ArgumentNullException("activityTypes");
			}

			types = activityTypes;
		}

		public void TransitionToInteractive(string viewModelStoreKey, IViewTransitionContext context)
		{
			var bundle = CreateViewModelStoreBundle(viewModelStoreKey);

			context.ExecuteTransition(bundle, types.InteractiveActivityType);
		}

		public void TransitionToPreview(string viewModelStoreKey, IViewTransitionContext context)
		{
			var bundle = CreateViewModelStoreBundle(viewModelStoreKey);

			context.ExecuteTransition(bundle, types.PreviewActivityType);
		}

		public void TransitionToOffline(string viewModelStoreKey, IViewTransitionContext context)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sends both the view-model key and the session key, and finishes the current activity
		/// once the navigator starts.
		/// </summary>
		public void TransitionToSheetNavigator(string viewModelStoreKey, string sessionViewModelStoreKey, IViewTransitionContext context)
		{
			var bundle = CreateSheetNavigatorViewModelStoreBundle(viewModelStoreKey, sessionViewModelStoreKey);

			context.ExecuteReplaceTopTransition(bundle, types.SheetNavigatorActivityType);
		}

		public void TransitionToSignInSlimAuth(string viewModelStoreKey, IViewTransitionContext context)
		{
			var bundle = new Bundle();
			bundle.PutString(IntentParams.ViewModelStoreKey, viewModelStoreKey);

			// NewTask together with ClearTask clears the existing task, so sign-in becomes its
			// root and Back cannot return to earlier screens.
			context.ExecuteTransition(bundle, types.SignInActivityType, ActivityFlags.NewTask | ActivityFlags.ClearTask);
		}

		Bundle CreateViewModelStoreBundle(string viewModelStoreKey)
		{
			var bundle = new Bundle();
			bundle.PutString(IntentParams.ViewModelStoreKey, viewModelStoreKey);

			return bundle;
		}

		Bundle CreateSheetNavigatorViewModelStoreBundle(string viewModelStoreKey, string sessionViewModelStoreKey)
		{
			var bundle = CreateViewModelStoreBundle(viewModelStoreKey);
			bundle.PutString(IntentParams.SessionViewModelStoreKey, sessionViewModelStoreKey);

			return bundle;
		}
	}

	/// <summary>
	/// Extends Java.Lang.Object so it can be exposed to page JavaScript. The injected script
	/// expects to reach it under the name mobileApp.
	/// </summary>
	public class WebViewInternalJSApiMessagingInfrastructure : Java.Lang.Object
	{
		ISheetCommandReceiver commandReceiver;
		IInternalJSApiMessageReceiver messageReceiver;

		public WebViewInternalJSApiMessagingInfrastructure(IInternalJSApiMessageReceiver messageReceiver)
		{
			if (messageReceiver == null)
			{
				throw new ArgumentNullException("messageReceiver");
			}

			this.messageReceiver = messageReceiver;
		}

		/// <summary>
		/// The receiver may stay null, and SetupMessageForwarding does nothing until it is set, so
		/// this must be called first.
		/// </summary>
		public void SetCommandReciever(ISheetCommandReceiver commandReceiver)
		{
			this.commandReceiver = commandReceiver;
		}

		public void SetupMessageForwarding()
		{
			// This script is sent into the page and routes each internal API response back through
			// ForwardInternalJSApiMessage, passing the command name and result. It does nothing if
			// the page lacks mobileApp or seldavex.ApiCommandExecutor.
			var sendCrossDomainResponseCapture = @"
function setupForwardingOfInternalApiResponsesToTheMobileApp() {
  var onSendCrossDomainResponse = function (requestCmd, result) {
    if (mobileApp && mobileApp.ForwardInternalJSApiMessage) {
      mobileApp.ForwardInternalJSApiMessage(requestCmd.get_name(), result);
    }
  };
  if (seldavex && seldavex.ApiCommandExecutor) {
    seldavex.ApiCommandExecutor.installResponderOverride(onSendCrossDomainResponse);
  }
};

setupForwardingOfInternalApiResponsesToTheMobileApp();
";

			// With no command receiver the script is never sent and responses are not forwarded.
			if (commandReceiver != null)
			{
				commandReceiver.SendSheetCommand(sendCrossDomainResponseCapture);
			}
		}

		/// <summary>
		/// Export and JavascriptInterface make this method callable from page script. Calls arrive
		/// on a WebView background thread rather than the UI thread, so the message receiver must
		/// cope with that.
		/// </summary>
		[Export]
		[JavascriptInterface]
		public void ForwardInternalJSApiMessage(string commandName, string body)
		{
			messageReceiver.NotifyInternalJSApiMessage(commandName, body);
		}
	}
}
