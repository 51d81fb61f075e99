/*
 * Image contracts: a factory builds domain images from a path or from a stream stamped with the
 * server update time, strategies fetch an item's image asynchronously under a cache freshness, a
 * caching strategy adds a synchronous cache lookup, and two delegates get and save images by sheet
 * id.
 */
using System;
using System.IO;

namespace Seldavex.Mobile.Core
{
    public interface IImageFactory
    {
        Domain.IImage LoadImageFromFile (String path);

        /// <summary>
        /// scaleFactor defaults to 1.
        /// </summary>
        Domain.IImage LoadImageFromStream (Stream stream, DateTimeOffset serverUpdateTime, int scaleFactor = 1);
    }

    public interface IImageFetchingStrategy<TItem>
    {
        System.Threading.Tasks.Task<Domain.IImage> GetImage (TItem item, System.Threading.CancellationToken cancellationToken, Domain.CacheFreshness cacheFreshness = default (Domain.CacheFreshness));
    }

    public interface ICachingImageFetchingStrategy<TItem> : IImageFetchingStrategy<TItem>
    {
                Domain.IImage GetCachedImage (TItem item);
    }

    public interface ICacheFreshnessIntervalFactory
    {
        CacheFreshnessInterval CreateInterval (string serverId, string siteId);
    }

    public delegate Domain.IImage GetImage (string sheetId, Domain.CacheFreshness? cacheFreshness = null);
    public delegate void SaveImage (string sheetId, Domain.IImage image);
}
