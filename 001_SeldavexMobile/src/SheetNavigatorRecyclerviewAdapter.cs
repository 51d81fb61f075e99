/*
 * Adapter that shows the collection's sheets as rows. While more pages can load, it adds a
 * trailing loader row whose attachment to the window starts the next page fetch.
 * PagedDataSourceViewModel supplies the count and items and calls back through the
 * IPagedViewAdapter methods. A full bind fills in the text and starts favourite and thumbnail
 * requests with the holder's token. Results arrive through the collection's observables and come
 * back as NotifyItemChanged payloads, which partial binds apply without refilling the row.
 * Disposing the adapter also disposes the view model and the collection.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile
{
	public class SheetNavigatorRecyclerViewAdapter : RecyclerView.Adapter, IPagedViewAdapter
	{
		public const int
		DataViewType = 1,
		LoaderViewType = 2;

		readonly bool isGallery;
		readonly PagedDataSourceViewModel<ISheetItem> pagedDataSourceViewModel;
		readonly SheetItemCollection collection;
		readonly SerialDisposable disposable = new SerialDisposable();
		/// <summary>
		/// Set while attached to a RecyclerView and null otherwise, in which case IsItemVisible
		/// returns false.
		/// </summary>
		GridLayoutManager gridLayoutManager;

		public SheetNavigatorRecyclerViewAdapter(SheetItemCollection sheetItemCollection, bool isGallery)
		{
			collection = sheetItemCollection;
			this.isGallery = isGallery;
			pagedDataSourceViewModel = new PagedDataSourceViewModel<ISheetItem>(collection, this);
			InitializeSubscriptions();
		}

		/// <summary>
		/// JNI constructor that leaves every field unset; ItemCount then returns 0 because the view
		/// model is null.
		/// </summary>
		public SheetNavigatorRecyclerViewAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// All three streams are observed on the main thread because their handlers call Notify
		/// methods.
		/// </summary>
		void InitializeSubscriptions()
		{
			var imageLoadSubscription = collection.ItemImageLoaded
				.ObserveOnMainThread()
				.Subscribe(HandleImageLoaded);

			var favoriteLoadSubscription = collection.ItemFavoriteStatusLoaded
				.ObserveOnMainThread()
			    .Subscribe(args => UpdateFavoriteStatus(args));

			var pageFetchSubscription = collection.PageFetchError
				.ObserveOnMainThread()
				.Subscribe(exception => HandlePageFetchError());

			disposable.Disposable = new CompositeDisposable { imageLoadSubscription, favoriteLoadSubscription, pageFetchSubscription };
		}

		public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
		{
			base.OnAttachedToRecyclerView(recyclerView);
			gridLayoutManager = (GridLayoutManager)recyclerView.GetLayoutManager();
		}

		public override void OnDetachedFromRecyclerView(RecyclerView recyclerView)
		{
			base.OnDetachedFromRecyclerView(recyclerView);
			gridLayoutManager = null;
		}

		void HandleImageLoaded(ItemImageLoadedEventArgs args)
		{
			if (args.Image != null)
			{
				// No holder will take an image for an off-screen row, so it is disposed here. A
				// visible row's image becomes a payload, and the holder takes ownership of it in
				// SetImage.
				if (!IsItemVisible(args.ItemIndex))
				{
					args.Image.Dispose();
					return;
				}

				NotifyItemChanged(args.ItemIndex, new ItemImageObject { Image = args.Image });
			}
		}

		/// <summary>
		/// The range is inclusive: with first 3 and last 8, index 8 is visible and 9 is not.
		/// </summary>
		bool IsItemVisible(int itemIndex) => gridLayoutManager != null &&
											  gridLayoutManager.FindFirstVisibleItemPosition() <= itemIndex &&
											  itemIndex <= gridLayoutManager.FindLastVisibleItemPosition();

		void UpdateFavoriteStatus(ItemFavoriteStatusLoadedEventArgs args)
		{
			// A null status means nothing is known yet, so the row is left unchanged.
			if (args.IsFavorite != null)
				NotifyItemChanged(args.ItemIndex, new ItemFavoriteStatusObject { IsFavorite = args.IsFavorite.Value });
		}

		/// <summary>
		/// Reads ItemCount when the error arrives; once the loader is no longer shown this equals
		/// Count, the position the footer row held.
		/// </summary>
		void HandlePageFetchError() => NotifyItemRemoved(ItemCount);

		public override int ItemCount
		{
			get
			{
				if (pagedDataSourceViewModel == null) return 0;
				// For example, 20 items with the loader shown give 21 rows, with the footer at
				// position 20.
				return pagedDataSourceViewModel.Count + (pagedDataSourceViewModel.ShowLoadingView ? 1 : 0);
			}
		}

		/// <summary>
		/// The footer position gets the loader type only while the loader is shown.
		/// </summary>
		public override int GetItemViewType(int position) => IsPositionFooter(position) && pagedDataSourceViewModel.ShowLoadingView ? LoaderViewType : DataViewType;

		bool IsPositionFooter(int position) => position == pagedDataSourceViewModel.Count;

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => viewType == DataViewType
			? ItemViewHolder.CreateItemViewHolder(parent, OnClick, isGallery) as RecyclerView.ViewHolder
			: LoaderViewHolder.CreateLoaderViewHolder(parent);

		/// <summary>
		/// Left empty because overriding the payload overload means RecyclerView calls that one for
		/// every bind.
		/// </summary>
		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int itemIndex) { }

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int itemIndex, IList<Java.Lang.Object> payloads)
		{
			// Loader rows need no binding.
			switch (holder.ItemViewType)
			{
			case DataViewType:
				BindDataViewHolder(holder, itemIndex, payloads);
				break;
			}
		}

		public override void OnViewAttachedToWindow(Java.Lang.Object holder)
		{
			var viewHolder = holder as RecyclerView.ViewHolder;
			if (viewHolder == null) return;

			switch (viewHolder.ItemViewType)
			{
			case LoaderViewType:
				// Each time the loader row is attached, the next page is requested.
				pagedDataSourceViewModel.FetchNextPage();
				break;
			}
		}

		void BindDataViewHolder(RecyclerView.ViewHolder holder, int itemIndex, IList<Java.Lang.Object> payloads)
		{
			// Empty payloads mean a full bind; non-empty ones carry image or favourite
			// updates.
			if (payloads == null || payloads.Count == 0)
			{
				// A null item hides the row but keeps its space in the grid.
				ISheetItem sheet = pagedDataSourceViewModel.GetItem(itemIndex);

				var viewHolder = holder as ItemViewHolder;

				viewHolder.SetVisible(sheet != null);

				if (sheet != null && viewHolder != null)
				{
					viewHolder.SheetNameTextView.Text = sheet.Name;

					if (isGallery)
					{
						viewHolder.SheetDescriptionTextView.Text = sheet.Description;
					}
					else
					{
						viewHolder.OwnerTextView.Text = Strings.OwnerLabel(sheet.OwnerName);
						viewHolder.ModifiedDataTextView.Text = Strings.ModifiedLabel(sheet.UpdatedAt, DateTemplate.ShortDate);
						viewHolder.ProjectTextView.Text = Strings.ProjectLabel(sheet.ProjectName);

						// The closure captures itemIndex from this bind, and the holder's serial
						// subscription drops the old closure on rebind.
						viewHolder.RegisterFavoriteButtonClick((isFavorite, cancellationToken) =>
						{
							collection.SetItemFavoriteStatus(itemIndex, isFavorite, cancellationToken);
						});
						
						viewHolder.FavoriteStatusView.IsFavorite = collection.LayoutAttributes.SupportsSheetImages;
						// The token ties this request to the current binding, so Recycle cancels
						// it.
						collection.RequestItemFavoriteStatus(itemIndex, viewHolder.CancellationToken);
					}

					viewHolder.SetImageFrame(sheet.IsWorkbook);
					// The placeholder shows until a loaded image arrives as a payload.
					viewHolder.SetImage(Resource.Drawable.empty_viz);
					viewHolder.SheetImageCacheUpdatedDisposable.Disposable = collection.SubscribeToItemImageCacheUpdates(sheet, itemIndex, ignoreCurrentCacheData: true);
					// The holder's token cancels both the queued task and the request when the row
					// is recycled.
					Task.Run(() => collection.RequestItemThumbnailImage(itemIndex, viewHolder.CancellationToken), viewHolder.CancellationToken);
				}
			}
			else
			{
				// Payloads are applied in order, so a later payload of the same kind overrides an
				// earlier one.
				foreach (var item in payloads)
				{
					var itemImageHolder = item as ItemImageObject;
					if (itemImageHolder != null)
					{
						var viewHolder = holder as ItemViewHolder;
						// A holder of another type ends the whole batch.
						if (viewHolder == null) break;

						viewHolder.SetImage(itemImageHolder.Image);
						// Every recognised payload in the batch is applied in order.
						continue;
					}

					var itemFavoriteObject = item as ItemFavoriteStatusObject;
					if (itemFavoriteObject != null)
					{
						var viewHolder = holder as ItemViewHolder;
						if (viewHolder == null) break;

						viewHolder.FavoriteStatusView.IsFavorite = itemFavoriteObject.IsFavorite;
						continue;
					}
				}
			}
		}

		public override void OnViewRecycled(Java.Lang.Object holder)
		{
			base.OnViewRecycled(holder);

			var viewHolder = holder as ItemViewHolder;
			// Only data rows hold subscriptions and images to release.
			viewHolder?.Recycle();
		}

		/// <summary>
		/// Payload wrappers derive from Java.Lang.Object so they can travel through RecyclerView's
		/// payload list.
		/// </summary>
		sealed class ItemImageObject : Java.Lang.Object
		{
			public IImage Image { get; set; }
		}

		sealed class ItemFavoriteStatusObject : Java.Lang.Object
		{
			public bool IsFavorite { get; set; }
		}

		public void OnClick(int position)
		{
			collection.SelectItem(position);
		}

		public void NotifyError(Exception exception)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes the view model, then the collection, then the adapter's own
				// subscriptions.
				pagedDataSourceViewModel.Dispose();
				collection.Dispose();
				disposable.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// These explicit interface members let the view model trigger the base Notify calls.
		/// </summary>
		void IPagedViewAdapter.NotifyDataSetChanged() => base.NotifyDataSetChanged();

		void IPagedViewAdapter.NotifyItemRangeChanged(int positionStart, int itemCount) => base.NotifyItemRangeChanged(positionStart, itemCount);

		void IPagedViewAdapter.NotifyItemRemoved(int position) => base.NotifyItemRemoved(position);

		void IPagedViewAdapter.NotifyItemRangeRemoved(int positionStart, int itemCount) => base.NotifyItemRangeRemoved(positionStart, itemCount);
	}
}
