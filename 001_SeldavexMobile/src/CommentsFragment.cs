/*
 * Hosts a comment thread for the current sheet. It has a text box for posting, a list of matching
 * users for mentions, and a pull-to-refresh gesture that loads older comments. OnAttach requires
 * the host to implement ICommentsFragmentContainer and builds the CommentsViewModel from it, so
 * OnAttach must run before OnViewCreated, which uses viewModel throughout. OnViewCreated wires two
 * ObservableRecyclerAdapters, the MvvmLight bindings and the view-model events, then starts
 * initialization. Row binding fills text at once and loads avatars and snapshot thumbnails
 * asynchronously under a per-holder cancellation token. The remaining lifecycle overrides start,
 * stop, cancel and trim the view model's work.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using SeldavexMVVMLight.Android;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.ViewModel;
using Android.Graphics;
using Android.Text.Style;
using Seldavex.Mobile.Android.Utilities;
using System.Linq;
using Java.Text;
using Android.Support.V4.Widget;
using Android.Database;

namespace Seldavex.Mobile
{
    public class CommentsFragment : BaseFragment
    {
        EditText newComment;
        Button postButton;
        RecyclerView recyclerView;
        LinearLayout noCommentsView;
        ErrorView errorView;
        RelativeLayout loadingIndicator;
        CommentsViewModel viewModel;
        ObservableRecyclerAdapter<CommentViewModel, CommentViewHolder> adapter;
        ICommentsFragmentContainer hostContainer;
        CommentsViewScrollListener scrollListener;
        SwipeRefreshLayout swipeRefreshLayout;
        RecyclerView usersRecyclerView;
        ObservableRecyclerAdapter<User, UserViewHolder> usersAdapter;
        /// <summary>
        /// Set to true only while the view-model text is written back into newComment. The
        /// TextChanged handler then skips the echo instead of pushing the formatted text straight
        /// back into the view model.
        /// </summary>
        bool ignoreTextChanged;

        /// <summary>
        /// Holds every binding created in OnViewCreated, so they stay referenced for as long as the
        /// fragment does.
        /// </summary>
        List<Binding> bindings = new List<Binding>();
        /// <summary>
        /// Remembers the touch handler last attached to each comment TextView. When a recycled row
        /// is rebound, the earlier handler is removed before the new one is added, so handlers do
        /// not pile up on one view.
        /// </summary>
        Dictionary<TextView, EventHandler<View.TouchEventArgs>> touchHandlers = new Dictionary<TextView, EventHandler<View.TouchEventArgs>>();

        /// <summary>
        /// Resolves the host container and builds the view model, before any view exists.
        /// </summary>
        public override void OnAttach(global::Android.Content.Context context)
        {
            base.OnAttach(context);
            // A host that is not an ICommentsFragmentContainer gives null here and makes attaching
            // fail with an ArgumentException.
            hostContainer = context as ICommentsFragmentContainer;

            if (hostContainer == null)
            {
                throw new ArgumentException(string.Format("{0} must implement {1}", nameof(context), nameof(ICommentsFragmentContainer)));
            }
            
            var user = hostContainer.GetCurrentUser();
            // An identifier of -1 takes a separate path. The view model gets an
            // EmptyCommentsRepository, a fixed sheet path and a matching fixed URL, so it still
            // has a full server URL to work with.
            if (user.Identifier == -1)
            {
                // This is just to make sure that UI has something to display when we finish the app reset command.
                // Typical actions are disabled for this user and in general the user should not attempt to do anything
                // and instantly get the snapshot alert.
                // Alo ensure that path is set in order to give complete URL since CommentsViewModel expects a correct ServerUrl 
                var sheet = hostContainer.GetCurrentSheet();
                sheet.Path = "pathFor/resetApp";

                viewModel = new CommentsViewModel(user, new System.Uri("http://localhost/#/views/pathFor/resetApp"), sheet, new EmptyCommentsRepository());
            }
            else
            {
                // Any other user gets a view model from the shared factory, with comments fetched
                // through NonCachingCommentsFetchingStrategy. The factory call reads the user
                // again from the host rather than reusing the local variable.
                viewModel = CommentsViewModelFactory.Singleton.CreateCommentsViewModel(hostContainer.GetCurrentUser(), hostContainer.GetCurrentUrl(), hostContainer.GetCurrentSheet(), null, null, serverPortal => new NonCachingCommentsFetchingStrategy(serverPortal));
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Lets the fragment receive menu callbacks, so OnOptionsItemSelected sees the Up/Home
            // item.
            HasOptionsMenu = true;

            // retrieve current window orientation (and ignore 180-degree rotation)
            global::Android.Content.Res.Orientation orientation = global::Android.Content.Res.Orientation.Undefined;
            // Maps display rotation to an orientation for analytics: 0 and 180 report Portrait, 90
            // and 270 report Landscape. Any other value stays Undefined.
            switch (Activity.WindowManager.DefaultDisplay.Rotation)
            {
                case SurfaceOrientation.Rotation0:
                case SurfaceOrientation.Rotation180:
                    orientation = global::Android.Content.Res.Orientation.Portrait;
                    break;
                case SurfaceOrientation.Rotation90:
                case SurfaceOrientation.Rotation270:
                    orientation = global::Android.Content.Res.Orientation.Landscape;
                    break;
            }
            // track analytics
            Analytics.Instance.Track(Marker.RotateComments, "Position", orientation.ToString());
        }

        /// <summary>
        /// The inflated layout is not attached to the container (false), because the fragment
        /// manager adds the returned view itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            return inflater.Inflate(Resource.Layout.comments_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            newComment = view.FindViewById<EditText>(Resource.Id.comments_fragment_new_comment);
            postButton = view.FindViewById<Button>(Resource.Id.comments_fragment_post);
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.comments_fragment_message_list);
            noCommentsView = view.FindViewById<LinearLayout>(Resource.Id.comments_fragment_no_comments);
            loadingIndicator = view.FindViewById<RelativeLayout>(Resource.Id.loader);
            swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.comments_fragment_swipe_refresh_layout);
            errorView = view.FindViewById<ErrorView>(Resource.Id.comments_fragment_error_view);
            usersRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.comments_fragment_user_list);

            // Pulling down asks for older comments as an explicit user request. The
            // IsLoadingOldComments binding below uses that flag to show the swipe spinner instead
            // of the header loader.
            swipeRefreshLayout.Refresh += (sender, e) =>
            {
                viewModel.BeginLoadOldCommentsOnUserRequest();
            };

            // StackFromEnd anchors the list to the bottom edge, so a short thread sits next to the
            // input box.
            var layoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false)
                                    { StackFromEnd = true };
            recyclerView.SetLayoutManager(layoutManager);
            viewModel.RequestScrollToBottom += (sender, e) =>
            {
                // Guarded because an empty list has no last position. With 5 comments this scrolls
                // to index 4; with 0 comments nothing happens.
                if (recyclerView.GetAdapter().ItemCount > 0)
                {
                    recyclerView.ScrollToPosition(recyclerView.GetAdapter().ItemCount - 1);
                }
            };

            // These three handlers answer view-model requests that need the fragment: a fullscreen
            // image, the retry popup and a banner.
            viewModel.ShowFullscreenImage += CommentsViewModel_ShowFullscreenImage;
            viewModel.TapToRetry += CommentViewModel_ShowTapToRetryMenu;
            viewModel.ShowBannerMessage += CommentViewModel_ShowBannerMessage;

            // Create new ObservableRecyclerAdapter with your viewmodel list and cell layout (cell should be a view inside your chosen xml layout file)
            adapter = new ObservableRecyclerAdapter<CommentViewModel, CommentViewHolder>
            {
                DataSource = viewModel.Comments,
                BindViewHolderDelegate = BindCommentViewHolder,
                CellLayoutId = Resource.Layout.comment_item
            };
            // Rows are filled by BindCommentViewHolder each time the recycler binds or rebinds a
            // position.
            recyclerView.SetAdapter(adapter);

            // The listener gets the view model and this layout manager. It is removed again in
            // OnDestroyView.
            scrollListener = new CommentsViewScrollListener(viewModel, layoutManager);
            recyclerView.AddOnScrollListener(scrollListener);
            
            // Tapping a user row runs MentionUserCommand with that User. The list of matches comes
            // from the view model.
            usersAdapter = new ObservableRecyclerAdapter<User, UserViewHolder>
            {
                DataSource = viewModel.MentionCandidateMatches,
                BindViewHolderDelegate = BindUserViewHolder,
                CellLayoutId = Resource.Layout.user_item,
                SelectedCommand = viewModel.MentionUserCommand               
            };
            usersRecyclerView.SetAdapter(usersAdapter);
            // The user list is plain top-down, unlike the comment list, which stacks from the end.
            usersRecyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));

            // Observe changes in the viewmodel's Comments property and update the adapter accordingly
            bindings.AddRange(new Binding[]
            {

                this.SetBinding(()=> viewModel.Comments).WhenSourceChanges(()=> {
                    // Runs when the view model replaces the whole Comments collection. Changes
                    // inside a collection reach the view through the adapter, but a new instance
                    // has to be handed over here.
                    adapter.DataSource = viewModel.Comments;
                }),

                // Control visibilities for all FragmentView objects
                this.SetBinding(() => viewModel.HasComments, ()=>  recyclerView.Visibility, BindingMode.Default, false).ConvertSourceToTarget( hasComments => hasComments ? ViewStates.Visible : ViewStates.Gone),
                this.SetBinding(() => viewModel.ShowNoCommentsView, ()=> noCommentsView.Visibility, BindingMode.Default, false).ConvertSourceToTarget(showNoCommentsView => showNoCommentsView ? ViewStates.Visible : ViewStates.Gone),
                this.SetBinding(()=> viewModel.ErrorDisplayInfo, ()=> errorView.Visibility).ConvertSourceToTarget(
                    (ErrorDisplayInfo errorDisplayInfo) => errorDisplayInfo != null ? ViewStates.Visible : ViewStates.Invisible),

                this.SetBinding(()=>viewModel.ErrorDisplayInfo.ErrorTitle, () => errorView.TitleView.Text),
                this.SetBinding(()=>viewModel.ErrorDisplayInfo.ErrorDetails, () => errorView.MessageView.Text),

                // Visibility for ErrorView's button is toggled but not its text, it's always the same and is defined as a resource
                this.SetBinding(() => viewModel.ShowErrorRetry, ()=>  errorView.ActionButton.Visibility, BindingMode.Default, false).ConvertSourceToTarget( isVisible => isVisible ? ViewStates.Visible : ViewStates.Gone),
                this.SetBinding(() => viewModel.ErrorRetryText, ()=> errorView.ActionButton.Text, BindingMode.Default),

                // Loading indicator needs to cover the whole screen while initializing
                this.SetBinding(()=> viewModel.IsInitializing, () => loadingIndicator.Visibility, BindingMode.Default, false).ConvertSourceToTarget( isLoading => isLoading ? ViewStates.Visible : ViewStates.Gone),

                // Control visibility for refresh indicator, header layout, swipe movement and older comments
                this.SetBinding(() => viewModel.IsLoadingOldComments).WhenSourceChanges(() => {
                    // The swipe spinner shows only for a load the user started. A load started
                    // another way, such as from the scroll listener, shows the loader header row
                    // instead.
                    swipeRefreshLayout.Refreshing = viewModel.IsLoadingOldComments && viewModel.IsLoadingOldCommentsOnUserRequest;
                    // A HeaderLayoutId of 0 removes the header. For example, loading true with
                    // on-request false gives the loader header with the swipe spinner off; loading
                    // true with on-request true gives the spinner and no header.
                    adapter.HeaderLayoutId = viewModel.IsLoadingOldComments && !viewModel.IsLoadingOldCommentsOnUserRequest ? Resource.Layout.loader : 0;
                    // Pull-to-refresh is enabled only when older comments exist and no load is
                    // running. The same expression repeats at the next binding, because a change
                    // to either property can flip it.
                    swipeRefreshLayout.Enabled = viewModel.AreOlderCommentsAvailable && !viewModel.IsLoadingOldComments;
                }),

                this.SetBinding(() => viewModel.AreOlderCommentsAvailable).WhenSourceChanges(() => {
                    swipeRefreshLayout.Enabled = viewModel.AreOlderCommentsAvailable && !viewModel.IsLoadingOldComments;
                }),

                // Control cursor offset when comment is posted
                this.SetBinding(() => viewModel.CursorOffset).WhenSourceChanges(() =>
                {
                    // Moves the caret whenever the view model changes CursorOffset, for example
                    // after posting resets the text.
                    newComment.SetSelection(viewModel.CursorOffset);
                })
            });

            // With mentions on, text is synced by hand so that mention spans can be rendered and
            // kept in range. With mentions off, a plain TwoWay binding is used.
            if (FeatureFlags.IsCommentingMentionsEnabled)
            {
                bindings.AddRange(new Binding[]
                    {
                        // format is applied when view model text changes and it's not null
                        this.SetBinding(() => viewModel.Text).WhenSourceChanges(() =>
                        {
                            // Suppress TextChanged event to prevent interference while we are setting Mentions 
                            if (viewModel.Text != null && viewModel.Mentions != null)
                            {
                                // SetText raises TextChanged synchronously. Without this flag the
                                // handler below would run AdjustMentions and reassign Text, which
                                // would fire this binding again.
                                ignoreTextChanged = true;
                                // The caret is saved before the text is replaced and restored
                                // after, clamped to the new length. A caret at 12 in text that
                                // becomes 10 characters long lands at 10.
                                int currentPosition = newComment.SelectionStart;
                                newComment.SetText(AndroidCommentFormatter.GetCommentAsSpannable(viewModel.Text, viewModel.Mentions), global::Android.Widget.TextView.BufferType.Normal);
                                newComment.SetSelection(Math.Min(currentPosition, newComment.Length()));
                                ignoreTextChanged = false;
                            }           
                        }),
                        // users recycler view visibility is limited to the case when there are any candidates matched to user's input
                        this.SetBinding(() => viewModel.MentionCandidateMatches).WhenSourceChanges(() =>
                        {
                            // Replacing the data source and toggling visibility together keeps the
                            // user list hidden whenever there are no matches.
                            usersAdapter.DataSource = viewModel.MentionCandidateMatches;
                            // With zero matches the list is Gone and takes no space above the
                            // input.
                            usersRecyclerView.Visibility = viewModel.MentionCandidateMatches.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                        })
                    }
                );

                // Pushes each edit the user types into the view model. Updates made from the view
                // model are skipped through ignoreTextChanged.
                newComment.TextChanged += (object sender, global::Android.Text.TextChangedEventArgs e) =>
                {
                    if(!ignoreTextChanged)
                    {
                        // >INTERMEDIATE< step. ViewModel would reset formatting in Text property setter, so here we have a chance to adjust Mentions range and offset index on the fly
                        viewModel.AdjustMentions(e.BeforeCount, e.AfterCount, e.Start);
                        // The order matters. Mention ranges are shifted using the edit's start and
                        // counts while the old text is still the model's Text, then the caret is
                        // recorded, and only then is Text set, which triggers reformatting.
                        viewModel.CursorOffset = newComment.SelectionStart;
                        viewModel.Text = newComment.Text;
                    }
                };
            }
            else
            {
                // Without mentions, the EditText and viewModel.Text stay in sync in both
                // directions with no formatting.
                bindings.Add(this.SetBinding(() => viewModel.Text, () => newComment.Text, BindingMode.TwoWay));
            }

            // The post button and the error-view retry button run view-model commands directly.
            postButton.SetCommand(viewModel.PostCommentCommand);
            errorView.ActionButton.SetCommand(viewModel.ErrorRetryCommand);

            // Initialization starts only after every binding and handler is in place, so its first
            // state changes reach the views.
            InitializeUI();
        }

        /// <summary>
        /// The Up arrow behaves like the system back key. Returning true marks the item as
        /// consumed.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                {
                    // go back to the previous Fragment when they look to 'Up'.
                    Activity?.OnBackPressed();
                    return true;
                }
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The back press counts as handled only if a back-stack entry, such as the fullscreen
        /// snapshot, was actually popped. Otherwise it passes on to the host.
        /// </summary>
        protected override void OnBackPressed(BackKeyPressedEventArgs args)
        {
            // Returns whether there was a fragment on the stack to go back to.
            args.IsHandled = FragmentManager.PopBackStackImmediate();
        }

        /// <summary>
        /// The fragment becomes hidden when ShowFullScreenImageView hides it behind the snapshot
        /// fragment.
        /// </summary>
        public override void OnHiddenChanged(bool hidden)
        {
            if (hidden)
            {
                // This fragment has stopped being the current fragment, hide the keyboard.
                SoftKeyboard.HideKeyboard(Activity, newComment);
            }

            base.OnHiddenChanged(hidden);
        }

        /// <summary>
        /// View-model work is cancelled before the listener and views go away, so background loads
        /// stop touching views that are being destroyed.
        /// </summary>
        public override void OnDestroyView()
        {
            // Comment refresh effort and comments stream going on in the background should finish now
            viewModel.CancelEverything();

            recyclerView.RemoveOnScrollListener(scrollListener);

            // tidy up keyboard visuals
            SoftKeyboard.HideKeyboard(Activity, newComment);

            viewModel.TrackInMemoryUserImages();

            base.OnDestroyView();
        }

        /// <summary>
        /// StartSession and StopSession are paired with resume and pause, so a session runs only
        /// while the fragment is in the foreground.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            viewModel.StartSession();
        }

        public override void OnPause()
        {
            viewModel.StopSession();

            base.OnPause();
        }

        /// <summary>
        /// Drops the user images the view model holds in memory when the system reports low memory.
        /// </summary>
        public override void OnLowMemory()
        {
            viewModel.CleanUserImagesInMemory();

            base.OnLowMemory();
        }

        /// <summary>
        /// Android calls this only when the activity handles the configuration change itself
        /// instead of being recreated. In that case OnCreate does not run again, so the rotation is
        /// tracked here.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // track analytics
            Analytics.Instance.Track(Marker.RotateComments, "Position", newConfig.Orientation.ToString());
        }

        void InitializeUI()
        {
            viewModel.BeginInitialize();
        }

        /// <summary>
        /// Fills a recycled comment row. Synchronous fields are set first; the avatar and then the
        /// snapshot thumbnail load afterwards. ResetCancellation runs before the token is read, so
        /// ct belongs to this binding of the holder, and later awaits check it before writing into
        /// the row.
        /// </summary>
        async void BindCommentViewHolder(CommentViewHolder holder, CommentViewModel commentVM, int position)
        {
            holder.ResetCancellation();
            var ct = holder.CancellationToken;

            // A comment without an author shows the removed-user text in place of a name.
            holder.FindCachedViewById<TextView>(Resource.Id.comment_item_author).Text = commentVM.Author?.DisplayName ?? Strings.CommentsUserRemoved;
            var time = holder.FindCachedViewById<TextView>(Resource.Id.comment_item_time);
            var textView = holder.FindCachedViewById<TextView>(Resource.Id.comment_item_comment);
            SetCommentText(textView, commentVM);

            // Bindings are saved on the holder keyed by view, so a rebind can replace the binding
            // for the same view.
            holder.SaveBinding(time, new Binding<string, string>(commentVM, () => commentVM.CreatedAtDisplay, time, () => time.Text));

            // Both defaults are Success, so a missing status shows the row as sent.
            holder.SaveBinding(holder.CommentStatus, new Binding<CommentStatus, CommentStatus>(commentVM, () => commentVM.CommentStatus, holder, () => holder.CommentStatus, BindingMode.Default, CommentStatus.Success, CommentStatus.Success));

            // The retry button passes this row's CommentViewModel to the command, which ends in
            // the TapToRetry event handled below.
            holder.TapToRetryButton.SetCommandOnClick(viewModel.ShowTapToRetryMenuCommand, commentVM);

            // With deletion enabled, long-pressing a comment opens a context menu with Copy and,
            // if allowed, Delete.
            if (FeatureFlags.IsCommentingDeleteEnabled)
            {
                // Captured per bind and shared by the menu callback and the touch handler. It
                // records that a context menu opened during the current touch.
                bool showingMenu = false;
                holder.ContextMenuCreated = e =>
                {
                    showingMenu = true;
                    // Copy puts the comment's plain text on the clipboard with no label.
                    e.Menu.Add(Strings.CommentsCopyOptionTitle).SetOnMenuItemClickDelegate(() => {
                        var ap = (global::Android.Content.ClipboardManager)Context.GetSystemService("clipboard");
                        var clip = ClipData.NewPlainText(null, commentVM.CommentPlain);
                        ap.PrimaryClip = clip;
                    });
                    // Delete is offered only when the view model allows it for this comment.
                    if(viewModel.CanDeleteComment(commentVM))
                    {
                        e.Menu.Add(Strings.CommentsDeleteOptionTitle).SetOnMenuItemClickDelegate(() => {
                            viewModel.DeleteComment(commentVM);
                        });
                    }
                };
                // Every touch is forwarded to the TextView except the Up that ends a long press
                // which opened the menu. For example, Down sets the flag to false, the long press
                // opens the menu and sets it to true, then Up is swallowed and the flag is
                // cleared.
                EventHandler<View.TouchEventArgs> touchHandler = (sender, e) =>
                {
                    if (e.Event.Action == MotionEventActions.Up && showingMenu)
                    {       
                        showingMenu = false;
                        return;
                    }
                    if (e.Event.Action == MotionEventActions.Down)
                    {
                        showingMenu = false;
                    }
                    ((TextView)sender).OnTouchEvent(e.Event);
                };
                // A recycled TextView may still carry the handler from its previous row, so that
                // handler is detached first.
                if (touchHandlers.TryGetValue(textView, out var previousTouchHandler))
                {
                    textView.Touch -= previousTouchHandler;
                }
                touchHandlers[textView] = touchHandler;
                textView.Touch += touchHandler;
            }
            
            var user = holder.FindCachedViewById<ImageView>(Resource.Id.comment_item_user_image);
            // Resets the avatar before the async load, so a recycled row never shows the previous
            // comment's user while waiting.
            user.SetImageResource(Resource.Drawable.default_avatar);

            // Rows without a snapshot have the thumbnail hidden, so a recycled row does not keep a
            // thumbnail from another comment.
            if (commentVM.VizSnapshot != null)
            {
                // This binding drives the thumbnail spinner while the snapshot downloads.
                holder.SaveBinding(holder.VizSnapshotThumbnailImage, new Binding<bool, bool>(commentVM, () => commentVM.IsDownloadingVizSnapshot, holder, () => holder.ShouldShowSnapshotSpinner, BindingMode.Default, false, false));
                holder.ShowVizSnapshotThumbnail();
                holder.VizSnapshotThumbnailImage.SetCommandOnClick(viewModel.ShowVizSnapshotCommand, commentVM);
            }
            else
            {
                holder.HideVizSnapshotThumbnail();
            }

            // Cancellation is ignored silently because it only means the row was rebound. Other
            // failures are logged and the default avatar stays.
            try
            {
                await UpdateUserImage(user, commentVM.Author, ct);
            }
            catch (System.OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Error(this, "Failed to get user image: {0}", ex);
            }

            // The thumbnail is requested only after the avatar attempt has finished or failed.
            if (commentVM.VizSnapshot != null)
            {
                try
                {
                    var image = await viewModel.GetVizSnapshotImage(commentVM.VizSnapshot, ImageType.Thumbnail, ct);
                    // Checked again after the await, in case the holder was rebound while the
                    // image was loading, so the thumbnail never lands in another comment's row.
                    ct.ThrowIfCancellationRequested();
                    holder.UpdateVizSnapshotThumbnail(image);
                }
                catch (System.OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Log.Error(this, "Failed to get viz snapshot image: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Fills a mention-candidate row with the same pattern as comment rows: a fresh token, the
        /// default avatar, then an async image load whose cancellation is ignored.
        /// </summary>
        async void BindUserViewHolder(UserViewHolder holder, User user, int position)
        {
            holder.ResetCancellation();
            var ct = holder.CancellationToken;
            holder.FindCachedViewById<TextView>(Resource.Id.user_item_display_name).Text = user.DisplayName;
            var userImageView = holder.FindCachedViewById<ImageView>(Resource.Id.user_item_user_image);    
            userImageView.SetImageResource(Resource.Drawable.default_avatar);
            try
            {
                await UpdateUserImage(userImageView, user, ct);
            }
            catch (System.OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Error(this, "Failed to get user image: {0}", ex);
            }   
        }

        /// <summary>
        /// Comments with no visible text have their text view collapsed. Otherwise the text is
        /// rendered as a spannable with the comment's user mentions applied.
        /// </summary>
        void SetCommentText(TextView textView, CommentViewModel commentVM)
        {
            if (commentVM.IsCommentTextEmpty)
            {
                // hide text view if it contains only spaces, empty lines or carriage return symbols
                textView.Text = string.Empty;
                textView.Visibility = ViewStates.Gone;
            }
            else
            {
                textView.Visibility = ViewStates.Visible;
                textView.SetText(AndroidCommentFormatter.GetCommentAsSpannable(commentVM.CommentPlain, commentVM.UserMentions), global::Android.Widget.TextView.BufferType.Normal);
            }
        }

        /// <summary>
        /// Returns without changing the view when the image is null, so the default avatar stays.
        /// </summary>
        async Task UpdateUserImage(ImageView imageView, User user, CancellationToken ct)
        {
            // Request an image for the user.
            var image = await viewModel.GetUserImage(user, ct);

            // If the holder was rebound during the await, this throws, and the callers ignore the
            // cancellation.
            ct.ThrowIfCancellationRequested();

            if (image != null)
            {
                ((AndroidPicassoImage)image).LoadIntoView(imageView);
            }
        }

        /// <summary>
        /// Hides this fragment, which triggers OnHiddenChanged and closes the keyboard, then adds a
        /// SnapshotFragment with the file path in its arguments. AddToBackStack lets the back press
        /// in OnBackPressed pop it and show the comments again. CommitAllowingStateLoss lets the
        /// commit go through even after state has been saved, and ExecutePendingTransactions
        /// applies it at once. Any failure is logged and reported.
        /// </summary>
        private void ShowFullScreenImageView(String filePath)
        {
            try
            {
                var snapshotFragment = new SnapshotFragment();
                var bundle = new Bundle();
                bundle.PutString(SnapshotFragment.ImageKey, filePath);
                snapshotFragment.Arguments = bundle;

                FragmentManager.BeginTransaction()
                               .Hide(this)
                               .Add(Resource.Id.interactive_activity_fragment_layout, snapshotFragment, "SnapshotFragment")
                               .AddToBackStack(null)
                               .CommitAllowingStateLoss();

                FragmentManager.ExecutePendingTransactions();
            }
            catch (Exception ex)
            {
                Log.Error(this, "Unexpected error when opening full screen image view: {0}", ex);
                Analytics.Instance.Report(ex);
            }
        }

        /// <summary>
        /// A missing file path also leaves the view unchanged.
        /// </summary>
        void CommentsViewModel_ShowFullscreenImage(object sender, FullscreenImageEventArgs e)
        {
            // If the fragment is not visible, ignore this request.  It probably means the user has e.g. backgrounded the app during the download.
            if (!this.IsVisible)
                return;

            if (e.FilePath != null)
            {
                this.ShowFullScreenImageView(e.FilePath);
            }
        }

        /// <summary>
        /// Finds the on-screen holder for the comment that asked for retry and anchors a popup menu
        /// to its retry button.
        /// </summary>
        void CommentViewModel_ShowTapToRetryMenu(object sender, CommentViewModel commentVM)
        {
            // Find the comment view associated with the ViewModel
            var index = viewModel.Comments.IndexOf(commentVM);
            // The holder is null when that position is not currently bound on screen, and then no
            // popup is shown.
            var commentView = (recyclerView.FindViewHolderForAdapterPosition(index) as CommentViewHolder);
            if (commentView == null)
                return;

            var popup = new global::Android.Support.V7.Widget.PopupMenu(this.Activity, commentView.TapToRetryButton);
            popup.MenuInflater.Inflate(Resource.Menu.comment_retry_menu, popup.Menu);

            // Set retry and delete apart
            popup.MenuItemClick += (s, e) =>
            {
                // Delete removes the unsent comment through RemoveComment, which is separate from
                // DeleteComment in the context menu. Retry sends the same comment again.
                switch (e.Item.ItemId)
                {
                    case Resource.Id.comments_delete_comment:
                        viewModel.RemoveComment(commentVM);
                        break;
                    case Resource.Id.comments_retry_comment:
                        viewModel.SendComment(commentVM);
                        break;
                }
            };

            popup.Show();
        }

        void CommentViewModel_ShowBannerMessage(object sender, string message)
        {
            // Shows the view model's message as a banner.
            BannerManager.CreateBanner(message, 6500).Show();
        }
    }
}
