/*
 * Recycler view holder that carries a cancellation token for work tied to the row it currently
 * shows.
 */
using System;
using System.Threading;
using Android.Runtime;
using Android.Views;
using GalaSoft.MvvmLight.Helpers;

namespace Seldavex.Mobile
{
	public class UserViewHolder : CachingViewHolder
	{
		public CancellationToken CancellationToken
		{
			get { return cancellationTokenSource.Token; }
		}

		private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

		public UserViewHolder(View itemView) : base(itemView)
		{
		}

		public UserViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public void ResetCancellation()
		{
			// Cancelling the old source signals any work started with the previous token; the new
			// source then hands out an uncancelled token for the next binding.
			cancellationTokenSource.Cancel();
			cancellationTokenSource = new CancellationTokenSource();
		}
	}
}
