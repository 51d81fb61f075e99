/*
 * Holds the views of one sheet row, showing either a description in gallery mode or owner, date
 * and project lines otherwise. Three SerialDisposable fields track the current thumbnail image,
 * the favourite-button subscription and the image-cache subscription. Assigning a new value to one
 * of them disposes the old one. Recycle clears all three and cancels the base token, so a reused
 * holder carries nothing from its previous item. A tap on the row reports the holder's adapter
 * position to the supplied callback.
 */
using System;
using System.Reactive.Disposables;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile
{
	public class ItemViewHolder : BaseViewHolder
	{
		public readonly TextView SheetNameTextView;

		public readonly TextView OwnerTextView;
		public readonly TextView ModifiedDataTextView;

		public readonly TextView ProjectTextView;
		public readonly TextView SheetDescriptionTextView;

		/// <summary>
		/// Replacing the value disposes the previous subscription, so rebinding never stacks
		/// favourite handlers.
		/// </summary>
		readonly SerialDisposable favoriteEventSubscription = new SerialDisposable();
		/// <summary>
		/// Owns the loaded thumbnail so that it is disposed when replaced or when the row is
		/// recycled.
		/// </summary>
		readonly SerialDisposable currentDisposableImage = new SerialDisposable();

		public readonly FavoriteStatusView FavoriteStatusView;

		/// <summary>
		/// Public so the adapter can assign the cache-update subscription made during a full bind.
		/// </summary>
		public SerialDisposable SheetImageCacheUpdatedDisposable = new SerialDisposable();

		readonly ImageView thumbnailImageView;

		public ItemViewHolder(View view, Action<int> clickListener, bool isGallery) : base(view)
		{
			SheetNameTextView = view.FindViewById<TextView>(Resource.Id.sheet_navigator_item_sheet_name);
			SheetDescriptionTextView = view.FindViewById<TextView>(Resource.Id.sheet_navigator_item_sheet_description);
			OwnerTextView = view.FindViewById<TextView>(Resource.Id.sheet_navigator_item_sheet_owner);
			ModifiedDataTextView = view.FindViewById<TextView>(Resource.Id.sheet_navigator_item_modified_date);
			ProjectTextView = view.FindViewById<TextView>(Resource.Id.sheet_navigator_item_project);
			thumbnailImageView = view.FindViewById<ImageView>(Resource.Id.sheet_navigator_item_thumbnail);
			FavoriteStatusView = view.FindViewById<FavoriteStatusView>(Resource.Id.sheet_navigator_item_favoriteStatusView);

			InitializeViewVisibility(isGallery);

			// AdapterPosition is read when the tap happens, not when the holder is built, so it
			// follows the holder across rebinds.
			view.Click += (sender, e) => clickListener(AdapterPosition);
		}

		public static ItemViewHolder CreateItemViewHolder(ViewGroup parent, Action<int> clickListener, bool isGallery=false)
		{
			// attachToRoot is false because RecyclerView adds the row to the parent itself.
			return new ItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.sheet_navigator_item, parent, false), clickListener, isGallery);
		}

		public void SetImage(int resId)
		{
			thumbnailImageView.SetImageResource(resId);
			// A resource image owns nothing, so an empty disposable takes the slot and disposes
			// any earlier IImage.
			currentDisposableImage.Disposable = Disposable.Empty;
		}

		public void SetImage(IImage image)
		{
			// Clears the old bitmap before loading so a stale thumbnail is not shown while the new
			// one loads.
			thumbnailImageView.SetImageBitmap((Bitmap)null);
			image.LoadIntoView(thumbnailImageView);
			// The holder takes ownership of the image here.
			currentDisposableImage.Disposable = image;
		}

		public void SetImageFrame(bool isWorkbook)
		{
			if (isWorkbook)
			{
				thumbnailImageView.SetBackgroundResource(Resource.Drawable.workbook_background);
			}
			else
			{
				thumbnailImageView.SetBackgroundResource(Resource.Drawable.sheet_background);
			}
		}

		/// <summary>
		/// The action gets this binding's token, so recycling the row cancels its pending favourite
		/// change.
		/// </summary>
		public void RegisterFavoriteButtonClick(Action<bool, System.Threading.CancellationToken> setItemFavoriteAction)
		{
			favoriteEventSubscription.Disposable = FavoriteStatusView.FavoriteButtonTapped
			                            .Subscribe(isFavorite =>
			                            {
											// The loading state is set before the action runs, and
											// Recycle turns it off again.
											FavoriteStatusView.Loading = true;
											setItemFavoriteAction(isFavorite, CancellationToken);
			                            });
		}

		public void Recycle()
		{
			// Cancels first, so in-flight requests for the old item stop before the views are
			// reset.
			ResetCancellation();
			FavoriteStatusView.IsFavorite = false;
			FavoriteStatusView.Loading = false;
			favoriteEventSubscription.Disposable = null;
			SheetImageCacheUpdatedDisposable.Disposable = null;
			currentDisposableImage.Disposable = null;
			thumbnailImageView.SetImageBitmap((Bitmap)null);
		}

		void InitializeViewVisibility(bool isGallery) 
		{
			// Gallery rows show only the description, and list rows show only owner, date and
			// project.
			ViewStates descriptionViewState = isGallery ? ViewStates.Visible : ViewStates.Gone;
			ViewStates infoViewState = isGallery ? ViewStates.Gone : ViewStates.Visible;

			SheetDescriptionTextView.Visibility = descriptionViewState;

			OwnerTextView.Visibility = infoViewState;
			ModifiedDataTextView.Visibility = infoViewState;
			ModifiedDataTextView.Visibility = infoViewState;
			ProjectTextView.Visibility = infoViewState;
		}
	}
}
