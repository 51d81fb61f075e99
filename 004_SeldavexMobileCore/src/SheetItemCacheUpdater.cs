/*
 * Refreshes the cached image and the offline viz of every sheet item, one item after another, by
 * calling the two update functions given to the constructor. Failures from those functions are
 * collected across all items and thrown together as one AggregateException after the last item.
 * Cancellation of their tasks is ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
	public class SheetItemCacheUpdater
	{
		private const string FailedSheetItemFetchErrorMessage = "Failed to get one or more sheet items";
		private readonly Func<ISheetItem, CacheFreshness, CancellationToken, Task> updateSheetImageFunction;
		private readonly Func<ISheetItem, CacheFreshness, CancellationToken, Task> updateSheetOfflineVizFunction;

		public SheetItemCacheUpdater(
			Func<ISheetItem, CacheFreshness, CancellationToken, Task> updateSheetImageFunction,
			Func<ISheetItem, CacheFreshness, CancellationToken, Task> updateSheetOfflineVizFunction)
		{
			if (updateSheetImageFunction == null) throw new ArgumentNullException(nameof(updateSheetImageFunction));
			if (updateSheetOfflineVizFunction == null) throw new ArgumentNullException(nameof(updateSheetOfflineVizFunction));
			this.updateSheetImageFunction = updateSheetImageFunction;
			this.updateSheetOfflineVizFunction = updateSheetOfflineVizFunction;
		}

		public async Task UpdateCache(IObservable<ISheetItem> sheetItems, CacheFreshness cacheFreshness, CancellationToken cancellationToken)
		{
			if (sheetItems == null) throw new ArgumentNullException(nameof(sheetItems));
			var exceptions = new List<Exception>();

			// The null sentinel makes sure the stream has at least one element, because ToTask
			// faults on an empty sequence; Concat runs one item's update at a time, in order.
			await sheetItems
				.Concat(Observable.Return<ISheetItem>(null))
				.Select(sheetItem => Observable.FromAsync(() => UpdateSheetItemCache(sheetItem, cacheFreshness, cancellationToken, exceptions)))
				.Concat()
				.ToTask();

			if (exceptions.Count > 0)
			{
				// Flatten unwraps nested AggregateExceptions, so the caller sees a single flat
				// list of failures.
				throw new AggregateException(FailedSheetItemFetchErrorMessage, exceptions).Flatten();
			}
		}

		private async Task UpdateSheetItemCache(ISheetItem sheetItem, CacheFreshness cacheFreshness, CancellationToken cancellationToken, IList<Exception> exceptions)
		{
			// This check sits outside RunTaskAndTryCatch, so cancellation ends UpdateCache with an
			// OperationCanceledException and skips the remaining items.
			cancellationToken.ThrowIfCancellationRequested();

			// The appended sentinel item stops here after the cancellation check.
			if (sheetItem == null) return;

			// Both updates are started before either is awaited, so the image and the viz of one
			// item run concurrently.
			var sheetImageTask = RunTaskAndTryCatch(
								 updateSheetImageFunction(sheetItem, cacheFreshness, cancellationToken),
								 exceptions);
			var sheetVizTask = RunTaskAndTryCatch(
								 updateSheetOfflineVizFunction(sheetItem, cacheFreshness, cancellationToken),
								 exceptions);

			await Task.WhenAll(sheetImageTask, sheetVizTask);
		}

		/// <summary>
		/// Cancellation of the wrapped task is swallowed; any other failure is added to the shared
		/// list instead of being thrown.
		/// </summary>
		private async Task RunTaskAndTryCatch(Task task, IList<Exception> exceptions)
		{
			try
			{
				await task;
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception error)
			{
				exceptions.Add(error);
			}
		}
	}
}
