/*
 * A favourite-toggle menu entry backed by an interactive view model. Its async initialiser reads
 * the favourite status and sets the caption to the add or remove text to match. Selecting the item
 * asks the view model to set the opposite of the cached status and logs any failure other than
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.ViewModel;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
	public class CustomFavoriteMenuItem : CustomMenuItem
	{
		private readonly IInteractiveViewModel vm;
		private bool isFavorited;

		public CustomFavoriteMenuItem(IInteractiveViewModel vm) : base(2131558428, "buttonToggleFavoriteSheetViewerNavigationBarId", true)
		{
			this.vm = vm;

			Caption = GetCaption();

			InitializeAsync = UpdateFavoriteStatusAsync;

			OnMenuItemSelected = BeginToggleFavoriteStatus;

			IsEnabled = true;
		}

		private async Task UpdateFavoriteStatusAsync(CancellationToken cancellationToken)
		{
			// With ConfigureAwait(false), the caption may be set on a thread other than the
			// caller's.
			isFavorited = await vm.GetFavoriteStatus(cancellationToken).ConfigureAwait(false);
			Caption = GetCaption();
		}

		private async void BeginToggleFavoriteStatus()
		{
			try
			{
				// Only the view model is updated here; isFavorited and Caption change only when
				// UpdateFavoriteStatusAsync runs again.
				await vm.SetFavoriteStatus(!isFavorited, CancellationToken.None);
			}
			catch (OperationCanceledException)
			{

			}
			catch (Exception ex)
			{
				Log.Warn(this, $"BeginToggleFavoriteStatus: {ex}");
			}
		}

		private string GetCaption()
		{
			if (!isFavorited)
			{
				return Resources.Strings.AddFavorite;
			}

			return Resources.Strings.RemoveFavorite;
		}
	}
}
