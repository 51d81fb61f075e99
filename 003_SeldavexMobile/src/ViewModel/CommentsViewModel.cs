/*
 * Keeps a sheet's comment thread for a view: loading and paging comments from a repository,
 * posting and deleting them, fetching user images and viz snapshot images, and suggesting users
 * for @mentions while the user types. The list in Comments stays sorted by CreatedAt, oldest
 * first. New and older pages are fetched by CreatedAt filters built from the two timestamp fields,
 * and UpdateComments merges each page into the list. Fetches share one cancellation source that
 * each comment fetch cancels and replaces; viz snapshot display and user lookups have their own
 * sources. InitializeAsync must run before posting, since it resolves the sheet that all later
 * requests use. The view talks back through the command properties and four events: scroll to
 * bottom, full-screen image, retry menu and banner message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.ViewModel.Helpers;

namespace Seldavex.Mobile.ViewModel
{
    public class CommentsViewModel: PropertyChangeNotifier
    {
        /// <summary>
        /// Character that starts a mention in Text; the mention code looks for it backwards from
        /// the cursor.
        /// </summary>
        const char AtMentionMarker = '@';

        readonly User currentUser;
        readonly ICommentsRepository commentsRepository;
        readonly Uri sheetUri;
        Sheet sheet;

        /// <summary>
        /// Replaced on every snapshot show, so opening a new snapshot cancels the wait on the
        /// previous one.
        /// </summary>
        CancellationTokenSource showVizSnapshotCancellationTokenSource;
        /// <summary>
        /// Passed to comment, sheet and image fetches; ResetFetchCommentsCancellation cancels it
        /// and swaps in a new one, so all in-flight fetches stop together.
        /// </summary>
        CancellationTokenSource fetchCommentsCancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Cancelled before each new user lookup for mention suggestions, so only the latest
        /// keystroke's lookup can update MentionCandidateMatches.
        /// </summary>
        CancellationTokenSource getUsersCancellationTokenSource;
        /// <summary>
        /// Holds the fetch task, not the image, so concurrent requests for the same user share one
        /// download; the key is the User as judged by its own equality.
        /// </summary>
        readonly Dictionary<User, Task<IImage>> userImages = new Dictionary<User, Task<IImage>>();

        AnalyticsHandle sessionTimerHandle;

        ObservableCollection<CommentViewModel> comments = new ObservableCollection<CommentViewModel>();
        string text;
        /// <summary>
        /// The two sentinels make the first new-comments filter (CreatedAt &gt; MinValue) match
        /// everything. They widen with every page received: latest only moves forward and oldest
        /// only moves back.
        /// </summary>
        DateTimeOffset latestCommentTimestamp = DateTimeOffset.MinValue;
        DateTimeOffset oldestCommentTimestamp = DateTimeOffset.MaxValue;
        int cursorOffset;
        /// <summary>
        /// Index in text of the '@' that starts the mention being typed, or -1 when none applies.
        /// </summary>
        int mentionIndex;
        /// <summary>
        /// Text typed between mentionIndex and the cursor; empty when there is no active mention.
        /// </summary>
        string mentionCandidate;
        List<User> mentionCandidateMatches = new List<User>();
        /// <summary>
        /// Each mention's Indices hold a start and an end offset into Text: the '@' and the first
        /// character after the name.
        /// </summary>
        List<UserMention> mentions = new List<UserMention>();

        bool isInitializing;
        bool isRefreshing;
        bool isLoadingOldComments;
        bool areOlderCommentsAvailable;

        ErrorDisplayInfo errorDisplayInfo;
        bool showErrorRetry;

        public event EventHandler RequestScrollToBottom;
        public event EventHandler<FullscreenImageEventArgs> ShowFullscreenImage;
        public event EventHandler<CommentViewModel> TapToRetry;
        public event EventHandler<string> ShowBannerMessage;

        /// <summary>
        /// Only user, sheetUri and the repository are checked for null; sheet may be null and is
        /// resolved again from sheetUri in InitializeAsync.
        /// </summary>
        public CommentsViewModel(User user, Uri sheetUri, Sheet sheet, ICommentsRepository commentsRepository)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (sheetUri == null)
            {
                throw new ArgumentNullException(nameof(sheetUri));
            }

            if (commentsRepository == null)
            {
                throw new ArgumentNullException(nameof(commentsRepository));
            }

            currentUser = user;
            this.sheetUri = sheetUri;
            this.sheet = sheet;
            this.commentsRepository = commentsRepository;

            // CanExecute predicates are re-evaluated only when RaiseCanExecuteChanged is called,
            // which is why the setters below call it for every state they depend on.
            PostCommentCommand = new RelayCommand(PostComment, CanPostComment);
            RefreshCommand = new RelayCommand(BeginRefresh, () => CanRefresh);
            LoadOldCommentsCommand = new RelayCommand(BeginLoadOldCommentsOnUserRequest);
            // Retry shares Refresh's guard, so it is disabled while an initialize or refresh is
            // running.
            ErrorRetryCommand = new RelayCommand(BeginInitialize, () => CanRefresh);
            ShowVizSnapshotCommand = new RelayCommand<CommentViewModel>(BeginShowVizSnapshot);
            ShowTapToRetryMenuCommand = new RelayCommand<CommentViewModel>(ShowTapToRetryMenu);
            MentionUserCommand = new RelayCommand<User>(InsertMentionForUser);
        }

        public bool AreOlderCommentsAvailable
        {
            get { return areOlderCommentsAvailable; }
            private set
            {
                if (areOlderCommentsAvailable != value)
                {
                    areOlderCommentsAvailable = value;
                    HasChanged(nameof(AreOlderCommentsAvailable));
                }
            }
        }

        public ObservableCollection<CommentViewModel> Comments
        {
            get { return comments; }
            private set
            {
                if (comments != value)
                {
                    comments = value;
                    HasChanged(nameof(Comments));
                    HasChanged(nameof(HasComments));
                    HasChanged(nameof(ShowNoCommentsView));
                }
            }
        }

        /// <summary>
        /// Notifications for this derived value are raised by hand wherever the collection grows
        /// from or shrinks to empty, because inserting into the collection does not raise them.
        /// </summary>
        public bool HasComments => Comments?.Count > 0;

        /// <summary>
        /// Should be shown only if the Comments View is accessible.
        /// </summary>
        public bool ShowNoCommentsView => !HasComments && !IsInitializing;

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    HasChanged(nameof(Text));
                    // CanPostComment depends on Text being non-blank, so the post button must
                    // re-check on every edit.
                    PostCommentCommand.RaiseCanExecuteChanged();

                    // The order matters: the candidate is cut out using the index found first, and
                    // the user lookup uses that candidate. All three steps read the cursorOffset
                    // current at the moment Text changes.
                    if (FeatureFlags.IsCommentingMentionsEnabled)
                    {
                        UpdateMentionIndex();
                        UpdateMentionCandidate();
                        BeginUpdateMentionMatches();
                    }
                }
            }
        }

        public int CursorOffset
        {
            get { return cursorOffset; }
            set
            {
                if (cursorOffset != value)
                {
                    cursorOffset = value;
                    HasChanged(nameof(CursorOffset));
                }
            }
        }

        public List<User> MentionCandidateMatches
        {
            get { return mentionCandidateMatches; }
            set
            {
                if (mentionCandidateMatches != value)
                {
                    mentionCandidateMatches = value;
                    HasChanged(nameof(MentionCandidateMatches));
                }
            }
        }

        public List<UserMention> Mentions
        {
            get { return mentions; }
            set
            {
                if (mentions != value)
                {
                    mentions = value;
                    HasChanged(nameof(Mentions));
                }
            }
        }

        public bool IsInitializing
        {
            get { return isInitializing; }
            private set
            {
                if (isInitializing != value)
                {
                    isInitializing = value;
                    HasChanged(nameof(IsInitializing));
                    HasChanged(nameof(ShowNoCommentsView));
                    HasChanged(nameof(CanRefresh));
                    // Both commands use CanRefresh as their guard, so both must re-check whenever
                    // this flag changes.
                    RefreshCommand.RaiseCanExecuteChanged();
                    ErrorRetryCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            private set
            {
                if (isRefreshing != value)
                {
                    isRefreshing = value;
                    HasChanged(nameof(IsRefreshing));
                    HasChanged(nameof(CanRefresh));
                    RefreshCommand.RaiseCanExecuteChanged();
                    ErrorRetryCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool CanRefresh => !IsRefreshing && !IsInitializing;

        public bool IsLoadingOldComments
        {
            get { return isLoadingOldComments; }
            private set
            {
                if (isLoadingOldComments != value)
                {
                    isLoadingOldComments = value;
                    HasChanged(nameof(IsLoadingOldComments));
                    // Posting is blocked while an older page loads (see CanPostComment).
                    PostCommentCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Set by the two Begin…LoadOldComments methods just before loading; LoadOldCommentsAsync
        /// reads it to decide whether a failure shows a banner.
        /// </summary>
        public bool IsLoadingOldCommentsOnUserRequest { get; set; } = false;

        public ErrorDisplayInfo ErrorDisplayInfo
        {
            get
            {
                return errorDisplayInfo;
            }
            set
            {
                if (errorDisplayInfo != value)
                {
                    errorDisplayInfo = value;
                    HasChanged(nameof(ErrorDisplayInfo));

                    // A non-null error disables posting, so the post button must re-check.
                    PostCommentCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ShowErrorRetry
        {
            get { return showErrorRetry; }
            set
            {
                if (showErrorRetry != value)
                {
                    showErrorRetry = value;
                    HasChanged(nameof(ShowErrorRetry));
                }
            }
        }

        public string ErrorRetryText => Strings.RetryButtonTitle;

        /// <summary>
        /// Gets the command used to post a comment to the backend.
        /// </summary>
        public RelayCommand PostCommentCommand { get; }

        /// <summary>
        /// Gets the command used to refresh comments with the backend.
        /// </summary>
        public RelayCommand RefreshCommand { get; }

        /// <summary>
        /// Loads the previous page of comments.
        /// </summary>
        public RelayCommand LoadOldCommentsCommand { get; }

        /// <summary>
        /// Resets state and triggers the initial load.
        /// </summary>
        public RelayCommand ErrorRetryCommand { get; }

        /// <summary>
        /// Gets the command used to show full screen viz snapshots.
        /// </summary>
        public RelayCommand<CommentViewModel> ShowVizSnapshotCommand { get; }

        /// <summary>
        /// Gets the command used to show a context menu with options
        /// to retry, copy, or delete a failed comment
        /// </summary>
        public RelayCommand<CommentViewModel> ShowTapToRetryMenuCommand { get; }

        /// <summary>
        /// Gets the command used when a user is selected to mention in the comment.
        /// </summary>
        public RelayCommand<User> MentionUserCommand { get; }

        /// <summary>
        /// A permissions failure shows an error without a retry button; any other failure shows one
        /// with retry. A cancellation leaves ErrorDisplayInfo null. IsInitializing is cleared in
        /// every case, which re-enables Refresh and Retry.
        /// </summary>
        public async Task InitializeAsync()
        {
            IsInitializing = true;
            ErrorDisplayInfo = null;

            try
            {
                // The sheet must be resolved before loading comments, because GetComments and
                // CreateComment both send it to the repository.
                sheet = await GetSheetFromUri(sheetUri);

                await LoadNewCommentsAsync(RetrieveCommentsRoute.Initializing);
            }
            catch (OperationCanceledException)
            {
            }
            catch (ClientException clientException) when (clientException.ErrorCode == ClientErrorCode.CommentingPermissionsDenied)
            {
                Log.Warn(this, $"Commenting permissions denied: {clientException}");
                // Retrying cannot help when access is denied, so the retry button is hidden.
                ShowErrorRetry = false;
                ErrorDisplayInfo = new ErrorDisplayInfo(Strings.FailedCommentsTitle, Strings.FailedCommentsPermissionsMessage);
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception initializing comments");
                ShowErrorRetry = true;
                ErrorDisplayInfo = new ErrorDisplayInfo(Strings.FailedCommentsTitle, Strings.FailedCommentsMessage);
            }
            finally
            {
                IsInitializing = false;
            }
        }
        /// <summary>
        /// An exception escaping an async void method cannot be observed by any caller, so the
        /// command entry point catches everything itself.
        /// </summary>
        public async void BeginInitialize()
        {
            try
            {
                await InitializeAsync();
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception loading comments");
            }
        }

        /// <summary>
        /// Fetches only comments newer than latestCommentTimestamp. Cancellations are ignored and
        /// other failures are logged; none reach the caller, and IsRefreshing is reset either way.
        /// </summary>
        public async Task RefreshAsync()
        {
            IsRefreshing = true;

            try
            {
                await LoadNewCommentsAsync(RetrieveCommentsRoute.NewComments);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception refreshing comments");
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Strict comparisons, so a comment whose CreatedAt equals the boundary timestamp is not
        /// returned again.
        /// </summary>
        CommentsFilterClause GetFilterClauseForNewComments() => new CommentsFilterClause(FieldIdentifier.CreatedAt, Operator.GreaterThan, latestCommentTimestamp);
        CommentsFilterClause GetFilterClauseForOldComments() => new CommentsFilterClause(FieldIdentifier.CreatedAt, Operator.LessThan, oldestCommentTimestamp);

        public async void BeginRefresh()
        {
            try
            {
                await RefreshAsync();
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception refreshing comments");
            }
        }

        async Task<Sheet> GetSheetFromUri(Uri sheetUri)
        {
            // The view path is taken from the URI's absolute path and compared, ignoring case,
            // with the current sheet's Path. The held sheet is reused only on a match; otherwise a
            // new one is fetched.
            var viewUrl = UrlParser.ParseViewPath(sheetUri.EncodeHashIndexPage().AbsolutePath);
            // Get a new instance if needed.
            // Some previous sheet instance could miss some properties.
            return string.Equals(sheet?.Path, viewUrl, StringComparison.OrdinalIgnoreCase)
                ? sheet
                : await commentsRepository.GetViewByPath(viewUrl, fetchCommentsCancellationTokenSource.Token);
        }

        async Task<bool> GetComments(CommentsFilterClause clause, RetrieveCommentsRoute retrieveCommentsRoute)
        {
            // Comments refresh should replace any other type of refresh.
            CancelEverything();

            // Always requests page 1; paging is done by the CreatedAt filter in the clause, not by
            // page number. The Count recorded on the timer is "0" when the page or its items are
            // null.
            using (var commentsRefreshTimer = Analytics.Instance.TrackTime(Marker.GetComments))
            {
                // Uses the source created by CancelEverything just above, so a later call to
                // GetComments cancels this request.
                var comments = await commentsRepository.GetComments(sheet, 1, clause, fetchCommentsCancellationTokenSource.Token);
                commentsRefreshTimer?.AddOrUpdateData("Count", comments?.Items?.Count.ToString() ?? "0");

                return UpdateComments(comments, retrieveCommentsRoute);
            }
        }

        /// <summary>
        /// Merges a page into the sorted list and returns true only if a view model was added; the
        /// caller uses that to decide whether to scroll to the bottom. Only initial and
        /// previous-page loads change AreOlderCommentsAvailable, because a page of new comments
        /// says nothing about older ones.
        /// </summary>
        bool UpdateComments(ItemPage<Comment> remoteComments, RetrieveCommentsRoute retrieveCommentsRoute)
        {
            var updated = false;

            // An empty initial or previous-page load also means there is nothing older to page to.
            if (remoteComments == null || remoteComments.Items.Count == 0)
            {
                if (retrieveCommentsRoute != RetrieveCommentsRoute.NewComments)
                {
                    AreOlderCommentsAvailable = false;
                }
                return updated;
            }

            if (retrieveCommentsRoute != RetrieveCommentsRoute.NewComments)
            {
                // Example: an older-page request that returns a non-last page leaves the "load
                // older" control available.
                AreOlderCommentsAvailable = !remoteComments.IsLastPage;
            }

            // The server's order is not relied on; sorting here makes First and Last the oldest
            // and newest of the page.
            var orderedCommentsFromServer = remoteComments.Items.OrderBy(comment => comment.CreatedAt).ToList();
            var maxTimestampFromServer = orderedCommentsFromServer.Last().CreatedAt;
            var minTimestampFromServer = orderedCommentsFromServer.First().CreatedAt;

            if (Comments.Count == 0)
            {
                // Initial load, all comments are new to the view.
                Comments = new ObservableCollection<CommentViewModel>(orderedCommentsFromServer.Select(item => new CommentViewModel(item)));
                updated = true;
            }
            else if (oldestCommentTimestamp >= maxTimestampFromServer)
            {
                // Refresh and/or Load More, no gaps.
                var newComments = orderedCommentsFromServer
                    .Select(comment => new CommentViewModel(comment))
                    .Reverse()
                    .SkipWhile(commentVM => commentVM.HasSameComment(other: Comments.First()))
                    .ToList();

                // This is the older-page case: the whole page is no newer than the oldest shown
                // comment. Reversed, the list runs newest first, and SkipWhile drops leading items
                // equal to the oldest shown comment. That overlap can occur because
                // oldestCommentTimestamp itself may come back from the server.
                if (newComments.Count > 0)
                {
                    updated = true;

                    // reverse to insert ascendingly
                    foreach (var commentVM in newComments)
                    {
                        Comments.Insert(0, commentVM);
                    }
                }
            }
            else if (latestCommentTimestamp <= minTimestampFromServer)
            {
                // This is the newer-page case: the whole page is no older than the newest
                // timestamp seen. If the page overlaps the shown range on both sides, neither
                // branch runs and nothing is inserted, though the timestamps below still widen.
                var newComments = orderedCommentsFromServer
                    .Select(comment => new CommentViewModel(comment));
                // Only Success comments are compared, so a local pending or failed copy never
                // blocks the server's version from being added.
                var commentsEqualOrNewerThanLatestTimestamp = GetCommentsEqualOrNewerThanTimestamp(Comments, latestCommentTimestamp);

                // filter out those comments more or equal to new than the timestamp already in comments queue
                newComments = newComments
                    .Where(x => !commentsEqualOrNewerThanLatestTimestamp
                         .Any(vm => x.HasSameComment(other: vm)));

                // The query is deferred, so Count() runs the filter once here and InsertComments
                // runs it again.
                if (newComments.Count() > 0)
                {
                    updated = true;
                    InsertComments(newComments);
                }
            }

            // Widen the known range so the next new-comments and older-comments filters start past
            // what is already shown.
            if (latestCommentTimestamp < maxTimestampFromServer)
            {
                latestCommentTimestamp = maxTimestampFromServer;
            }

            if (oldestCommentTimestamp > minTimestampFromServer)
            {
                oldestCommentTimestamp = minTimestampFromServer;
            }

            return updated;
        }

        /// <summary>
        /// Places each comment after the last existing comment with an earlier CreatedAt, scanning
        /// from the end because new comments usually belong near the bottom. Example: existing
        /// times 1, 3, 5 and a new comment at 4: the scan passes 5, stops at 3 (index 1), and
        /// inserts at index 2, giving 1, 3, 4, 5. An equal timestamp goes before the existing one.
        /// </summary>
        void InsertComments(IEnumerable<CommentViewModel> newComments)
        {
            foreach (var commentVM in newComments)
            {
                var indexWhereToInsert = Comments.Count;

                for (var i = Comments.Count - 1; i >= 0; i--)
                {
                    var listCommentVM = Comments[i];

                    if (listCommentVM.CreatedAt < commentVM.CreatedAt)
                    {
                        indexWhereToInsert = i + 1;

                        break;
                    }
                }

                Comments.Insert(indexWhereToInsert, commentVM);
            }
        }

        /// <summary>
        /// Walks backwards from the newest entry and stops at the first Success comment older than
        /// the timestamp. This relies on the list being sorted by CreatedAt.
        /// </summary>
        List<CommentViewModel> GetCommentsEqualOrNewerThanTimestamp(IList<CommentViewModel> listOfComments, DateTimeOffset timestamp)
        {
            var commentsEquanOrNewerThanTimestamp = new List<CommentViewModel>();

            for (var i = listOfComments.Count - 1; i >= 0; i--)
            {
                var item = listOfComments[i];

                // Pending and failed comments carry local timestamps, so they are skipped rather
                // than allowed to end the scan early.
                if (item.CommentStatus != CommentStatus.Success)
                {
                    continue;
                }

                if (item.CreatedAt < timestamp)
                {
                    break;
                }

                commentsEquanOrNewerThanTimestamp.Add(item);
            }

            return commentsEquanOrNewerThanTimestamp;
        }

        /// <summary>
        /// Scrolls only when something was actually added, so an empty refresh does not move the
        /// user's scroll position.
        /// </summary>
        public async Task LoadNewCommentsAsync(RetrieveCommentsRoute retrieveCommentsRoute)
        {
            var commentsUpdated = await GetComments(GetFilterClauseForNewComments(), retrieveCommentsRoute);

            if (commentsUpdated)
            {
                // The only place that raises a scroll request after loading; older-page loads
                // never do.
                ScrollToBottom();
            }
        }

        /// <summary>
        /// Failures are always logged, but a banner appears only for user-requested loads, with a
        /// separate message for connectivity errors. The loading flag is cleared in finally, which
        /// also re-enables posting.
        /// </summary>
        public async Task LoadOldCommentsAsync()
        {
            IsLoadingOldComments = true;
            // Empty means no banner; it stays empty for cancellations and for loads the user did
            // not request.
            var errorMessage = string.Empty;

            try
            {
                await GetComments(GetFilterClauseForOldComments(), RetrieveCommentsRoute.PreviousComments);
            }
            catch (OperationCanceledException)
            {
            }
            catch (ClientException clientException)
            {
                if (clientException.IsConnectivityException)
                {
                    HandleException(clientException, "Exception loading old comments async due to network");
                    
                    if (IsLoadingOldCommentsOnUserRequest)
                    {
                        errorMessage = Strings.CommentsFailedToLoadPreviousPageNetworkError;
                    }
                }
                else
                {
                    HandleException(clientException, "Exception loading old comments async");

                    if (IsLoadingOldCommentsOnUserRequest)
                    {
                        errorMessage = Strings.CommentsFailedToLoadPreviousPageError;
                    }                    
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception loading old comments async");

                if (IsLoadingOldCommentsOnUserRequest)
                {
                    errorMessage = Strings.CommentsFailedToLoadPreviousPageError;
                }
            }
            finally
            {
                // Cleared before the banner is raised, so a handler sees loading as finished.
                IsLoadingOldComments = false;

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ShowBannerMessage?.Invoke(this, errorMessage);
                }
            }
        }

        /// <summary>
        /// Loads the previous page of comments.
        /// </summary>
        public async void BeginLoadOldCommentsOnUserRequest()
        {
            try
            {
                // The flag is shared state, so it must be set before awaiting;
                // LoadOldCommentsAsync reads it after the request finishes.
                IsLoadingOldCommentsOnUserRequest = true;
                await LoadOldCommentsAsync();
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception loading old comments");
            }
        }
        /// <summary>
        /// Calling this means that we will load comments but we don't want to show any error if we fail.
        /// This is helpful for example when loading down for new comments by floating scroll to the bottom
        /// of the comments.
        /// </summary>
        public async void BeginNonUserInitiatedLoadOldComments()
        {
            try
            {
                // Cleared so a background load that fails stays silent.
                IsLoadingOldCommentsOnUserRequest = false;
                await LoadOldCommentsAsync();
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception loading old comments");
            }
        }

        /// <summary>
        /// Returns null when the user has no image URL, on cancellation, or on failure. A cached
        /// task that faulted or was cancelled is replaced by a fresh fetch. Because the shared
        /// fetch uses the comments token, CancelEverything cancels it for all waiting callers, and
        /// the next call starts a new one.
        /// </summary>
        public async Task<IImage> GetUserImage(User user, CancellationToken ct)
        {
            IImage image = null;

            if (!String.IsNullOrWhiteSpace(user?.UserImageUrl))
            {
                try
                {
                    // Remote URL images are cached in a Dictionary so the fetch task can be passed around
                    if (!userImages.TryGetValue(user, out Task<IImage> imageTask) || imageTask.IsFaulted || imageTask.IsCanceled)
                    {
                        // The shared fetch does not use ct, so one caller giving up does not
                        // cancel the download for the others.
                        imageTask = commentsRepository.GetUserImage(user, fetchCommentsCancellationTokenSource.Token);
                        userImages[user] = imageTask;
                    }

                    // Allow each caller to cancel while still letting other callers dependent on this fetch complete.
                    image = await imageTask.OrCancel(ct).ConfigureAwait(false);
                }
                catch (OperationCanceledException) { }
                catch (Exception exception)
                {
                    HandleException(exception, "Failed to get user image");
                }
            }

            return image;
        }

        /// <summary>
        /// Drops every cached fetch task; later requests download again.
        /// </summary>
        public void CleanUserImagesInMemory()
        {
            userImages.Clear();
        }

        public void TrackInMemoryUserImages()
        {
            Analytics.Instance.Track(Marker.UserImageCachedInMemory,
                                     new Dictionary<string, string> { { nameof(userImages.Count), userImages.Count.ToString() } });
        }

        /// <summary>
        /// Returns null when vizSnapshot is null, when either token is cancelled, or on a
        /// non-client failure. ClientException is logged and rethrown, so callers can tell a
        /// connectivity problem from other failures.
        /// </summary>
        public async Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken ct)
        {
            IImage image = null;

            if (vizSnapshot != null)
            {
                // Linked so both a new comment fetch (via CancelEverything) and the caller's own
                // token can stop the download.
                var imageLinkedCancellationTokenSource =
                    CancellationTokenSource.CreateLinkedTokenSource(this.fetchCommentsCancellationTokenSource.Token, ct);

                try
                {
                    image = await commentsRepository.GetVizSnapshotImage(vizSnapshot, imageType, imageLinkedCancellationTokenSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
                catch (ClientException ex)
                {
                    HandleException(ex, "Failed to get viz snapshot image - ClientException.");
                    throw ex;
                }
                catch (Exception ex)
                {
                    HandleException(ex, "Failed to get viz snapshot image");
                }
            }

            return image;
        }

        /// <summary>
        /// The file lookup may return null without an exception (no cache folder, nothing
        /// downloaded, or the save failed); that also shows the generic failure banner.
        /// IsDownloadingVizSnapshot is reset in finally on every path.
        /// </summary>
        public async Task ShowVizSnapshotAsync(CommentViewModel commentVM)
        {
            Analytics.Instance.Track(Marker.ViewVizStateSnapshot);

            // Cancels any earlier show still in progress, so a second tap supersedes the first.
            this.ResetShowVizSnapshotCancellation();

            try
            {
                commentVM.IsDownloadingVizSnapshot = true;

                var cancellationToken = this.showVizSnapshotCancellationTokenSource.Token;

                var filePath = await GetVizSnapshotImageFile(commentVM.VizSnapshot, ImageType.Image, cancellationToken);

                // If a newer show or CancelEverything cancelled this one while it downloaded, it
                // quietly stops instead of opening a stale image.
                if (cancellationToken.IsCancellationRequested)
                    return;

                if (filePath == null)
                {
                    this.ShowBannerMessage?.Invoke(this, Strings.CommentsLargerVizSnapshotFailedToLoad);
                    return;
                }

                this.ShowVizSnapshot(filePath);
            }
            catch (OperationCanceledException) { }
            catch (ClientException ex)
            {
                // ClientException reaches here from GetVizSnapshotImage's rethrow; connectivity
                // problems get their own message.
                var errorMessage = ex.IsConnectivityException
                    ? Strings.CommentsLargerVizSnapshotFailedToLoadNetworkError
                    : Strings.CommentsLargerVizSnapshotFailedToLoad;

                this.ShowBannerMessage?.Invoke(this, errorMessage);
            }
            catch (Exception ex)
            {
                this.HandleException(ex, "Exception loading viz snapshot, Generic Exception");
                this.ShowBannerMessage?.Invoke(this, Strings.CommentsLargerVizSnapshotFailedToLoad);
            }
            finally
            {
                commentVM.IsDownloadingVizSnapshot = false;
            }
        }

        /// <summary>
        /// Cancels all shared fetches and any snapshot display; GetComments calls it first, so any
        /// comment load pre-empts these operations.
        /// </summary>
        public void CancelEverything()
        {
            ResetFetchCommentsCancellation();
            ResetShowVizSnapshotCancellation();
        }

        public void StartSession()
        {
            // Each StartSession creates a new timer handle; StopSession ends and discards it.
            sessionTimerHandle = Analytics.Instance.TrackTime(Marker.CommentsSession);
            sessionTimerHandle.Start();
        }
        public void StopSession()
        {
            sessionTimerHandle?.Stop();
            sessionTimerHandle = null; // each TrackTimeHandle can only be used once
        }

        /// <summary>
        /// The collection's own change events do not cover the derived properties, so they are
        /// raised here.
        /// </summary>
        public void RemoveComment(CommentViewModel commentVM)
        {
            comments.Remove(commentVM);
            HasChanged(nameof(HasComments));
            HasChanged(nameof(ShowNoCommentsView));
        }

        public bool CanDeleteComment(CommentViewModel commentVM)
        {
            return commentVM.CanDelete(this.currentUser);
        }

        /// <summary>
        /// Removes the comment at once and puts it back, at its timestamp position, if the server
        /// delete fails. It is not cancelled by CancelEverything.
        /// </summary>
        public async void DeleteComment(CommentViewModel commentVM)
        {
            // Remove the comment right away; it is put back if the server call fails.
            RemoveComment(commentVM);

            // A comment without an Id was never saved on the server, so only the local copy
            // exists.
            if (!commentVM.Comment.Id.HasValue)
            {
                // No ID so we cannot call the server. This comment was issued with a failure state and is deleted locally only.
                return;
            }

            try
            {
                await commentsRepository.DeleteComment(commentVM.Comment, CancellationToken.None);
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception deleting comment");
                ShowBannerMessage?.Invoke(this, Strings.CommentsFailedToDeleteCommentError);
                // Add comment at the appropriate place
                InsertComment(commentVM);
            }
        }

        /// <summary>
        /// Sends with CancellationToken.None, so CancelEverything never aborts a post. On success
        /// the view model takes the saved comment, is moved to match the server's timestamp, and a
        /// refresh pulls in anything posted meanwhile. On failure it is marked Failed, which the
        /// tap-to-retry menu acts on.
        /// </summary>
        public async void SendComment(CommentViewModel commentVM, string markup = null)
        {
            try
            {
                commentVM.CommentStatus = CommentStatus.Pending;

                Comment savedComment = null;

                using (Analytics.Instance.TrackTime(Marker.CreateComment))
                {
                    // Uses the sheet resolved during initialization; CommentPlain is the text
                    // sent.
                    savedComment = await commentsRepository.CreateComment(sheet, commentVM.CommentPlain, markup, CancellationToken.None);
                }

                commentVM.UpdateComment(savedComment, CommentStatus.Success);

                // The order is checked only when UpdateComment left the status at Success.
                if (commentVM.CommentStatus == CommentStatus.Success)
                {
                    ReorderComment(commentVM);
                }
                // Fire-and-forget; BeginRefresh handles its own errors.
                BeginRefresh();
            }
            catch (Exception ex)
            {
                HandleException(ex, "Exception posting comment");

                commentVM.CommentStatus = CommentStatus.Failed;
            }
        }

        /// <summary>
        /// Adds a local pending comment at the bottom and clears the input before the server call,
        /// so the comment appears at once. SendComment then replaces it with the saved one or marks
        /// it Failed.
        /// </summary>
        void PostComment()
        {
            // create a dummy comment
            var commentVM = new CommentViewModel(new Comment
            {
                Text = Text,
                Author = currentUser,
                CreatedAt = DateTime.Now,
                UserMentions = mentions,
            })
            {
                CommentStatus = CommentStatus.Pending,
            };

            // Appended at the end because its local DateTime.Now is taken as the newest;
            // ReorderComment fixes the position if the server time differs.
            comments.Add(commentVM);
            // The old list now belongs to the posted comment; the field is replaced directly, so
            // no Mentions change notification is raised.
            mentions = new List<UserMention>();

            // Goes through the Text setter, which also re-checks the post command and clears
            // mention suggestions.
            Text = string.Empty;
            HasChanged(nameof(HasComments));
            HasChanged(nameof(ShowNoCommentsView));

            ScrollToBottom();

            // Posts with an empty markup string.
            SendComment(commentVM, String.Empty);
        }

        /// <summary>
        /// Keeps mention offsets valid after a text edit that replaces deleteCount characters at
        /// location with insertCount new ones. Any mention overlapping the edited range is dropped,
        /// including one with the edit strictly inside it. Example: mentions [3,8] and [10,15];
        /// deleting 2 and inserting 5 at 9 keeps both, and shifts only [10,15] by +3 to [13,18]. An
        /// insert at 3 leaves [3,8] in place but shifts it.
        /// </summary>
        public void AdjustMentions(int deleteCount, int insertCount, int location)
        {
            // Delete mentions that intersect the edited region
            mentions.RemoveAll(mention => mention.Indices[0] < location + deleteCount && mention.Indices[1] > location);

            // Adjust the index range of the remaining mentions
            var delta = insertCount - deleteCount;

            foreach (var mention in mentions)
            {
                if (mention.Indices[0] >= location)
                {
                    mention.Indices[0] += delta;
                    mention.Indices[1] += delta;
                }
            }
        }

        void UpdateMentionIndex()
        {
            // With the cursor at 0 there is nothing before it, so no mention can be active.
            mentionIndex = cursorOffset > 0 ? text.LastIndexOf(AtMentionMarker, cursorOffset - 1) : -1;

            // Exclude mentions that intersect the cursor
            foreach (var mention in mentions)
            {
                if (mention.Indices[0] < cursorOffset && mention.Indices[1] > mentionIndex)
                {
                    mentionIndex = -1;
                    return;
                }
            }
        }

        void UpdateMentionCandidate()
        {
            // The '@' counts only at the start of the text or right after whitespace, so "a@b"
            // gives no candidate.
            if (mentionIndex < 0 || (mentionIndex > 0 && !Char.IsWhiteSpace(text, mentionIndex - 1)))
            {
                mentionCandidate = String.Empty;
            }
            else
            {
                // Takes the characters from just after the '@' up to the cursor; for "hi @jo" with
                // cursor 6 that is Substring(4, 2), "jo".
                mentionCandidate = text.Substring(mentionIndex + 1, cursorOffset - mentionIndex - 1);
            }
        }

        /// <summary>
        /// Called on each text change: cancels the previous lookup, clears the suggestions when
        /// there is no candidate, and otherwise asks the repository for users matching the
        /// candidate, sorted by user name. Failures are logged and leave the previous suggestions
        /// in place.
        /// </summary>
        async void BeginUpdateMentionMatches()
        {
            CancelGetUsers();

            // Assigns a new list only when the old one has entries, to avoid a needless change
            // notification.
            if (String.IsNullOrWhiteSpace(mentionCandidate))
            {
                if (MentionCandidateMatches.Count > 0)
                {
                    MentionCandidateMatches = new List<User>();
                }
                return;
            }

            // A newer request cancels this one
            getUsersCancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Linked so a new comment fetch also cancels the lookup.
                var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                    fetchCommentsCancellationTokenSource.Token,
                    getUsersCancellationTokenSource.Token);

                var query = new Query(mentionCandidate, sortFields: new[] { new SortField(FieldIdentifier.UserName, SortDirection.Ascending) });
                // Only the first page of matches is used.
                var page = await commentsRepository.GetUsers(query, 1, cancellationTokenSource.Token);

                // Abort if a newer request has been issued
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                // Reached only while neither source is cancelled, so a stale response cannot
                // overwrite newer results.
                MentionCandidateMatches = page.Items.ToList();
            }
            catch (OperationCanceledException)
            {
                // Request was aborted. Ignore this.
            }
            catch (Exception ex)
            {
                Log.Warn(this, $"Error retrieving user matches for @mentions: {ex}");
            }
        }

        /// <summary>
        /// Posting needs non-blank text, no older-page load in progress and no error shown; each of
        /// these has a setter that re-checks the command.
        /// </summary>
        bool CanPostComment()
        {
            return !string.IsNullOrWhiteSpace(Text) && !IsLoadingOldComments && this.ErrorDisplayInfo == null;
        }

        void ScrollToBottom()
        {
            RequestScrollToBottom?.Invoke(this, EventArgs.Empty);
        }

        async void BeginShowVizSnapshot(CommentViewModel commentVM)
        {
            try
            {
                await this.ShowVizSnapshotAsync(commentVM);
            }
            catch (Exception ex)
            {
                this.HandleException(ex, "Unexpected error when opening full screen image view");
            }
        }
        /// <summary>
        /// Returns a local PNG path for the snapshot, downloading and saving it first if it is not
        /// already in the snapshot cache folder. Returns null when there is no cache folder,
        /// nothing was downloaded, or the save fails; ClientException from the download reaches the
        /// caller.
        /// </summary>
        async Task<string> GetVizSnapshotImageFile(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken)
        {
            Analytics.Instance.Track(Marker.ViewVizStateSnapshot);

            var folder = CommentsCacheManager.VizSnapshotsFolder;

            if (folder == null)
            {
                return null;
            }

            // The file name depends only on the snapshot Id, so every request for the same
            // snapshot reuses the same file regardless of imageType.
            var filename = string.Format("image{0}.png", vizSnapshot.Id);
            var filePath = Path.Combine(folder.FolderPath, filename);

            if (folder.FileExists(filePath))
            {
                return filePath;
            }

            // ConfigureAwait(false) means the save below may run on a thread-pool thread.
            var image = await GetVizSnapshotImage(vizSnapshot, imageType, cancellationToken).ConfigureAwait(false);

            if (image != null)
            {
                try
                {
                    image.Save(filePath);

                    return filePath;
                }
                catch (Exception ex)
                {
                    this.HandleException(ex, "Failed to save image file");
                }
            }

            return null;
        }

        void ShowTapToRetryMenu(CommentViewModel commentVM)
        {
            TapToRetry?.Invoke(this, commentVM);
        }

        void ShowVizSnapshot(string filePath)
        {
            ShowFullscreenImage?.Invoke(this, new FullscreenImageEventArgs {FilePath = filePath});
        }

        /// <summary>
        /// Cancel first, then replace: work already holding the old token stops, while new work
        /// gets a live token.
        /// </summary>
        void ResetFetchCommentsCancellation()
        {
            fetchCommentsCancellationTokenSource.Cancel();
            fetchCommentsCancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// The source is null until the first show, hence the null check.
        /// </summary>
        void ResetShowVizSnapshotCancellation()
        {
            showVizSnapshotCancellationTokenSource?.Cancel();
            showVizSnapshotCancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Only cancels; BeginUpdateMentionMatches creates the replacement.
        /// </summary>
        void CancelGetUsers()
        {
            getUsersCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Always logs. Reports to analytics only when the exception is not a ClientException or
        /// ImageFetchException and its inner exception is not a WebException, tagged with this
        /// type's name and the context string.
        /// </summary>
        void HandleException(Exception ex, string context, Dictionary<AnalyticsExAttrKey, string> extraData = null)
        {
            Log.Warn(this, $"{context}: {ex}");

            // Client, image fetch and network failures are not reported.
            if (!(ex is ClientException || ex is ImageFetchException || ex.InnerException is WebException))
            {
                var kvps = new Dictionary<AnalyticsExAttrKey, string>
                    {
                        { AnalyticsExAttrKey.Where, GetType().Name },
                        { AnalyticsExAttrKey.Context, context }
                    };

                // extraData must not repeat the Where or Context keys, because ToDictionary throws
                // on duplicate keys.
                var kvpsToReport = extraData != null ? kvps.Concat(extraData).ToDictionary(kvp => kvp.Key, kvp => kvp.Value) : kvps;

                Analytics.Instance.Report(ex, Analytics.SeverityLevel.Warning, kvpsToReport);
            }
        }

        /// <summary>
        /// Moves a comment down to just below the last comment with an earlier CreatedAt, and only
        /// when the comment currently sits above that one. Example: list X(3), A(1), B(2): the
        /// nearest earlier is B at index 2, X is at index 0, so Move(0, 2) gives A, B, X. If no
        /// earlier comment exists, IndexOf(null) is -1 and nothing moves.
        /// </summary>
        void ReorderComment(CommentViewModel commentVM) {
            // find the nearest sent comment
            var nearestAbove = comments.LastOrDefault(vm => vm.CreatedAt < commentVM.CreatedAt);

            var indexOfCommentVM = comments.IndexOf(commentVM);
            var indexOfNearestAbove = comments.IndexOf(nearestAbove);
            
            // if it is not already there its nearest above comment, reorder it
            if (indexOfCommentVM < indexOfNearestAbove) {
                // After X is removed from index 0, B shifts up to index 1, so inserting at index 2
                // places X right after B.
                comments.Move(indexOfCommentVM, indexOfNearestAbove);
            }
        }

        /// <summary>
        /// inserts the comment at the appropriate location in the list.
        /// should only be used for sent comments
        /// </summary>
        void InsertComment(CommentViewModel commentVM)
        {
            // find the nearest sent comment
            var nearestAbove = comments.LastOrDefault(vm => vm.CreatedAt < commentVM.CreatedAt);
            // When no comment is older, nearestAbove is null and IndexOf gives -1, so the comment
            // goes to index 0.
            var indexOfNearestAbove = comments.IndexOf(nearestAbove);
            comments.Insert(indexOfNearestAbove + 1, commentVM);

            HasChanged(nameof(HasComments));
            HasChanged(nameof(ShowNoCommentsView));
        }

        void InsertMentionForUser(User user)
        {
            // mentionIndex is the '@' position found while the candidate was typed.
            var index = mentionIndex;

            // The edit replaces the typed candidate with the display name plus a trailing space;
            // that span length is the insertCount.
            AdjustMentions(deleteCount: mentionCandidate.Length, insertCount: user.DisplayName.Length + 1, location: index);

            // The span runs from the '@' to just past the name, excluding the trailing space.
            // Example: "hi @jo" with name "Joan" gives [3, 8].
            mentions.Add(new UserMention
            {
                UserID = user.Identifier,
                Indices = new[] { index, index + user.DisplayName.Length + 1 },
            });

            // Continuing the example, "hi @jo" becomes "hi @Joan " and the cursor goes to 9, after
            // the space. The setter reruns mention detection with the old cursor, so the
            // suggestions are also cleared below.
            Text = Text
                .Remove(index + 1, mentionCandidate.Length)
                .Insert(index + 1, user.DisplayName + " ");

            // Hack to move the cursor to the end after editing the text
            CursorOffset = index + user.DisplayName.Length + 2;

            // Hide autocomplete options
            MentionCandidateMatches = new List<User>();
        }
    }
}
