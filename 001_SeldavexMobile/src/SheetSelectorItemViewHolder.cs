/*
 * Holds the views for one sheet row: its name text and its favorite status view. A row click
 * reports the holder's current adapter position to the supplied listener. Favorite taps go through
 * a SerialDisposable, so each call to RegisterFavoriteButtonClick replaces the subscription left
 * by the previous bind.
 */
using System;
using Android.Views;
using Android.Widget;
using System.Reactive.Disposables;
using System.Threading;

namespace Seldavex.Mobile
{
    public class SheetSelectorItemViewHolder : BaseViewHolder
    {
        public readonly TextView SheetNameTextView;
        public readonly FavoriteStatusView FavoriteStatusView;

        public static SheetSelectorItemViewHolder CreateItemViewHolder(ViewGroup parent, Action<int> clickListener)
        {
            var inflater = LayoutInflater.From (parent.Context);
            var itemView = inflater.Inflate (Resource.Layout.sheet_selector_item, parent, false);
            return new SheetSelectorItemViewHolder (itemView, clickListener);
        }

        /// <summary>
        /// Assigning a new Disposable disposes the old one. When a holder is recycled for another
        /// item, it therefore only triggers the action of the item it is currently bound to.
        /// </summary>
        private readonly SerialDisposable favoriteEventSubscription = new SerialDisposable();

        public SheetSelectorItemViewHolder(View view, Action<int> clickListener) : base(view)
        {
            this.SheetNameTextView = view.FindViewById<TextView>(Resource.Id.sheet_selector_item_sheet_name);
            this.FavoriteStatusView = view.FindViewById<FavoriteStatusView>(Resource.Id.sheet_selector_item_favoriteStatusView);
            // AdapterPosition is read when the click happens, not when the row is bound, so it
            // reflects moves since binding.
            view.Click += (sender, e) => clickListener(this.AdapterPosition);
        }

        public void RegisterFavoriteButtonClick(Action<bool, CancellationToken> setItemFavoriteAction)
        {
            favoriteEventSubscription.Disposable = this.FavoriteStatusView.FavoriteButtonTapped.Subscribe(isFavorite =>
            {
                // The spinner is switched on before the action runs. The holder's
                // CancellationToken is passed along so the action can be cancelled with the
                // holder.
                this.FavoriteStatusView.Loading = true;
                setItemFavoriteAction(isFavorite, CancellationToken);
            });
        }
    }
}
