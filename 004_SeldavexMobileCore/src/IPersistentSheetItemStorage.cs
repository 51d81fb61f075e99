/*
 * Loads and saves whole lists of sheet items asynchronously; both calls take the same optional
 * childId, which defaults to null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    public interface IPersistentSheetItemStorage
    {
        Task<IReadOnlyList<Domain.ISheetItem>> GetSheetItems(CancellationToken cancellationToken, string childId = null);
        Task SaveSheetItems(IReadOnlyList<Domain.ISheetItem> sheetItems, CancellationToken cancellationToken, string childId = null);
    }
}
