using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Domain
{
	/// <summary>
	/// Contract for one collection of sheet items and the images, favorites, recents and refreshes
	/// tied to it. Each image kind has two paths. The Task-returning getters may wait for a fetch
	/// and honour the cache freshness setting. The GetCached variants return at once and give null
	/// on a cache miss, so callers can show a cached image first and then await the fresh one. In
	/// every async member the CancellationToken comes before the optional CacheFreshness, because
	/// C# requires optional parameters to come last; omitting the freshness argument passes
	/// NotSpecified. RequestRefresh starts a refresh, and RefreshTasks publishes tasks that can be
	/// awaited for refresh completion, so a caller can wait for it to finish without holding the
	/// returned Task. GetChildSheets gives a new collection model for each call.
	/// </summary>
	public interface ISheetItemCollectionModel
	{
        /// <summary>
        /// An observable sequence of sheet item arrays.
        /// </summary>
		IObservable<IPagedCollection<ISheetItem>> Items { get; }

        ILayoutAttributes LayoutAttributes { get; }

		/// <summary>
        /// Gets an image of the sheet item's preview.
        /// </summary>
        /// <param name="item">The sheet item for which to retrieve the image.</param>
        /// <param name="cacheFreshness">A refresh setting for getting the image. Accepts CacheFreshness enum argument.</param>
        /// <returns>Returns the Task that will produce the image.</returns>
        Task<IImage> GetImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.NotSpecified);

        /// <summary>
        /// Gets a thumbnail image of the sheet item.
        /// </summary>
        /// <param name="item">The sheet item for which to retrieve the image.</param>
        /// <param name="cacheFreshness">A refresh setting for getting the image. Accepts CacheFreshness enum argument.</param>
        /// <returns>Returns the Task that will produce the thumbnail image.</returns>
		Task<IImage> GetThumbnailImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.NotSpecified);

        /// <summary>
        /// Attempts to load sheet item's image from cache and returns without waiting for a refresh.
        /// </summary>
        /// <returns>Returns image from cache if it exists, otherwise returns null.</returns>
		IImage GetCachedImage(ISheetItem item);

		/// <summary>
		/// Attempts to load sheet item's thumbnail image from cache and returns without waiting for a refresh.
		/// </summary>
		/// <returns>Returns thumbnail image from cache if it exists, otherwise returns null.</returns>
		IImage GetCachedThumbnailImage(ISheetItem item);

		/// <summary>
		/// Gets a value that indicates whether the specified sheet item is a favorite.
		/// </summary>
		/// <param name="item">The ISheetItem whose status is to be determined.</param>
		/// <returns>Returns the Task that will produce true if the given ISheetItem is marked as a favorite.</returns>
		Task<bool> GetFavoriteStatus(ISheetItem item, CancellationToken cancellationToken);

		/// <summary>
		/// Marks the specified item as a favorite.
		/// </summary>
		/// <param name="item">The ISheetItem to mark or unmark as a favorite.</param>
		/// <param name="isFavorite">True if the item is to marked to a favorite; false if the item is to be unmarked.</param>
		/// <returns>Returns the Task.</returns>
		Task SetFavoriteStatus(ISheetItem item, bool isFavorite, CancellationToken cancellationToken);

		/// <summary>
		/// Increments the number of times this sheet item has been viewed.
		/// </summary>
        /// <param name="item">The item for which to mark as viewed.</param>
        /// <returns>Returns the Task.</returns>
		Task MarkAsRecentlyViewed(ISheetItem item, CancellationToken cancellationToken);

        /// <summary>
        /// Requests the collection model to refresh its items with the given freshness setting.
        /// </summary>
        /// <returns>Returns the Task.</returns>
        Task RequestRefresh(CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.NotSpecified);

        /// <summary>
        /// Gets an observable sequence of tasks that can be awaited for refresh completion.
        /// </summary>
        IObservable<Task> RefreshTasks { get; }

		/// <summary>
		/// Gets a new collection model for the given item's child sheets, if any.
		/// </summary>
		/// <param name="item">The item for which to get a child collection model.</param>
		/// <returns>Returns a collection model for the child sheets</returns>
		ISheetItemCollectionModel GetChildSheets(ISheetItem item);
	}
}
