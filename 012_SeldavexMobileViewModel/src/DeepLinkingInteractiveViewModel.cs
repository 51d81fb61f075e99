/*
 * Implements IInteractiveViewModel for a view opened from a deep-link URI. The constructor turns
 * the URI into ViewUrl, builds a Sheet from it, and defers creating the favorite manager until
 * first use. Favorite calls go to that manager with the URL from GetDisplayedUrl. Navigation and
 * view loading are forwarded to CommandHandler, which must be set first or those calls throw.
 * Editing, authoring, saving and sibling-sheet members return fixed values: false, null or empty
 * observables. Each Fire method raises its matching event and does nothing when no handler is
 * attached.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
    public class DeepLinkingInteractiveViewModel : IInteractiveViewModel
    {
        /// <summary>
        /// Starts null and must be assigned from outside before OnViewLoaded or
        /// ProcessUrlNavigation is called, because ValidateCommandHandler rejects null.
        /// </summary>
        public Core.ISheetCommandHandler CommandHandler { get; set; } = null;
        public bool NavigateOnSiblingSheetSelection => true;
        public bool CanEditSheet => false;
        /// <summary>
        /// Observable.Empty completes at once without a value, so subscribers never see an
        /// edit-state change, matching the fixed false of CanEditSheet.
        /// </summary>
        public IObservable<bool> CanEditSheetUpdated => Observable.Empty<bool>();
        public string ViewUrl { get; }
        /// <summary>
        /// Changed only by OnTabSwitched, so it is null until the first tab switch.
        /// </summary>
        public string CurrentSheetName { get; private set; }
        /// <summary>
        /// Set by the host; while it is null the favorite calls pass a null URL to the manager.
        /// </summary>
        public Func<Uri> GetDisplayedUrl { get; set; }
        public IObservable<Domain.Sheet> SelectedSheetUpdated => Observable.Empty<Domain.Sheet>();
        public IObservable<bool> IsAuthoringUpdated => Observable.Empty<bool>();
        /// <summary>
        /// Never assigned in this class, so it is always null, consistent with HasSiblingSheets
        /// being false.
        /// </summary>
        public SheetItemCollection SiblingSheets { get; }
        public InteractiveViewCapabilities Capabilities { get; }
        private Func<CancellationToken, Task> ReauthFunction { get; }


        public DeepLinkingInteractiveViewModel(Uri uri, InteractiveViewCapabilities interactiveViewCapabilities, Func<CancellationToken, Task> reauthFunction)
        {
            // The helper's result, not the raw URI, becomes ViewUrl, which CurrentSheet and
            // ProcessUrlNavigation both use; a null uri throws here when AbsoluteUri is read.
            ViewUrl = UrlParametersHelper.InjectVizQueryParametersIntoViewUrl(uri.AbsoluteUri);
            Capabilities = interactiveViewCapabilities;
            ReauthFunction = reauthFunction;

            CurrentSheet = new Domain.Sheet { ViewUrl = ViewUrl };

            // The factory method runs only on the first read of favoriteManager.Value, from
            // LastKnownFavoriteStatus, GetFavoriteStatus or SetFavoriteStatus, and Lazy's default
            // mode makes that creation happen once even across threads.
            favoriteManager = new Lazy<InteractiveViewFavoriteManager>(InteractiveViewFavoriteManagerFactory.Singleton.CreateFavoriteManager);
        }


        /// <summary>
        /// Reading this creates the favorite manager if no favorite call has done so yet.
        /// </summary>
        public bool LastKnownFavoriteStatus => favoriteManager.Value.LastKnownFavoriteStatus;

        public Task<bool> GetFavoriteStatus(CancellationToken cancellationToken)
        {
            var url = GetDisplayedUrl?.Invoke();
            // Passes null as the first argument and the currently displayed URL, which is read
            // fresh on each call.
            return favoriteManager.Value.GetFavoriteStatus(null, url, cancellationToken);
        }

        public Task SetFavoriteStatus(bool isFavorite, CancellationToken cancellationToken)
        {
            var url = GetDisplayedUrl?.Invoke();
            // Uses the same null first argument and displayed URL as GetFavoriteStatus, so get and
            // set refer to the same URL.
            return favoriteManager.Value.SetFavoriteStatus(null, url, isFavorite, cancellationToken);
        }

        /// <summary>
        /// Returns an already completed task; nothing is recorded.
        /// </summary>
        public Task MarkSelectedItemAsRecentlyViewed(CancellationToken cancellationToken) => Task.FromResult(0);
        
        /// <summary>
        /// Throws with a clear message when no handler is attached, rather than letting the next
        /// line fail with a NullReferenceException.
        /// </summary>
        void ValidateCommandHandler()
        {
            if (CommandHandler == null)
            {
                throw new InvalidOperationException("InteractiveViewModel does not have a SheetCommandHandler");
            }
        }

        public bool ProcessUrlNavigation(string toUrl, bool isLinkNavigation)
        {
            ValidateCommandHandler();
            // The source URL is the fixed ViewUrl from the constructor, not GetDisplayedUrl, and
            // the handler's bool result is returned unchanged.
            return CommandHandler.ProcessCommandFromUrl(ViewUrl, toUrl, isLinkNavigation);
        }

        public void OnViewRendered() {}

        public void BeginAuthoring() {}

        public void FinishAuthoring() {}

        public Task OnViewLoaded()
        {
            ValidateCommandHandler();
            // The handler's initialization task is returned to the caller to await.
            return CommandHandler.Initialize(false);
        }

        public Task OnTabSwitched(string tabName)
        {
            // Only the name is recorded; the returned task is already complete.
            CurrentSheetName = tabName;
            return Task.FromResult(0);
        }

        public Task GoBack(string url) => Task.FromResult(0);

        public bool IsDomainUrl(string url) => false;

        public bool IsActiveViewUrl(string url) => false;

        public void OnCanEditSheetUpdated(bool editState) { }

        public async Task Reauthenticate(CancellationToken cancellationToken)
        {
            // A null reauth function given to the constructor is not checked there and surfaces
            // here as a NullReferenceException.
            await ReauthFunction.Invoke(cancellationToken);
        }

        /// <summary>
        /// Get-only and set once in the constructor, with only ViewUrl filled in.
        /// </summary>
        public Domain.Sheet CurrentSheet { get; }

        public bool HasSiblingSheets => false;

        public bool IsAuthoring => false;

        public void Dispose() {}

        /// <summary>
        /// These events are raised only through the Fire methods below.
        /// </summary>
        public event Action RefreshDataRequested;
        public event Action RefreshViewRequested;
        public event Action EditSheetRequested;
        public event Action ShowCommentsRequested;
        public event Action ShowCustomViewsDialogRequested;
        public event Action ShowShareDialogRequested;
        public event Action StartRecordingVideoRequested;
        public event Action ShowDownloadDialogRequested;
        public event Action ShowDataAlertDialogRequested;
        public event Action ShowSubscribeDialogRequested;
        public event Action ShowPerformanceDialogRequested;
        public event Action ToggleDataUpdatesRequested;
        public event Action ShowAnnotateViewRequested;

        /// <summary>
        /// All four save-related observables complete without a value, so subscribers never see a
        /// save-state change.
        /// </summary>
        public IObservable<bool> WorkbookModifiedUpdated { get { return Observable.Empty<bool>(); } }
        public IObservable<bool> AllowSaveUpdated { get { return Observable.Empty<bool>(); } }
        public IObservable<bool> AllowSaveAsUpdated { get { return Observable.Empty<bool>(); } }
        public IObservable<bool> IsSavingUpdated { get { return Observable.Empty<bool>(); } }

        public void OnAllowSaveUpdated(bool allow) { }
        public void OnAllowSaveAsUpdated(bool allow) { }
        public void OnWorkbookModified(bool modified) { }
        public void OnIsSavingUpdated(bool isSaving) { }

        /// <summary>
        /// These private setters are never called in this class, so the values stay false.
        /// </summary>
        public bool IsSaving { get; private set; }
        public bool DisplaysGallery { get; private set; }
        public bool ArePendingChanges => false;

        public void RevertWorkbookChanges() { }

        public ActionsViewModel BackActionsViewModel => null;
        public ActionsViewModel SaveActionsViewModel => null;
        public bool AllowSave { get; private set; }
        public bool AllowSaveAs { get; private set; }
        public bool WorkbookModified { get; private set; }
        /// <summary>
        /// Unlike the other fixed flags, this one comes from the capabilities passed to the
        /// constructor and is read anew on each access.
        /// </summary>
        public bool ShouldShowNativeToolbar => Capabilities.CanUseNativeViewingToolbar;

        /// <summary>
        /// The null-conditional call makes firing with no subscribers a no-op.
        /// </summary>
        public void FireRefreshDataRequested() { RefreshDataRequested?.Invoke(); }
        public void FireRefreshViewRequested() { RefreshViewRequested?.Invoke(); }
        public void FireEditSheetRequested() { EditSheetRequested?.Invoke(); }
        public void FireShowCommentsRequested() { ShowCommentsRequested?.Invoke(); }
        public void FireShowCustomViewsDialogRequested() { ShowCustomViewsDialogRequested?.Invoke(); }
        public void FireShowShareDialogRequested() { ShowShareDialogRequested?.Invoke(); }
        public void FireShowDownloadDialogRequested() { ShowDownloadDialogRequested?.Invoke(); }
        /// <summary>
        /// The method name differs in word order from its event, StartRecordingVideoRequested.
        /// </summary>
        public void FireStartVideoRecordingRequested() { StartRecordingVideoRequested?.Invoke(); }
        public void FireShowDataAlertDialogRequested() { ShowDataAlertDialogRequested?.Invoke(); }
        public void FireShowSubscribeDialogRequested() { ShowSubscribeDialogRequested?.Invoke(); }
        public void FireShowPerformanceDialogRequested() { ShowPerformanceDialogRequested?.Invoke(); }
        public void FireToggleDataUpdatesRequested() { ToggleDataUpdatesRequested?.Invoke(); }
        public void FireAnnotateViewRequested() { ShowAnnotateViewRequested?.Invoke(); }

        /// <summary>
        /// Assigned only in the constructor and wraps the manager until first use.
        /// </summary>
        Lazy<InteractiveViewFavoriteManager> favoriteManager;
    }
}
