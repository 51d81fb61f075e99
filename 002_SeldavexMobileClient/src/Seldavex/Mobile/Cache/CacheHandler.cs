/*
 * Wraps three delegates into an ICacheHandler whose methods each just call the matching delegate:
 * a synchronous cache lookup, an asynchronous populate that takes a cancellation token, and an
 * optional reset action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Cache
{
	public static class CacheHandler
	{
		public static ICacheHandler<TResult> Create<TResult>(Func<CacheFetchResult<TResult>> tryGetFromCache, Func<CancellationToken, Task> populateCache, Action onReset = null)
		{
			return new AnonymousCacheHandler<TResult>(tryGetFromCache, populateCache, onReset);
		}
	}

	public sealed class AnonymousCacheHandler<TResult> : ICacheHandler<TResult>
	{
		private readonly Func<CacheFetchResult<TResult>> tryGetFromCache;

		private readonly Func<CancellationToken, Task> populateCache;

		private readonly Action onReset;

		public AnonymousCacheHandler(Func<CacheFetchResult<TResult>> tryGetFromCache, Func<CancellationToken, Task> populateCache, Action onReset)
		{
			// The lookup and populate delegates are required and throw when null; only onReset is
			// optional.
			if (tryGetFromCache == null)
			{
				throw new ArgumentNullException("tryGetFromCache");
			}

			if (populateCache == null)
			{
				throw new ArgumentNullException("populateCache");
			}

			this.tryGetFromCache = tryGetFromCache;
			this.populateCache = populateCache;
			// A null onReset becomes an empty delegate, so Reset can always be called without a
			// null check.
			this.onReset = onReset ?? delegate { };
		}

		public CacheFetchResult<TResult> TryGetFromCache()
		{
			return this.tryGetFromCache();
		}

		public Task Populate(CancellationToken cancellationToken)
		{
			return this.populateCache(cancellationToken);
		}

		public void Reset()
		{
			this.onReset();
		}
	}
}
