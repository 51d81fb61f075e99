/*
 * Shared placeholder for the interactive view model interface, reachable only through the static
 * Instance because the constructor is private. Action methods do nothing, queries return fixed
 * answers, async methods return completed tasks, and the Fire methods do not raise their events.
 * Its capabilities describe a user with id -1 and turn off the native toolbar and zoomed reload.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    public class NoOpInteractiveViewModel : IInteractiveViewModel, IDisposable
    {
        /// <summary>
        /// Created once and shared, so the settable CommandHandler and GetDisplayedUrl are also
        /// shared by everyone using Instance.
        /// </summary>
        public static readonly NoOpInteractiveViewModel Instance = new NoOpInteractiveViewModel();
        public ISheetCommandHandler CommandHandler { get; set; }

        private NoOpInteractiveViewModel()
        {
            CommandHandler = null;
            NavigateOnSiblingSheetSelection = false;
            // ViewUrl is the empty string and never changes.
            ViewUrl = string.Empty;
            // Capabilities are built once here, and this class never changes them afterward.
            var interactiveCapabilities = new InteractiveViewCapabilities();
            interactiveCapabilities.CurrentUser = new User(-1, "resetAppUser");
            interactiveCapabilities.CanUseNativeViewingToolbar = false;
            interactiveCapabilities.HandlesZoomedReload = false;
            Capabilities = interactiveCapabilities;

            // Initialize all events to no-op
            RefreshDataRequested += () => { };
            RefreshViewRequested += () => { };
            EditSheetRequested += () => { };
            ShowCommentsRequested += () => { };
            ShowCustomViewsDialogRequested += () => { };
            ShowShareDialogRequested += () => { };
            StartRecordingVideoRequested += () => { };
            ShowDownloadDialogRequested += () => { };
            ShowDataAlertDialogRequested += () => { };
            ShowSubscribeDialogRequested += () => { };
            ShowPerformanceDialogRequested += () => { };
            ToggleDataUpdatesRequested += () => { };
        }

        public bool NavigateOnSiblingSheetSelection { get; }

        public bool CanEditSheet { get; }

        public bool LastKnownFavoriteStatus { get; }

        /// <summary>
        /// Always reports not favorite, and setting the status is ignored.
        /// </summary>
        public Task<bool> GetFavoriteStatus(CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public Task SetFavoriteStatus(bool isFavorite, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Nothing is recorded; the returned task is already completed.
        /// </summary>
        public Task MarkSelectedItemAsRecentlyViewed(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns true for every URL and either flag value without inspecting them.
        /// </summary>
        public bool ProcessUrlNavigation(string toUrl, bool isLinkNavigation)
        {
            return true;
        }

        public void OnViewRendered()
        {
        }

        public void BeginAuthoring()
        {
        }

        public void FinishAuthoring()
        {
        }

        /// <summary>
        /// OnViewLoaded, OnTabSwitched, GoBack and Reauthenticate all return an already completed
        /// task without doing any work.
        /// </summary>
        public Task OnViewLoaded()
        {
            return Task.FromResult(0);
        }

        public Task OnTabSwitched(string tabName)
        {
            return Task.FromResult(0);
        }

        public Task GoBack(string url)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Both URL checks answer false for any input.
        /// </summary>
        public bool IsDomainUrl(string url)
        {
            return false;
        }

        public bool IsActiveViewUrl(string url)
        {
            return false;
        }

        public void OnCanEditSheetUpdated(bool editState)
        {
        }

        public Task Reauthenticate(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public Sheet CurrentSheet
        {
            // Returns a new empty Sheet on each read.
            get { return new Sheet(null); }
        }

        public bool IsAuthoring
        {
            get { return false; }
        }

        public void Dispose()
        {
        }

        public IObservable<bool> WorkbookModifiedUpdated
        {
            get;
        }

        public IObservable<bool> AllowSaveUpdated
        {
            get;
        }

        public IObservable<bool> AllowSaveAsUpdated
        {
            get;
        }

        public IObservable<bool> IsSavingUpdated
        {
            get;
        }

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
        /// The On...Updated and OnWorkbookModified notifications are accepted and discarded; none
        /// changes the matching property or observable.
        /// </summary>
        public void OnAllowSaveUpdated(bool allow)
        {
        }

        public void OnAllowSaveAsUpdated(bool allow)
        {
        }

        public void OnWorkbookModified(bool modified)
        {
        }

        public void OnIsSavingUpdated(bool isSaving)
        {
        }

        public void RevertWorkbookChanges()
        {
        }

        /// <summary>
        /// The private setters are never called here, so these keep the default false.
        /// </summary>
        public bool IsSaving { get; private set; }
        public bool DisplaysGallery { get; private set; }
        /// <summary>
        /// Fixed false: no sibling sheets and no native toolbar, consistent with the capabilities
        /// set in the constructor.
        /// </summary>
        public bool HasSiblingSheets => false;
        public bool ShouldShowNativeToolbar => false;

        /// <summary>
        /// Pending changes are never reported, and RevertWorkbookChanges has nothing to undo.
        /// </summary>
        public bool ArePendingChanges
        {
            get { return false; }
        }

        public ActionsViewModel BackActionsViewModel { get; }

        public ActionsViewModel SaveActionsViewModel { get; }

        /// <summary>
        /// AllowSave, AllowSaveAs and WorkbookModified likewise stay false.
        /// </summary>
        public bool AllowSave { get; private set; }
        public bool AllowSaveAs { get; private set; }
        public bool WorkbookModified { get; private set; }
        public string ViewUrl { get; }
        public Func<Uri> GetDisplayedUrl { get; set; }
        public string CurrentSheetName { get; }

        /// <summary>
        /// The Fire methods below are empty and never invoke the matching events, so handlers
        /// attached to those events are never called.
        /// </summary>
        public void FireRefreshDataRequested()
        {
        }

        public void FireRefreshViewRequested()
        {
        }

        public void FireEditSheetRequested()
        {
        }

        public void FireShowCommentsRequested()
        {
        }

        public void FireShowCustomViewsDialogRequested()
        {
        }

        public void FireShowShareDialogRequested()
        {
        }

        public void FireShowDownloadDialogRequested()
        {
        }

        public void FireStartVideoRecordingRequested()
        {
        }

        public void FireShowDataAlertDialogRequested()
        {
        }

        public void FireShowSubscribeDialogRequested()
        {
        }

        public void FireShowPerformanceDialogRequested()
        {
        }

        public void FireToggleDataUpdatesRequested()
        {
        }

        public void FireAnnotateViewRequested()
        {
        }

        /// <summary>
        /// Each read returns a new empty sequence that completes at once with no values.
        /// </summary>
        public IObservable<Sheet> SelectedSheetUpdated
        {
            get { return Observable.Empty<Sheet>(); }
        }

        public IObservable<bool> IsAuthoringUpdated
        {
            get { return Observable.Empty<bool>(); }
        }

        public IObservable<bool> CanEditSheetUpdated
        {
            get { return Observable.Empty<bool>(); }
        }

        public SheetItemCollection SiblingSheets { get; }

        public InteractiveViewCapabilities Capabilities { get; }
    }
}
