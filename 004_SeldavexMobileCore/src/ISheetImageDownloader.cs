/*
 * Schedules sheet image downloads by site and id, with an optional modified date and a maximum
 * age, and cancels them asynchronously.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Seldavex.Mobile.Core
{
    public interface ISheetImageDownloader
    {
        void ScheduleDownload (string site, string sheetImageId, DateTimeOffset? modifiedDate, TimeSpan maxAge);

        Task CancelDownloads ();
    }
}
