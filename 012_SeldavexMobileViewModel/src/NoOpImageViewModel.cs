using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    public class NoOpImageViewModel : IImageViewModel
    {
        public int PageIndex => 0;
        public int ItemIndex => 0;
        public SheetItemCollection SheetItemCollection { get; }
        /// <summary>
        /// A new empty Sheet is created on every read, as in GetSheetItem, so two reads never
        /// return the same instance.
        /// </summary>
        public ISheetItem SheetItem => new Sheet(null);
        public ErrorDisplayInfo ErrorDisplayInfo { get; }
        public IImage Image { get; }
        public bool DisplaysGallery => true;
        public bool SupportsOffline => false;
        public CancellationToken CancellationToken { get; }
        /// <summary>
        /// Stored but never acted on; setting it does not raise CanRefreshChanged.
        /// </summary>
        public bool CanRefresh { get; set; }

        public event Action<int, IImage, int, IImage> ImageLoaded;
        public event Action<bool> CanRefreshChanged;

        public ISheetItem GetSheetItem()
        {
            return new Sheet(null);
        }
        
        public void BeginDisplayingImage()
        {
        }

        public void EndDisplayingImage()
        {
        }

        public Task SetItemIndex(int index)
        {
            return Task.FromResult(0);
        }

        public Task LoadImage()
        {
            return Task.FromResult(0);
        }

        public void NavigateToInteractiveView(IViewTransitionContext context)
        {
        }

        public void NavigateToOffline(IViewTransitionContext context)
        {
        }

        public void Refresh()
        {
        }

        public void Dispose()
        {
        }
    }
}
