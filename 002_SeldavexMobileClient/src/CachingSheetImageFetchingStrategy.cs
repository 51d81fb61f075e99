using System;
using System.Diagnostics;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Core.Logging;
using Seldavex.Mobile.Domain;


namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// A decorator on top of an <see cref="IImageFetchingStrategy"/> that adds support for caching.
    /// </summary>
	public sealed class CachingSheetImageFetchingStrategy : ICachingImageFetchingStrategy<ISheetItem>
	{
		private readonly IImageFetchingStrategy<ISheetItem> imageFetchingStrategy;
		private readonly Func<string, CacheFreshness?, IImage> getImageFromCache;
		private readonly Action<string, IImage> saveImageToCache;
		private readonly CancellationToken instanceCancellation;
		private readonly ISubject<ImageRequest> requests = new Subject<ImageRequest>();
		private readonly SingleAssignmentDisposable disposable = new SingleAssignmentDisposable();

        /// <summary>
        /// Constructor.
        /// </summary>
		public CachingSheetImageFetchingStrategy(IImageFetchingStrategy<ISheetItem> imageFetchingStrategy, 
			Func<string, CacheFreshness?, IImage> getImageFromCache, Action<string, IImage> saveImageToCache)
		{
			if(imageFetchingStrategy == null)
				throw new ArgumentNullException("imageFetchingStrategy");
			if(getImageFromCache == null)
				throw new ArgumentNullException("getImageFromCache");
			if(saveImageToCache == null)
				throw new ArgumentNullException("saveImageToCache");
			
			this.imageFetchingStrategy = imageFetchingStrategy;
            this.getImageFromCache = getImageFromCache;
			this.saveImageToCache = saveImageToCache;

			var cancellationDisposable = new CancellationDisposable();
			this.instanceCancellation = cancellationDisposable.Token;

			var scheduler = new EventLoopScheduler();

			// Requests from any thread are serialized, moved onto one event-loop thread and
			// grouped by sheet id. Merge(1) runs at most one fetch per sheet at a time, while
			// different sheets fetch in parallel. Materialize turns a failed fetch into a
			// notification, so one error never ends the shared pipeline.
			requests
				.Synchronize()
				.ObserveOn(scheduler)
				.GroupBy(request => request.Sheet.Id)
				.Select(requestsForId => requestsForId
					.Select(request => Observable
						.FromAsync(ct => ProcessImageRequest(request.Sheet, request.CacheFreshness,
							CancellationTokenSource.CreateLinkedTokenSource(ct, request.CancellationToken).Token))
						.Do(request.Result)
						.Materialize())
					.Merge(1)
				)
				.Merge()
				.Subscribe(instanceCancellation);

			
            // Disposing cancels instanceCancellation, which ends the subscription and cancels
            // every pending request, then disposes the event-loop thread.
            this.disposable.Disposable = new CompositeDisposable
            {
                cancellationDisposable,
                scheduler
            };
		}

        /// <summary>
        /// Logs an event with the result of the image fetch.
        /// </summary>
		private void LogImageFetch(string sheetId, Notification<IImage> notification)
		{
			// OnCompleted notifications are not logged.
			switch (notification.Kind)
			{
				case NotificationKind.OnNext:
					Log.Info(this, "{0} image fetched", sheetId);
					break;

				case NotificationKind.OnError:
					var exception = notification.Exception;
					var operationCanceledException = exception as OperationCanceledException;
                    if (operationCanceledException != null)
					{
						Log.Debug(this, "{0} image fetch cancelled", sheetId);
					}
					else
					{
						Log.Error(this, "{0} image fetch exception: {1}", sheetId, exception);
					}
					break;
			}
		}

        /// <summary>
        /// Disposes of resources used by this instance.
        /// </summary>
		public void Dispose()
		{
			this.disposable.Dispose();
		}

        /// <summary>
        /// Creates a Task instance that has been cancelled.
        /// </summary>
		private static Task<TResult> CreateCancelledTask<TResult>()
		{
			var taskCompletionSource = new TaskCompletionSource<TResult>();
			taskCompletionSource.SetCanceled();
			return taskCompletionSource.Task;
		}

        /// <summary>
        /// Gets an <see cref="IImage"/> representing the site dashboard thumbnail for given sheet.
        /// </summary>
		/// <exception cref="ArgumentNullException">Thrown when <param name="item"/> is <c>null</c>.</exception>
		public Task<IImage> GetImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness)
		{
		    if (item == null)
		        throw new ArgumentNullException("item");

			// Either disposing this instance or the caller's token cancels the request.
			if(this.instanceCancellation.IsCancellationRequested || cancellationToken.IsCancellationRequested)
				return CreateCancelledTask<IImage>();

            var sheet = item.PrimarySheet;

			// If sheet is null return no image
			if (sheet == null || sheet.Id == null)
				return Task.FromResult((IImage)null);

		    // A cache hit is returned straight away and never enters the queue.
		    var cachedImage = TryGetImageFromCache(sheet.Id, cacheFreshness);
		    if (cachedImage != null)
				return Task.FromResult(cachedImage);

		    // AsyncSubject yields only the final value, so the returned task completes with that
		    // image or with the fetch error.
		    var asyncSubject = new AsyncSubject<IImage>();

		    var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(this.instanceCancellation, cancellationToken);
		    var request = new ImageRequest(sheet, cacheFreshness, cancellationSource.Token, asyncSubject);

            // This is where we add a new image request into our 'queue'
		    this.requests.OnNext(request);

            var task = asyncSubject.ToTask();
            task.ContinueWith(_ => cancellationSource.Dispose(), TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }

	    private async Task<IImage> ProcessImageRequest(Sheet sheet, CacheFreshness cacheFreshness, CancellationToken cancellationToken)
	    {
            cancellationToken.ThrowIfCancellationRequested();

	        // The cache is checked again because an earlier queued request for the same sheet may
	        // have filled it while this one waited.
	        var image = TryGetImageFromCache(sheet.Id, cacheFreshness);

	        if (image == null)
	        {
	            ExceptionDispatchInfo lastImageFetchExceptionInfo = null;

	            try
	            {
                    // image may be null in which case the default image should be shown
                    using (var fetchedImage = await imageFetchingStrategy.GetImage(sheet, cancellationToken, cacheFreshness).ConfigureAwait(false))
                    {
                        try
                        {
                            // A null fetched image is saved as well.
                            this.saveImageToCache(sheet.Id, fetchedImage);
                        }
                        catch (IOException e)
                        {
                            throw new ImageFetchException("Failed to save sheet image to cache.", e);
                        }
	                }
	            }
                catch (ImageFetchException e)
                {
                    // If an exception occurs when fetching a new image we don't want to stop if we can gracefullness 
                    // show the application with an out of date image.
                    lastImageFetchExceptionInfo = ExceptionDispatchInfo.Capture(e);
                    LogImageFetchFailure(e);
                }

	            // Fetch the image again from cache, just in case a fetch succeeded.
	            cancellationToken.ThrowIfCancellationRequested();

	            // The cache is read without a freshness limit, so a stale image can stand in when
	            // the fetch failed.
	            image = TryGetImageFromCache(sheet.Id);

	            // If there was an image fetching error and image is STILL null, stop and shot the exception.
	            if (lastImageFetchExceptionInfo != null && image == null)
	            {
	                // Rethrowing here keeps the original stack trace.
	                lastImageFetchExceptionInfo.Throw();
	            }
	        }

	        return image;
	    }

	    private static void LogImageFetchFailure(Exception exception)
	    {
            Logger.Instance.Log(typeof(CachingSheetImageFetchingStrategy).Name, LogLevel.Error, "ProcessImageRequest", "Exception: {0}", new object[] { exception });
	    }
        
        /// <summary>
        /// Gets an <see cref="IImage"/> representing the site dashboard thumbnail for given sheet from cache only.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when <param name="item"/> is <c>null</c>.</exception>
        public IImage GetCachedImage(ISheetItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var sheet = item.PrimarySheet;

            // If sheet is null return no image
            if (sheet == null || sheet.Id == null)
                return null;

            // Freshness is not checked, so any cached image is returned, including a stale one.
            var image = TryGetImageFromCache(sheet.Id);
            return image;
        }
        
        /// <summary>
        /// Retrieves the image from cache.
        /// </summary>
        /// <exception cref="ImageFetchException">Thrown when the image fetch fails.</exception>
        private IImage TryGetImageFromCache(string sheetId, CacheFreshness? cacheFreshness = null)
        {
            // Cache IO failures surface as ImageFetchException, which ProcessImageRequest catches
            // so it can fall back to the cache.
            try
            {
                return getImageFromCache(sheetId, cacheFreshness);
            }
            catch (IOException e)
		    {
		    	throw new ImageFetchException("Failed to retrieve sheet image from cache.", e);
		    }
        }

        /// <summary>
        /// A queued request for a sheet image.
        /// </summary>
        private sealed class ImageRequest
        {
            /// <summary>
            /// Sheet.Id must be non-null because requests are grouped by it; GetImage filters out
            /// null ids before queuing.
            /// </summary>
            public Sheet Sheet { get; private set; }

            public CacheFreshness CacheFreshness { get; private set; }

            public CancellationToken CancellationToken { get; private set; }

            public IObserver<IImage> Result { get; private set; }

            public ImageRequest(Sheet sheet, CacheFreshness cacheFreshness, CancellationToken cancellationToken, IObserver<IImage> result)
            {
                Sheet = sheet;
                CacheFreshness = cacheFreshness;
                CancellationToken = cancellationToken;
                Result = result;
            }
        }

    }
}
