/*
 * Describes a view model for one sheet item's image: its page and item index, image and error
 * info, loading and refresh, and navigation to interactive or offline views. ImageLoaded and
 * CanRefreshChanged are its events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
	public interface IImageViewModel : IDisposable
	{
		int PageIndex { get; }
		int ItemIndex { get; }
		SheetItemCollection SheetItemCollection { get; }
        ISheetItem SheetItem { get; }
        ErrorDisplayInfo ErrorDisplayInfo { get; }
        IImage Image { get; }
        CancellationToken CancellationToken { get; }

        event Action<int, IImage, int, IImage> ImageLoaded;
        event Action<bool> CanRefreshChanged;
        bool DisplaysGallery { get; }
		bool SupportsOffline { get; }
        /// <summary>
        /// Settable by callers, and CanRefreshChanged carries a bool for changes to this flag.
        /// </summary>
        bool CanRefresh { get; set; }

        ISheetItem GetSheetItem();
        void BeginDisplayingImage();
		void EndDisplayingImage();
		Task SetItemIndex(int index);
		Task LoadImage();
		void NavigateToInteractiveView(IViewTransitionContext context);
		void NavigateToOffline(IViewTransitionContext context);
		void Refresh();
	}
}
