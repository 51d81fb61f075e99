/*
 * Describes a preview over a SheetItemCollection with a current item that ChangeCurrentItem moves
 * and SheetItemChanged reports. It also exposes capabilities and handlers for interact and
 * offline-load commands.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
	public interface IPreviewViewModel
	{
		SheetItemCollection SheetItemCollection { get; }
        int CurrentItemIndex { get; }
        ISheetItem CurrentItem { get; }

        /// <summary>
        /// Carries an int and the ISheetItem, the same pair given by CurrentItemIndex and
        /// CurrentItem.
        /// </summary>
        event Action<int, ISheetItem> SheetItemChanged;

        void ChangeCurrentItem(int index);

        Task MarkCurrentItemAsRecentlyViewed(CancellationToken cancellationToken);

        InteractiveViewCapabilities InteractiveViewCapabilities { get; }
        ICommandHandler<InteractCommand> InteractCommandHandler { get; }
        ICommandHandler<LoadOfflineCommand> LoadOfflineCommandHandler { get; }
    }
}
