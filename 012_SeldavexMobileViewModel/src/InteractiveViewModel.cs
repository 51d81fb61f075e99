/*
 * Holds the state of one interactive sheet view: the sheet it opened with, the current tab, its
 * sibling tabs, and the editing and saving flags. User intents go to an ISheetCommandHandler,
 * which must be assigned before OnViewLoaded or any save or authoring call. The handler reports
 * back through the On...Updated methods, which store each flag and push it to a matching subject
 * for the view to observe. Switching tabs searches SiblingSheets by name, fetching more pages
 * until it finds one, and the resulting selection reaches ChildSheetSelected, which updates
 * CurrentSheet. Favorites target the workbook if there is one and otherwise the original sheet;
 * recents always target the original sheet.
 */
namespace Seldavex.Mobile.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Reactive.Threading.Tasks;
    using System.Threading;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Core;
    using Seldavex.Mobile.Core.Logging;
    using Seldavex.Mobile.Domain;
    using Seldavex.Mobile.Resources;

    public sealed class InteractiveViewModel : IInteractiveViewModel, IDisposable
    {
        /// <summary>
        /// Unpacks an ISheetItem: its PrimarySheet becomes the sheet, and the item becomes the
        /// workbook only when it is a Workbook. A null item leaves both null, so the chained
        /// constructor throws.
        /// </summary>
        [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNewAssemblyUsesObsoleteApiRule", Justification = "We use this in all portable projects")]
        public InteractiveViewModel(ISheetItem sheetItem, SheetItemCollection siblingSheetItemCollection, bool hasSiblingSheets, bool displaysGallery, InteractiveViewCapabilities capabilities)
            : this(sheetItem?.PrimarySheet, sheetItem as Workbook, siblingSheetItemCollection, hasSiblingSheets, displaysGallery, capabilities)
        {
        }

        /// <summary>
        /// At least one of sheet or workbook is required; when sheet is null, the workbook's
        /// PrimarySheet becomes both the original and the current sheet.
        /// </summary>
        public InteractiveViewModel(Sheet sheet, Workbook workbook, SheetItemCollection siblingSheetItemCollection, bool hasSiblingSheets, bool displaysGallery, InteractiveViewCapabilities capabilities)
        {
            if (sheet == null && workbook == null)
            {
                // The parameter name lists both arguments, because the exception is thrown only
                // when both are null.
                throw new ArgumentNullException(string.Format("{0} and {1}", nameof(sheet), nameof(workbook)));
            }
            if (capabilities == null)
            {
                throw new ArgumentNullException(nameof(capabilities));
            }

            this.workbook = workbook;
            // originalSheet stays fixed for the life of the view, while CurrentSheet follows tab
            // selection.
            this.originalSheet = sheet ?? this.workbook.PrimarySheet;

            CurrentSheet = this.originalSheet;
            CurrentSheetName = this.originalSheet.Name;

            if (siblingSheetItemCollection == null)
            {
                throw new ArgumentNullException(nameof(siblingSheetItemCollection));
            }

            SiblingSheets = siblingSheetItemCollection;

            // Since we're also responding to the SiblingSheets event, subscribe after we've set the variables above so
            // everything's a valid state if this event needs to run.
            childSheetItemSelected = SiblingSheets.ItemSelected.Subscribe(ChildSheetSelected);

            HasSiblingSheets = hasSiblingSheets;
            DisplaysGallery = displaysGallery;
            NavigateOnSiblingSheetSelection = true;
            Capabilities = capabilities;

            // The factory is not called until a favorite method or LastKnownFavoriteStatus first
            // reads Value.
            favoriteManager = new Lazy<InteractiveViewFavoriteManager>(InteractiveViewFavoriteManagerFactory.Singleton.CreateFavoriteManager);

            // Initialize a couple of privates.
            CanEditSheet = false;
            // Plain Subjects replay nothing, so a subscriber only sees changes pushed after it
            // subscribes and must read the matching property for the current value.
            canEditSheetUpdatedSubject = new Subject<bool>();
            isAuthoringUpdatedSubject = new Subject<bool>();
            workbookModifiedUpdatedSubject = new Subject<bool>();
            allowSaveUpdatedSubject = new Subject<bool>();
            allowSaveAsUpdatedSubject = new Subject<bool>();
            isSavingUpdatedSubject = new Subject<bool>();
            selectedSheetUpdatedSubject = new Subject<Domain.Sheet>();
        }

        public Sheet CurrentSheet { get; private set; }

        public string CurrentSheetName { get; private set; }

        public SheetItemCollection SiblingSheets { get; private set; }

        public ISheetCommandHandler CommandHandler { get; set; }

        /// <summary>
        /// Follows CurrentSheet, so it changes whenever a sibling tab is selected.
        /// </summary>
        public string ViewUrl => CurrentSheet.ViewUrl;

        /// <summary>
        /// Consulted for favorites only when no workbook was given.
        /// </summary>
        public Func<Uri> GetDisplayedUrl { get; set; }

        public bool HasSiblingSheets { get; }

        /// <summary>
        /// Cleared while SelectItemWithName makes a programmatic selection, so that
        /// ChildSheetSelected records no back-navigation entry for it; view load and render set it
        /// back to true.
        /// </summary>
        public bool NavigateOnSiblingSheetSelection { get; private set; }

        public bool CanEditSheet { get; private set; }

        public bool AllowSave { get; private set; }

        public bool AllowSaveAs { get; private set; }

        public bool IsAuthoring { get; private set; }

        public bool WorkbookModified { get; private set; }

        public bool IsSaving { get; private set; }

        public InteractiveViewCapabilities Capabilities { get; }

        /// <summary>
        /// For example, modified with AllowSave false and AllowSaveAs true gives true; an
        /// unmodified workbook gives false whatever the save flags are.
        /// </summary>
        public bool ArePendingChanges => WorkbookModified && (AllowSave || AllowSaveAs);

        public bool DisplaysGallery { get; private set; }

        public bool ShouldShowNativeToolbar => Capabilities.CanUseNativeViewingToolbar && !IsAuthoring;

        /// <summary>
        /// The first read creates the favorite manager.
        /// </summary>
        public bool LastKnownFavoriteStatus => favoriteManager.Value.LastKnownFavoriteStatus;

        public IObservable<bool> CanEditSheetUpdated => canEditSheetUpdatedSubject;

        public IObservable<bool> IsAuthoringUpdated => isAuthoringUpdatedSubject;

        public IObservable<bool> WorkbookModifiedUpdated => workbookModifiedUpdatedSubject;

        public IObservable<bool> AllowSaveUpdated => allowSaveUpdatedSubject;

        public IObservable<bool> AllowSaveAsUpdated => allowSaveAsUpdatedSubject;

        public IObservable<bool> IsSavingUpdated => isSavingUpdatedSubject;

        public IObservable<Domain.Sheet> SelectedSheetUpdated => selectedSheetUpdatedSubject;

        /// <summary>
        /// Throws InvalidOperationException without a handler. The handler is initialized with the
        /// current authoring state before permissions are checked, and the permission checks
        /// themselves depend on IsAuthoring.
        /// </summary>
        public async Task OnViewLoaded()
        {
            ValidateCommandHandler();
            await CommandHandler.Initialize(IsAuthoring);
            CheckPermissions();
            NavigateOnSiblingSheetSelection = true;
        }

        /// <summary>
        /// Calls CheckPermissions without ValidateCommandHandler, so the handler must already be
        /// set.
        /// </summary>
        public void OnViewRendered()
        {
            NavigateOnSiblingSheetSelection = true;
            CheckPermissions();
        }

        public void RevertWorkbookChanges()
        {
            Analytics.Instance.Track(Marker.SaveWorkBook, "Action", "RevertChanges");
            ValidateCommandHandler();
            CommandHandler.RevertWorkbookChanges();
        }

        public void SaveWorkbook()
        {
            Analytics.Instance.Track(Marker.SaveWorkBook, "Action", "Save");
            ValidateCommandHandler();
            // IsSaving is raised before the handler starts saving; nothing in this class lowers
            // it, which is left to callers of OnIsSavingUpdated.
            OnIsSavingUpdated(true);
            CommandHandler.SaveWorkbook();
        }

        public void SaveWorkbookAs()
        {
            Analytics.Instance.Track(Marker.SaveWorkBook, "Action", "SaveAs");
            ValidateCommandHandler();
            OnIsSavingUpdated(true);
            CommandHandler.SaveWorkbookAs();
        }

        public void BeginAuthoring()
        {
            Analytics.Instance.Track(Marker.EditWorkSheet);
            ValidateCommandHandler();
            // Without edit permission nothing happens beyond the analytics event, and IsAuthoring
            // stays unchanged.
            if (CanEditSheet)
            {
                CommandHandler.LaunchAuthoring();
                UpdateAuthoringMode(true);
            }
        }

        public void FinishAuthoring()
        {
            ValidateCommandHandler();
            // Always leaves authoring mode, passing the URL of the tab currently shown.
            CommandHandler.FinishAuthoring(ViewUrl);
            UpdateAuthoringMode(false);
        }

        private void UpdateAuthoringMode(bool isAuthoring)
        {
            // The property is set before OnNext, so subscribers that read IsAuthoring see the new
            // value.
            IsAuthoring = isAuthoring;
            isAuthoringUpdatedSubject.OnNext(IsAuthoring);
        }

        /// <summary>
        /// Strips everything from the last '#', so "x/y#2" looks up "x/y", then finds the tab name
        /// that ChildSheetSelected recorded for that URL. An unknown URL completes at once and
        /// changes nothing.
        /// </summary>
        public Task GoBack(string url)
        {
            var tabPosition = url.LastIndexOf('#');
            var urlWithoutTab = tabPosition < 0 ? url : url.Substring(0, tabPosition);

            if (!sheetNameUrlDict.ContainsKey(urlWithoutTab))
            {
                return Task.FromResult(0);
            }

            var tabName = sheetNameUrlDict[urlWithoutTab];
            return OnTabSwitched(tabName);
        }

        /// <summary>
        /// Any search still running for an earlier tab is cancelled. The new name is recorded
        /// immediately, and the search runs on the thread pool.
        /// </summary>
        public Task OnTabSwitched(string tabName)
        {
            CommandHandler.CheckCanEditSheet();
            ResetCancellation();
            CurrentSheetName = tabName;
            // The token is captured here, so a later switch cancels this search through the old
            // source while creating a fresh source for itself.
            var cancellationToken = cancellationTokenSource.Token;
            return Task.Run(() => UpdateSelectedSheetFromName(tabName, cancellationToken));
        }

        /// <summary>
        /// Checks the items already loaded, then fetches one page at a time while more pages exist,
        /// checking only the new items each time.
        /// </summary>
        private async Task UpdateSelectedSheetFromName(string name, CancellationToken cancellationToken)
        {
            var foundName = SelectItemWithName(name, 0, cancellationToken);
            while (!foundName && SiblingSheets.HasMorePages)
            {
                // Amb lets whichever emits first win: a PageAdded, or a PageFetchError turned into
                // an error. Take(1) ends the wait after one page, and a fetch error makes the
                // await below throw.
                var pageFetchObservable = Observable
                    .Amb(
                        SiblingSheets.PageAdded, SiblingSheets.PageFetchError.SelectMany(exception => Observable.Throw<PageAddedEventArgs>(exception)))
                    .Take(1);
                // ToTask subscribes now, before FetchNextPage, so a page reported during that call
                // is not missed.
                var pageFetchTask = pageFetchObservable.ToTask();
                SiblingSheets.FetchNextPage();
                var pageAdded = await pageFetchTask;
                // The search resumes at the new page's start; for example, with 20 items loaded
                // and a page starting at 20, items 0 to 19 are not scanned again.
                foundName = SelectItemWithName(name, pageAdded.StartIndex, cancellationToken);
            }
        }

        /// <summary>
        /// Linear scan from startIndex that selects the first item whose name matches exactly. Null
        /// items are skipped, and cancellation is checked before each item.
        /// </summary>
        private bool SelectItemWithName(string name, int startIndex, CancellationToken cancellationToken)
        {
            var count = SiblingSheets.Count;
            for (int i = startIndex; i < count; ++i)
            {
                cancellationToken.ThrowIfCancellationRequested();
                ISheetItem item = SiblingSheets.GetItem(i);
                if (item != null && item.Name == name)
                {
                    // Cleared before SelectItem, so that if the selection reaches
                    // ChildSheetSelected it is not treated as user navigation.
                    NavigateOnSiblingSheetSelection = false;
                    SiblingSheets.SelectItem(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For user-initiated selections, maps the URL of the sheet being left to its tab name, so
        /// that GoBack can return to it. If that name is not a loaded sibling, the first sibling's
        /// name is stored, or an empty name when item 0 is null.
        /// </summary>
        private void ChildSheetSelected(ItemSelectedEventArgs<ISheetItem> args)
        {
            if (NavigateOnSiblingSheetSelection)
            {
                var currentName = CurrentSheet.Name;
                if (!IsChildSheetName(currentName))
                {
                    currentName = GetFirstSheetName();
                }
                // Only the first name recorded for a URL is kept; later visits do not overwrite
                // it.
                if (!sheetNameUrlDict.ContainsKey(CurrentSheet.ViewUrl))
                {
                    sheetNameUrlDict[CurrentSheet.ViewUrl] = currentName;
                }
            }

            // Edit permission drops to false on every selection, until the handler reports it for
            // the new sheet.
            OnCanEditSheetUpdated(false);
            CurrentSheet = args.SelectedItem as Sheet;
            selectedSheetUpdatedSubject.OnNext(CurrentSheet);
        }

        /// <summary>
        /// Only considers items already loaded into SiblingSheets.
        /// </summary>
        private bool IsChildSheetName(string name)
        {
            var count = SiblingSheets.Count;
            for (int i = 0; i < count; ++i)
            {
                ISheetItem item = SiblingSheets.GetItem(i);
                if (item != null && item.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        private string GetFirstSheetName()
        {
            ISheetItem item = SiblingSheets.GetItem(0);
            if (item != null)
            {
                return item.Name;
            }
            return "";
        }

        /// <summary>
        /// Compares only hosts, so two URLs on the same host with different schemes, ports or paths
        /// count as the same domain. Anything that fails to parse, such as a relative URL, gives
        /// false.
        /// </summary>
        public bool IsDomainUrl(string url)
        {
            if (url == null)
            {
                return false;
            }
            try
            {
                Uri uri = new Uri(url);
                Uri siteUri = new Uri(originalSheet.PrimarySheet.ViewUrl);
                if (uri.Host == siteUri.Host)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsActiveViewUrl(string url)
        {
            if (url == null)
            {
                return false;
            }
            // Both sides are cut at the first '?' or '#' and compared ordinally; for example
            // "p?a=1" and "p#t" both reduce to "p" and match.
            string activeUrl = ViewUrl.Split('?', '#')[0];
            return url.Split('?', '#')[0].Equals(activeUrl);
        }

        public void OnWorkbookModified(bool modified)
        {
            WorkbookModified = modified;
            workbookModifiedUpdatedSubject.OnNext(WorkbookModified);
        }

        public void OnAllowSaveUpdated(bool allow)
        {
            ValidateCommandHandler();

            AllowSave = allow;

            allowSaveUpdatedSubject.OnNext(AllowSave);
        }

        public void OnAllowSaveAsUpdated(bool allow)
        {
            AllowSaveAs = allow;

            allowSaveAsUpdatedSubject.OnNext(AllowSaveAs);
        }

        public void OnIsSavingUpdated(bool isSaving)
        {
            IsSaving = isSaving;

            isSavingUpdatedSubject.OnNext(IsSaving);
        }

        /// <summary>
        /// ChildSheetSelected calls this with false on every tab change.
        /// </summary>
        public void OnCanEditSheetUpdated(bool editState)
        {
            CanEditSheet = editState;

            canEditSheetUpdatedSubject.OnNext(CanEditSheet);
        }

        public bool ProcessUrlNavigation(string toUrl, bool isLinkNavigation)
        {
            ValidateCommandHandler();
            // The current tab's URL is passed as the source, and the handler's answer is returned
            // unchanged.
            return CommandHandler.ProcessCommandFromUrl(ViewUrl, toUrl, isLinkNavigation);
        }

        public Task<bool> GetFavoriteStatus(CancellationToken cancellationToken)
        {
            // Only sheet views supply a displayed URL; workbook views pass null.
            var displayedUrl = workbook == null ? GetDisplayedUrl?.Invoke() : null; // Alas, workbook views don't get a displayed url.
            // The favorite target is the workbook when present, otherwise the original sheet, and
            // never the current tab.
            var item = workbook as ISheetItem ?? originalSheet;
            return favoriteManager.Value.GetFavoriteStatus(item, displayedUrl, cancellationToken);
        }

        public Task SetFavoriteStatus(bool isFavorite, CancellationToken cancellationToken)
        {
            var displayedUrl = workbook == null ? GetDisplayedUrl?.Invoke() : null; // Alas, workbook views don't get a displayed url.
            var item = workbook as ISheetItem ?? originalSheet;
            return favoriteManager.Value.SetFavoriteStatus(item, displayedUrl, isFavorite, cancellationToken);
        }

        public async Task MarkSelectedItemAsRecentlyViewed(CancellationToken cancellationToken)
        {
            // Workbook recents track the tab, not the workbook view selected in the url.
            // Same is true for workbook favorites.
            var item = originalSheet;
            if (item != null)
            {
                // Cancellation is neither logged nor rethrown. ClientException is logged and
                // swallowed, and any other exception is logged and rethrown.
                try
                {
                    await SiblingSheets.MarkAsRecentlyViewed(item, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // Allow a cancel to pass through.
                }
                catch (ClientException exception)
                {
                    LogMarkAsRecentFailure(exception, item);
                }
                catch (Exception exception)
                {
                    LogMarkAsRecentFailure(exception, item);
                    throw;
                }
            }
        }

        private static void LogMarkAsRecentFailure(Exception exception, ISheetItem sheetItem)
        {
            // Logged under the class's full name at Error level with the exception text.
            Logger.Instance.Log(typeof(InteractiveViewModel).FullName, LogLevel.Error, "MarkAsRecent", "Exception: {0}", exception);
        }

        public async Task Reauthenticate(CancellationToken cancellationToken)
        {
            // Reauthentication only repeats the recently-viewed marking.
            await MarkSelectedItemAsRecentlyViewed(cancellationToken);
        }

        /// <summary>
        /// A new ActionsViewModel is made on every read, and the action list is built only when it
        /// calls GetSaveActions.
        /// </summary>
        public ActionsViewModel SaveActionsViewModel => new ActionsViewModel(GetSaveActions);

        public ActionsViewModel BackActionsViewModel => new ActionsViewModel(GetBackActions);

        private Task<IReadOnlyList<ISelectAction>> GetSaveActions()
        {
            return GetWorkbookActions(false);
        }

        private Task<IReadOnlyList<ISelectAction>> GetBackActions()
        {
            return GetWorkbookActions(true);
        }

        /// <summary>
        /// Builds the actions in the order Save, Save As, Don't Save. For example, for back actions
        /// with AllowSave true, an unmodified workbook and AllowSaveAs false, only Don't Save is
        /// offered.
        /// </summary>
        public Task<IReadOnlyList<ISelectAction>> GetWorkbookActions(bool isDoNotSave)
        {
            IList<ISelectAction> actions = new List<ISelectAction>();
            if (AllowSave && WorkbookModified)
            {
                actions.Add(new SelectAction(Strings.SaveLabel, SaveWorkbookAction));
            }
            if (AllowSaveAs)
            {
                actions.Add(new SelectAction(Strings.SaveAsLabel, SaveWorkbookAsAction));
            }
            if (isDoNotSave)
            {
                actions.Add(new SelectAction(Strings.DoNotSaveLabel, DoNotSave));
            }
            return Task.FromResult((IReadOnlyList<ISelectAction>)actions);
        }

        /// <summary>
        /// Leaves authoring mode without saving and without calling RevertWorkbookChanges.
        /// </summary>
        private Task DoNotSave()
        {
            FinishAuthoring();

            return Task.FromResult(0);
        }

        /// <summary>
        /// Wraps the synchronous save so that it fits the task-returning action signature.
        /// </summary>
        private Task SaveWorkbookAction()
        {
            SaveWorkbook();

            return Task.FromResult(0);
        }

        private Task SaveWorkbookAsAction()
        {
            SaveWorkbookAs();

            return Task.FromResult(0);
        }

        private void ValidateCommandHandler()
        {
            if (CommandHandler == null)
            {
                throw new InvalidOperationException("InteractiveViewModel does not have a SheetCommandHandler");
            }
        }

        private void ResetCancellation()
        {
            // Cancels the token held by any running tab search before a new source replaces it.
            cancellationTokenSource.Cancel();
            cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// While authoring, the handler is asked about save permissions; otherwise it is asked
        /// about edit permission.
        /// </summary>
        private void CheckPermissions()
        {
            if (this.IsAuthoring)
            {
                CommandHandler.CheckAllowSave();
                CommandHandler.CheckAllowSaveAs();
            }
            else
            {
                CommandHandler.CheckCanEditSheet();
            }
        }

        public void Dispose()
        {
            // Stops reacting to sibling selection and drops the handler, so later calls that
            // validate it throw InvalidOperationException.
            childSheetItemSelected.Dispose();
            CommandHandler = null;
        }

        public event Action ShowAnnotateViewRequested;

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

        /// <summary>
        /// Each Fire method raises its event only when it has subscribers, with no arguments.
        /// </summary>
        public void FireAnnotateViewRequested()
        {
            if (ShowAnnotateViewRequested != null)
            {
                ShowAnnotateViewRequested();
            }
        }

        public void FireRefreshDataRequested()
        {
            if (RefreshDataRequested != null)
            {
                RefreshDataRequested();
            }
        }

        public void FireRefreshViewRequested()
        {
            if (RefreshViewRequested != null)
            {
                RefreshViewRequested();
            }
        }

        public void FireEditSheetRequested()
        {
            if (EditSheetRequested != null)
            {
                EditSheetRequested();
            }
        }

        public void FireShowCommentsRequested()
        {
            if (ShowCommentsRequested != null)
            {
                ShowCommentsRequested();
            }
        }

        public void FireShowCustomViewsDialogRequested()
        {
            if (ShowCustomViewsDialogRequested != null)
            {
                ShowCustomViewsDialogRequested();
            }
        }

        public void FireShowShareDialogRequested()
        {
            if (ShowShareDialogRequested != null)
            {
                ShowShareDialogRequested();
            }
        }

        public void FireShowDownloadDialogRequested()
        {
            if (ShowDownloadDialogRequested != null)
            {
                ShowDownloadDialogRequested();
            }
        }

        public void FireStartVideoRecordingRequested()
        {
            if (StartRecordingVideoRequested != null)
            {
                StartRecordingVideoRequested();
            }
        }

        public void FireShowDataAlertDialogRequested()
        {
            if (ShowDataAlertDialogRequested != null)
            {
                ShowDataAlertDialogRequested();
            }
        }

        public void FireShowSubscribeDialogRequested()
        {
            if (ShowSubscribeDialogRequested != null)
            {
                ShowSubscribeDialogRequested();
            }
        }

        public void FireShowPerformanceDialogRequested()
        {
            if (ShowPerformanceDialogRequested != null)
            {
                ShowPerformanceDialogRequested();
            }
        }

        public void FireToggleDataUpdatesRequested()
        {
            if (ToggleDataUpdatesRequested != null)
            {
                ToggleDataUpdatesRequested();
            }
        }

        private readonly ISubject<bool> canEditSheetUpdatedSubject;
        private readonly ISubject<bool> isAuthoringUpdatedSubject;
        private readonly ISubject<bool> workbookModifiedUpdatedSubject;
        private readonly ISubject<bool> allowSaveUpdatedSubject;
        private readonly ISubject<bool> allowSaveAsUpdatedSubject;
        private readonly ISubject<bool> isSavingUpdatedSubject;
        private readonly ISubject<Domain.Sheet> selectedSheetUpdatedSubject;
        /// <summary>
        /// Subscription to SiblingSheets.ItemSelected, ended by Dispose.
        /// </summary>
        private IDisposable childSheetItemSelected;
        private readonly Workbook workbook;
        private readonly Domain.Sheet originalSheet;
        private readonly Lazy<InteractiveViewFavoriteManager> favoriteManager;
        /// <summary>
        /// Replaced on each tab switch; only the newest search holds an uncancelled token.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Maps a sheet's view URL, without its fragment, to the tab name that GoBack switches to.
        /// </summary>
        private Dictionary<string, string> sheetNameUrlDict = new Dictionary<string, string>();
    }
}
