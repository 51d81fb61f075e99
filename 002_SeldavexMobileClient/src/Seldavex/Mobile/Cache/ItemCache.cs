using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Cache
{
	/// <summary>
	/// Creates <see cref="ItemCache{TResult}"/> objects.
	/// </summary>
	public static class ItemCache
	{
		/// <summary>
		/// Creates a new item cache.
		/// </summary>
		/// <typeparam name="TResult">The type of the cache items.</typeparam>
		/// <param name="tryGetFromCache">A delegate which attempts to retrieve an item from the cache.
		/// This must be a fast, synchronous operation.</param>
		/// <param name="populateCache">A delegate which populates the cache,
		/// if the desired item was not found by the <paramref name="tryGetFromCache"/> delegate.
		/// This may be a slow or long-running operation which returns a task that will complete when
		/// the item is cached.</param>
		/// <param name="onReset">An optional delegate action which will be called when the cache is being reset.
		/// This allows you to implement any necessary cleanup or item evictions from the cache.</param>
		/// <returns>An item cache.</returns>
		public static ItemCache<TResult> Create<TResult>(Func<CacheFetchResult<TResult>> tryGetFromCache, Func<CancellationToken, Task> populateCache, Action onReset = null)
		{
			return ItemCache.Create(CacheHandler.Create(tryGetFromCache, populateCache, onReset));
		}

		/// <summary>
		/// Creates a new item cache.
		/// </summary>
		/// <typeparam name="TResult">The type of the cache items.</typeparam>
		/// <param name="cacheHandler">A cache handler that fetches items from the cache,
		/// populates items in the cache, and resets the cache.</param>
		/// <returns>An item cache.</returns>
		public static ItemCache<TResult> Create<TResult>(ICacheHandler<TResult> cacheHandler)
		{
			return new ItemCache<TResult>(cacheHandler);
		}
	}

	/// <summary>
	/// A cache which fetches an observable value asynchronously, but supports retrieving
	/// already-stored items in this cache synchronously.
	/// <para>
	/// Because the implementation for querying the cache depends on the type
	/// of cache object, the cache logic is abstracted away into delegates specified in
	/// the constructor.
	/// </para>
	/// <para>
	/// The value cached by this object is not an immutable object. Attempting to modify
	/// the value without the benefit of some sort of synchronization mechanism in the enclosing
	/// class can and will lead to inconsistency in the results returned. Cached values should
	/// be immutable.
	/// </para>
	/// </summary>
	public sealed class ItemCache<TResult>
	{
		private readonly ICacheHandler<TResult> cacheHandler;
		private readonly SerialObservableMemoizer memoizedCachePopulator;
		private readonly IObservable<TResult> cacheObservable;

		public ItemCache(ICacheHandler<TResult> cacheHandler)
		{
			if (cacheHandler == null)
			{
				throw new ArgumentNullException("cacheHandler");
			}

			this.cacheHandler = cacheHandler;
			// The populate task is started only on a request that misses. Concurrent misses share
			// one run, and a reset runs the handler's Reset and allows the next miss to populate
			// again.
			this.memoizedCachePopulator = new SerialObservableMemoizer(
				ObservableLogger.Log(Observable.FromAsync(this.cacheHandler.Populate), "FETCH"),
				this.cacheHandler.Reset);

			// Observable.Create runs SubscribeToCache on every subscription, so each subscriber
			// checks the cache afresh instead of replaying an earlier value.
			this.cacheObservable = ObservableLogger.Log(
				Observable.Create<TResult>(this.SubscribeToCache), "RETURN");
		}

		/// <summary>
		/// Gets an observable from this cache.
		/// </summary>
		public IObservable<TResult> GetObservable()
		{
			return this.cacheObservable;
		}

		/// <summary>
		/// Causes the cache to be reset. Subsequent calls to fetch an item will cause
		/// the cache to be refreshed.
		/// </summary>
		/// <returns>A hot observable that returns a unit once the cache has been reset.</returns>
		public IObservable<Unit> Reset()
		{
			// The memoizer returns a hot observable, so the reset is queued even if the caller
			// never subscribes.
			return this.memoizedCachePopulator.Reset();
		}

		/// <summary>
		/// A cache hit emits the item and completes synchronously, with nothing to dispose. A miss
		/// waits for the shared populate step to finish, then reads the cache again.
		/// </summary>
		private IDisposable SubscribeToCache(IObserver<TResult> observer)
		{
			CacheFetchResult<TResult> result = this.cacheHandler.TryGetFromCache();
			if (result.HasItem)
			{
				observer.OnNext(result.Item);
				observer.OnCompleted();
				return Disposable.Empty;
			}

			// Populate only fills the handler's storage and returns no value, which is why the
			// item is re-read after it signals completion. If the lookup still misses at that
			// point, default(TResult) is emitted.
			return this.memoizedCachePopulator
				.Request()
				.Select(_ => this.cacheHandler.TryGetFromCache().Item)
				.Subscribe(observer);
		}
	}
}
