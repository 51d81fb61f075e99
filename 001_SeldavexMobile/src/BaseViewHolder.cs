/*
 * Base holder for recycler rows that gives each bound row its own cancellation token and can hide
 * a row without giving up its space in the layout.
 */
using System;
using System.Threading;
using Android.Support.V7.Widget;
using Android.Views;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
	public class BaseViewHolder : RecyclerView.ViewHolder
	{
		CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

		public CancellationToken CancellationToken => cancellationTokenSource.Token;

		public BaseViewHolder(View itemView) : base(itemView)
		{

		}

		/// <summary>
		/// Cancels work started under the previous binding, then swaps in a fresh source so later
		/// tokens start uncancelled; an AggregateException from a cancellation callback is reported
		/// rather than rethrown.
		/// </summary>
		protected void ResetCancellation()
		{
			try
			{
				cancellationTokenSource.Cancel();
			}
			catch (AggregateException aggregateException)
			{
				Analytics.Instance.Report(aggregateException);
			}

			cancellationTokenSource = new CancellationTokenSource();
		}

		public void SetVisible(bool visible)
		{
			ItemView.Visibility = visible ? ViewStates.Visible : ViewStates.Invisible;
		}
	}
}
