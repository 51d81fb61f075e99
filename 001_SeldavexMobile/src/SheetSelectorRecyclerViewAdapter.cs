/*
 * Provides the list adapters behind the sheet selector. EndlessSheetItemRecyclerViewAdapter pages
 * a SheetItemCollection through PagedDataSourceViewModel and adds a loader row after the last
 * item. When that row is attached, it fetches the next page. Loaded favorite states come back as
 * partial-bind payloads. SheetSelectorRecyclerViewAdapter adds the row layout and a selection
 * highlight. It tracks selectedItemIndex, changes it on row clicks and on the collection's
 * ItemSelected events, and rebinds both the old and new rows. Full binds register favorite taps
 * and request each row's status. Payload binds only set IsFavorite.
 */
using System;
using System.Collections.Generic;

using Android.Views;
using System.Reactive.Disposables;
using Android.Support.V7.Widget;

using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class SheetSelectorRecyclerViewAdapter : EndlessSheetItemRecyclerViewAdapter
    {
        private IDisposable itemUpdatedSubscription = Disposable.Empty;
        /// <summary>
        /// Starts at 0, so the first row is highlighted when the selected item is not a Sheet.
        /// </summary>
        private int selectedItemIndex;

        public SheetSelectorRecyclerViewAdapter(SheetItemCollection collection, ISheetItem selectedItem)
            : base(collection)
        {
            if (selectedItem is Sheet sheet)
            {
                selectedItemIndex = GetIndexForSheet(sheet);
            }

            // A selection that reaches the collection from anywhere moves the highlight. That
            // includes the one OnClick makes through SelectItem.
            itemUpdatedSubscription = this.Collection.ItemSelected
                                           .ObserveOnMainThread()
                                           .Subscribe(sheetItem => UpdateSelectedItemIndex(sheetItem.SelectedIndex));
        }

        protected override RecyclerView.ViewHolder CreateItemViewHolder(ViewGroup parent)
        {
            return SheetSelectorItemViewHolder.CreateItemViewHolder(parent, OnClick);
        }

        protected override void BindItemViewHolder (RecyclerView.ViewHolder holder, int itemIndex, IList<Java.Lang.Object> payloads)
        {
            // An empty payload list means a full bind. A non-empty one comes from
            // NotifyItemChanged with an ItemFavoriteStatusObject and only patches the favorite
            // state.
            if (payloads == null || payloads.Count == 0)
            {
                var item = this.PagedDataSourceViewModel.GetItem(itemIndex);
                if (!(holder is SheetSelectorItemViewHolder viewHolder))
                {
                    throw new ArgumentNullException(nameof(holder));
                }

                // A null item hides the row, and the rest of the binding is skipped.
                viewHolder.SetVisible(item != null);

                if (item != null)
                {
                    var resId = itemIndex == selectedItemIndex ? Resource.Drawable.selected_view_bg : Resource.Drawable.normal_view_bg;
                    viewHolder.ItemView.SetBackgroundResource(resId);
                    viewHolder.SheetNameTextView.SetText(item.Name, global::Android.Widget.TextView.BufferType.Normal);
                    // itemIndex is captured at bind time. A rebind replaces this callback through
                    // the holder's SerialDisposable, so a recycled row never writes to its old
                    // index.
                    viewHolder.RegisterFavoriteButtonClick((isFavorite, cancellationToken) => Collection.SetItemFavoriteStatus(itemIndex, isFavorite, cancellationToken));
                    // The status arrives later through ItemFavoriteStatusLoaded and returns here
                    // as a payload bind.
                    Collection.RequestItemFavoriteStatus(itemIndex, viewHolder.CancellationToken);
                }
            }
            else
            {
                foreach (var payload in payloads)
                {
                    if (payload is ItemFavoriteStatusObject favoriteStatus)
                    {
                        if (!(holder is SheetSelectorItemViewHolder favoriteViewHolder))
                        {
                            break;
                        }

                        favoriteViewHolder.FavoriteStatusView.IsFavorite = favoriteStatus.IsFavorite;
                        // Only the first favorite payload is applied. Any other payloads in the
                        // list are ignored.
                        return;
                    }
                }
            }
        }

        private void OnClick (int position)
        {
            // Tapping the row that is already selected does nothing, so the collection is not
            // asked to select the same item again.
            if (position == selectedItemIndex)
                return;

            // The highlight moves before the collection is told. If ItemSelected then reports the
            // same index, UpdateSelectedItemIndex runs again with that value.
            UpdateSelectedItemIndex (position);
            this.Collection.SelectItem (position);
        }

        private void UpdateSelectedItemIndex (int newSelectedItemIndex)
        {
            // Both rows are marked changed before the field is updated. RecyclerView rebinds them
            // on a later layout pass, so both read the new selectedItemIndex.
            NotifyItemChanged (selectedItemIndex);
            NotifyItemChanged (newSelectedItemIndex);
            selectedItemIndex = newSelectedItemIndex;
        }

        private int GetIndexForSheet (Sheet sheet)
        {
            // Converts Sheet.Index to a row position. For example, Index 3 gives row 2, and both
            // Index 1 and Index 0 give row 0.
            return sheet.Index == 0 ? 0 : sheet.Index - 1;
        }

        protected override void Dispose (bool disposing)
        {
            itemUpdatedSubscription.Dispose ();

            base.Dispose (disposing);
        }
    }

    /// <summary>
    /// Subclasses supply row creation and binding. This base class owns paging, the loader footer,
    /// favorite-status payloads and teardown.
    /// </summary>
    public abstract class EndlessSheetItemRecyclerViewAdapter : RecyclerView.Adapter, IPagedViewAdapter
    {
        /// <summary>
        /// Wraps the favorite flag as a Java.Lang.Object so it can travel in the payload list of
        /// NotifyItemChanged.
        /// </summary>
        public sealed class ItemFavoriteStatusObject : Java.Lang.Object
        {
            public bool IsFavorite { get; set; }
        }

        public const int DataViewType = 1;
        public const int LoaderViewType = 2;

        protected readonly PagedDataSourceViewModel<ISheetItem> PagedDataSourceViewModel;
        protected readonly SheetItemCollection Collection;
        private readonly SerialDisposable disposable = new SerialDisposable();

        public EndlessSheetItemRecyclerViewAdapter(SheetItemCollection collection)
        {
            if(collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            this.Collection = collection;
            // Passes itself as IPagedViewAdapter so the view model can drive the adapter's notify
            // methods when pages load or shrink.
            this.PagedDataSourceViewModel = new PagedDataSourceViewModel<ISheetItem>(this.Collection, this);

            InitializeSubscriptions();
        }

        private void InitializeSubscriptions()
        {
            var favoriteStatusLoadedSubscription = Collection.ItemFavoriteStatusLoaded
                                                             .ObserveOnMainThread()
                                                             .Subscribe(args => UpdateFavoriteStatus(args));
            var pageFetchErrorSubscription = Collection.PageFetchError
                                                       .ObserveOnMainThread()
                                                       .Subscribe(exception => HandlePageFetchError());
            // Both subscriptions sit in one CompositeDisposable inside the SerialDisposable, so a
            // single Dispose call in Dispose ends them together.
            disposable.Disposable = new CompositeDisposable(favoriteStatusLoadedSubscription, pageFetchErrorSubscription);
        }

        private void UpdateFavoriteStatus (ItemFavoriteStatusLoadedEventArgs args)
        {
            // A null IsFavorite sends no notification, so the row keeps whatever state it last
            // showed.
            if (args.IsFavorite.HasValue)
            {
                NotifyItemChanged(args.ItemIndex, new ItemFavoriteStatusObject
                {
                    IsFavorite = args.IsFavorite.Value,
                });
            }
        }

        private void HandlePageFetchError()
        {
            NotifyItemRemoved(ItemCount);
        }

        public override int ItemCount
        {
            get
            {
                if (this.PagedDataSourceViewModel == null)
                {
                    return 0;
                }

                // Adds one footer row while loading is shown. For example, 20 items plus the
                // loader give 21 rows, with the loader at position 20.
                return this.PagedDataSourceViewModel.Count + (this.PagedDataSourceViewModel.ShowLoadingView ? 1 : 0);
            }
        }

        public override int GetItemViewType(int position)
        {
            // Position equals Count only for the footer row. The ShowLoadingView check keeps
            // position Count as a data type when there is no footer.
            if (IsPositionFooter(position) && this.PagedDataSourceViewModel.ShowLoadingView)
            {
                return LoaderViewType;
            }

            return DataViewType;
        }

        private bool IsPositionFooter(int position)
        {
            return position == this.PagedDataSourceViewModel.Count;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;

            if (viewType == DataViewType)
            {
                viewHolder = CreateItemViewHolder(parent);
            }
            else
            {
                viewHolder = LoaderViewHolder.CreateLoaderViewHolder(parent);
            }

            return viewHolder;
        }

        /// <summary>
        /// Left empty because the adapter overrides the payload overload, and all binding happens
        /// there.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int itemIndex)
        {
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int itemIndex, IList<Java.Lang.Object> payloads)
        {
            switch (holder.ItemViewType)
            {
                case DataViewType:
                    BindItemViewHolder(holder, itemIndex, payloads);
                    break;

                case LoaderViewType:
                    ((holder as BaseViewHolder)).SetVisible(itemIndex != 0);
                    break;
            }
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            var viewHolder = holder as RecyclerView.ViewHolder;
            if (viewHolder == null)
            {
                return;
            }

            var viewType = viewHolder.ItemViewType;
            switch (viewType)
            {
                case LoaderViewType:
                    // Fetching is driven by scrolling: the next page is requested whenever the
                    // loader row comes into view.
                    this.PagedDataSourceViewModel.FetchNextPage();
                    break;
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            base.OnViewRecycled(holder);

            // Only holders that are ItemViewHolder instances get Recycle called.
            if (holder is ItemViewHolder itemViewHolder)
            {
                itemViewHolder.Recycle();
            }
        }

        public void NotifyError(Exception exception)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The collection passed to the constructor is disposed along with the adapter, so it
            // must not be used after the adapter is disposed.
            if (disposing)
            {
                PagedDataSourceViewModel.Dispose();
                Collection.Dispose();
                disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// These explicit interface members let PagedDataSourceViewModel reach
        /// RecyclerView.Adapter's notify methods through IPagedViewAdapter.
        /// </summary>
        void IPagedViewAdapter.NotifyDataSetChanged()
        {
            this.NotifyDataSetChanged();
        }

        void IPagedViewAdapter.NotifyItemRangeChanged(int positionStart, int itemCount)
        {
            this.NotifyItemRangeChanged(positionStart, itemCount);
        }

        void IPagedViewAdapter.NotifyItemRemoved(int position)
        {
            this.NotifyItemRemoved(position);
        }

        void IPagedViewAdapter.NotifyItemRangeRemoved(int positionStart, int itemCount)
        {
            this.NotifyItemRangeRemoved(positionStart, itemCount);
        }

        protected abstract RecyclerView.ViewHolder CreateItemViewHolder(ViewGroup parent);

        protected abstract void BindItemViewHolder(RecyclerView.ViewHolder holder, int itemIndex, IList<Java.Lang.Object> payloads);
    }
}
