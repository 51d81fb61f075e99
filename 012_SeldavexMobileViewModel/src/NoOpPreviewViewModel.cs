using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    public class NoOpPreviewViewModel : IPreviewViewModel
    {
        public NoOpPreviewViewModel()
        {
        }

        public SheetItemCollection SheetItemCollection { get; }

        public int CurrentItemIndex => 0;

        public ISheetItem CurrentItem => new Sheet(null);

        /// <summary>
        /// This and the two handler properties below are never assigned here, so they keep their
        /// default values.
        /// </summary>
        public InteractiveViewCapabilities InteractiveViewCapabilities { get; private set; }

        public ICommandHandler<InteractCommand> InteractCommandHandler { get; private set; }

        public ICommandHandler<LoadOfflineCommand> LoadOfflineCommandHandler { get; private set; }

        public event Action<int, ISheetItem> SheetItemChanged;

        public void ChangeCurrentItem(int index)
        {
        }

        public Task MarkCurrentItemAsRecentlyViewed(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
