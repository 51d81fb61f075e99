/*
 * Contract a view model fulfils for an interactive sheet view. It exposes the current sheet and
 * URL, favorites, URL navigation through an ISheetCommandHandler, tab and authoring notifications,
 * and save state as both current values and observables. Parameterless events are each paired with
 * a Fire method that raises them, so the host can trigger actions without holding the events
 * itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    public interface IInteractiveViewModel : IDisposable
    {
        /// <summary>
        /// Settable so the host can attach a handler after construction; in
        /// DeepLinkingInteractiveViewModel, OnViewLoaded and ProcessUrlNavigation throw while it is
        /// null.
        /// </summary>
        ISheetCommandHandler CommandHandler { get; set; }
        bool NavigateOnSiblingSheetSelection { get; }
        bool CanEditSheet { get; }
        IObservable<bool> CanEditSheetUpdated { get; }
        string ViewUrl { get; }
        /// <summary>
        /// Supplied by the host; DeepLinkingInteractiveViewModel calls it on each favorite request
        /// to get the URL being shown.
        /// </summary>
        Func<Uri> GetDisplayedUrl { get; set; }
        IObservable<Sheet> SelectedSheetUpdated { get; }
        IObservable<bool> IsAuthoringUpdated { get; }
        bool LastKnownFavoriteStatus { get; }

        Task<bool> GetFavoriteStatus(CancellationToken cancellationToken);
        Task SetFavoriteStatus(bool isFavorite, CancellationToken cancellationToken);
        Task MarkSelectedItemAsRecentlyViewed(CancellationToken cancellationToken);
        /// <summary>
        /// Returns a bool; DeepLinkingInteractiveViewModel returns the command handler's result for
        /// this navigation unchanged.
        /// </summary>
        bool ProcessUrlNavigation(string toUrl, bool isLinkNavigation);
        void OnViewRendered();
        Task OnViewLoaded();
        Task OnTabSwitched(string tabName);
        Task GoBack(string url);
        bool IsDomainUrl(string url);
        bool IsActiveViewUrl(string ursl);
        void OnCanEditSheetUpdated(bool editState);
        void BeginAuthoring();
        void FinishAuthoring();
        Task Reauthenticate(CancellationToken cancellationToken);

        Sheet CurrentSheet { get; }
        string CurrentSheetName { get; }
        bool HasSiblingSheets { get; }
        bool IsAuthoring { get; }
        SheetItemCollection SiblingSheets { get; }
        InteractiveViewCapabilities Capabilities { get; }
        bool ShouldShowNativeToolbar { get; }
        /// <summary>
        /// Observable forms of the save-related values below; DeepLinkingInteractiveViewModel
        /// returns observables that complete without a value.
        /// </summary>
        IObservable<bool> WorkbookModifiedUpdated { get; }
        IObservable<bool> AllowSaveUpdated { get; }
        IObservable<bool> AllowSaveAsUpdated { get; }
        IObservable<bool> IsSavingUpdated { get; }

        /// <summary>
        /// Each event here has a Fire method further down; in DeepLinkingInteractiveViewModel each
        /// one invokes its event only when a handler is attached.
        /// </summary>
        event Action ShowAnnotateViewRequested;
        event Action RefreshDataRequested;
        event Action RefreshViewRequested;
        event Action EditSheetRequested;
        event Action ShowCommentsRequested;
        event Action ShowCustomViewsDialogRequested;
        event Action ShowShareDialogRequested;
        event Action StartRecordingVideoRequested;
        event Action ShowDownloadDialogRequested;
        event Action ShowDataAlertDialogRequested;
        event Action ShowSubscribeDialogRequested;
        event Action ShowPerformanceDialogRequested;
        event Action ToggleDataUpdatesRequested;

        void OnAllowSaveUpdated(bool allow);
        void OnAllowSaveAsUpdated(bool allow);
        void OnWorkbookModified(bool modified);
        void OnIsSavingUpdated(bool isSaving);

        bool IsSaving { get; }
        bool DisplaysGallery { get; }
        bool ArePendingChanges { get; }
        void RevertWorkbookChanges();

        /// <summary>
        /// DeepLinkingInteractiveViewModel returns null for both, so callers must allow a missing
        /// actions view model.
        /// </summary>
        ActionsViewModel BackActionsViewModel { get; }
        ActionsViewModel SaveActionsViewModel { get; }
        bool AllowSave { get; }
        bool AllowSaveAs { get; }
        bool WorkbookModified { get; }

        void FireAnnotateViewRequested();

        void FireRefreshDataRequested();
        void FireRefreshViewRequested();
        void FireEditSheetRequested();
        void FireShowCommentsRequested();
        void FireShowCustomViewsDialogRequested();
        void FireShowShareDialogRequested();
        void FireShowDownloadDialogRequested();
        void FireStartVideoRecordingRequested();
        void FireShowDataAlertDialogRequested();
        void FireShowSubscribeDialogRequested();
        void FireShowPerformanceDialogRequested();
        void FireToggleDataUpdatesRequested();
    }
}
