/*
 * Feeds a RecyclerView with only the enabled menu items, so position n maps to the n-th enabled
 * item in list order. Binding stamps each row view with its item's Id and registers this adapter
 * as the click listener; OnClick finds the item by that Id, runs its action and then raises
 * ItemSelected. Items with an InitializeAsync delegate show a spinner and stay disabled until it
 * completes, and the holder's token lets a rebind abandon a running initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
    public class CustomMenuAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        IList<CustomMenuItem> menuItems;

        public event Action ItemSelected;

        public CustomMenuAdapter(IList<CustomMenuItem> menuItems)
        {
            if(menuItems == null)
            {
                throw new ArgumentNullException(nameof(menuItems));
            }
            this.menuItems = menuItems;
        }

        /// <summary>
        /// Recounted on every call. Example: items A enabled, B disabled, C enabled give a count of
        /// 2, and position 1 resolves to C.
        /// </summary>
        public override int ItemCount => menuItems.Count(item => item.IsEnabled);

        public void SetEnabled(int id, bool shouldEnable)
        {
            // An unknown id changes nothing; the flag only affects the list when the adapter next
            // counts and binds rows.
            var item = menuItems.FirstOrDefault(i => i.Id == id);
            if(item != null)
            {
                item.IsEnabled = shouldEnable;
            }
        }

        CustomMenuItem GetNthEnabledItem(int n)
        {
            if(n < 0 || n >= ItemCount)
            {
                return null;
            }
            return menuItems.Where(item => item.IsEnabled).ElementAt(n);
        }

        public void OnClick(View view)
        {
            // ItemSelected is raised even when no item matches the view's Id.
            var selectedItem = menuItems.FirstOrDefault(item => item.Id == view.Id);
            selectedItem?.OnMenuItemSelected();
            ItemSelected?.Invoke();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = GetNthEnabledItem(position);
            if(item == null)
            {
                return;
            }
            var viewHolder = holder as CustomMenuItemViewHolder;
            if(viewHolder == null)
            {
                throw new ArgumentNullException(nameof(holder));
            }

            // Cancels any initialization still running for the item this recycled holder showed
            // before.
            viewHolder.ResetCancellation();

            viewHolder.ItemNameTextView.Text = item.Caption;
            viewHolder.ItemView.ContentDescription = item.AccessibilityId;

            viewHolder.ItemView.Id = item.Id;
            viewHolder.ItemView.SetOnClickListener(this);

            // Clears a spinner left by an earlier binding; InitializeAsync turns it back on when
            // needed.
            SetLoadingState(viewHolder, false);
            if(item.InitializeAsync != null)
            {
                InitializeAsync(item, viewHolder);
            }
        }

        async void InitializeAsync(CustomMenuItem menuItem, CustomMenuItemViewHolder viewHolder)
        {
            // Read before awaiting so a ResetCancellation during the wait shows up on this
            // captured token. On success the caption is reread and the row enabled; on failure the
            // row stays disabled and the spinner is hidden.
            var cancellationToken = viewHolder.CancellationToken;
            SetLoadingState(viewHolder, true);
            SetEnabled(viewHolder, false);
            try
            {
                await menuItem.InitializeAsync(cancellationToken);
                viewHolder.ItemNameTextView.Text = menuItem.Caption;
                SetEnabled(viewHolder, true);
            }
            catch(OperationCanceledException)
            {
                // A cancellation whose token was not cancelled falls through and hides the spinner
                // like any other failure.
                if(cancellationToken.IsCancellationRequested)
                {
                    // ignore a cancellation caused by the ViewHolder being re-initialized
                    return;
                }
            }
            catch(Exception ex)
            {
                Log.Warn(this, $"{menuItem.Caption}: {ex}");
            }
            SetLoadingState(viewHolder, false);
        }

        static void SetLoadingState(CustomMenuItemViewHolder viewHolder, bool loading)
        {
            // Invisible rather than Gone keeps the spinner's space in the row layout.
            viewHolder.LoadingSpinner.Visibility = loading ? ViewStates.Visible : ViewStates.Invisible;
        }

        static void SetEnabled(CustomMenuItemViewHolder viewHolder, bool enabled)
        {
            viewHolder.ItemNameTextView.Enabled = enabled;
            viewHolder.ItemView.Enabled = enabled;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return CustomMenuItemViewHolder.CreateItemViewHolder(parent);
        }
    }
}
