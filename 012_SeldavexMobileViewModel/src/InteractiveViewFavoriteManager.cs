/*
 * Serializes favorite-status reads and writes for each sheet against a favorite service, and
 * resolves the sheet from a view URL when one is given. Each set is chained behind any unfinished
 * set for the same sheet and recorded in a per-sheet task table. A get first waits on that
 * recorded task, so it does not read a value that an in-flight set is about to change. Sheets
 * looked up by URL path are cached per instance, so a repeated path reuses the first server
 * lookup. The result of the most recent successful get is kept for callers that need it without
 * awaiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
  /// <summary>
  /// Manages the "favorite" status of Sheets/Views/Dashboards in the tableg4 session.
  /// </summary>
  public class InteractiveViewFavoriteManager
  {
    /// <summary>
    /// Last known state of current sheet
    /// </summary>
    public bool LastKnownFavoriteStatus { get; private set; }

    private readonly IFavoriteStatusService favoriteStatusService;
    private readonly IServerPortal serverPortal;
    /// <summary>
    /// Holds the most recent set task for each sheet item. Entries are overwritten but never
    /// removed, so a finished task stays in place until the next set for that sheet.
    /// </summary>
    private readonly Dictionary<Seldavex.Mobile.Domain.ISheetItem, Task> setFavoriteStatusTasks;
    /// <summary>
    /// Caches sheets by parsed view path and is filled only by GetSheetFromUri. Keys use default
    /// case-sensitive string equality, while the match against the candidate sheet's own path
    /// ignores case.
    /// </summary>
    private readonly Dictionary<string, Sheet> sheetsByPath;

    /// <summary>
    /// Construct a <see cref="InteractiveViewFavoriteManager"/> that manages the favorite stat of sheets on the workbook executing through <paramref name="favoriteStatusService"/>.
    /// </summary>
    /// <param name="favoriteStatusService">The <see cref="IFavoriteStatusService"/> executing against <paramref name="serverPortal"/>.</param>
    /// <param name="serverPortal">The <see cref="IServerPortal"/> housing the target workbook.</param>
    public InteractiveViewFavoriteManager(IFavoriteStatusService favoriteStatusService, IServerPortal serverPortal)
    {
      this.favoriteStatusService = favoriteStatusService;
      this.serverPortal = serverPortal;
      this.setFavoriteStatusTasks = new Dictionary<Seldavex.Mobile.Domain.ISheetItem, Task>();
      this.sheetsByPath = new Dictionary<string, Sheet>();
    }

    /// <summary>
    /// Get the current favorite status of the specified <paramref name="sheetItem"/>.
    /// </summary>
    /// <param name="sheetItem">The <see cref="ISheetItem"/> to get the favorite status for.</param>
    /// <param name="url">The url object from which the sheetItem will be determined.</param>
    /// <param name="cancellationToken">The token to cancel pending requests.</param>
    /// <returns>A <see cref="Task{bool}"/> that will execute the request when awaited.  A successful task will return the
    /// current favorite status for <paramref name="sheetItem"/>.</returns>
    public async Task<bool> GetFavoriteStatus(ISheetItem sheetItem, Uri url, CancellationToken cancellationToken)
    {
      // A URL takes precedence over the passed item. The item only contributes its PrimarySheet as
      // a candidate, which is reused when its path matches the URL's path.
      if (url != null)
      {
        sheetItem = await GetSheetFromUri(url, sheetItem?.PrimarySheet, cancellationToken).ConfigureAwait(false);
      }

      Task pendingTask;
      // A faulted or cancelled set is not awaited, so its exception is not raised here. An already
      // completed successful set returns at once.
      if (this.setFavoriteStatusTasks.TryGetValue(sheetItem, out pendingTask) && pendingTask != null && !pendingTask.IsFaulted && !pendingTask.IsCanceled)
      {
        // Wait on any pending "set" requests before performing the "get"
        await pendingTask.OrCancel(cancellationToken).ConfigureAwait(false);
      }

      var isFavorite = await favoriteStatusService.GetFavoriteStatus(sheetItem, cancellationToken).ConfigureAwait(false);
      // Updated only after a successful service call; a failed or cancelled get leaves the
      // previous value unchanged.
      LastKnownFavoriteStatus = isFavorite;
      return isFavorite;
    }

    /// <summary>
    /// Set the current favorite status of <paramref name="sheetItem"/> to the specified value.
    /// </summary>
    /// <param name="sheetItem">The <see cref="ISheetItem"/> to set the favorite status on.</param>
    /// <param name="url">The url object from which the sheetItem will be determined.</param>
    /// <param name="isFavorite">The new favorite status for <paramref name="sheetItem"/>.</param>
    /// <param name="cancellationToken">The token to cancel pending requests.</param>
    /// <returns>A <see cref="Task"/> that will execute the request when awaited.  A successful task will set the
    /// current favorite status for <paramref name="sheetItem"/> to <paramref name="isFavorite"/>.</returns>
    public async Task SetFavoriteStatus(ISheetItem sheetItem, Uri url, bool isFavorite, CancellationToken cancellationToken)
    {
      if (url != null)
      {
        sheetItem = await GetSheetFromUri(url, sheetItem?.PrimarySheet, cancellationToken);
      }

      Task pendingSetTask = null;
      // Only an unfinished set is chained. A completed set, even a faulted one, is ignored and the
      // new set starts directly.
      if (setFavoriteStatusTasks.TryGetValue(sheetItem, out Task setTask) && setTask?.IsCompleted == false)
      {
        // Track all set requests so that subsequent "gets" wait until all
        // these complete, and queue a new request behind the one pending/executing.
        // This keeps an async set from triggering a get that returns stale data.
        pendingSetTask = setTask;
      }
      try
      {
        setTask = SetAfterPending(pendingSetTask, sheetItem, isFavorite, cancellationToken);
        // The new task is registered before it is awaited, so a set issued meanwhile chains behind
        // it and gets wait on it. Example: sets A and B are issued quickly; B waits for A, and a
        // later get waits for B and therefore also for A.
        this.setFavoriteStatusTasks[sheetItem] = setTask;
        await setTask;
      }
      catch (OperationCanceledException)
      {
        // Swallow OperationCanceledExceptions when the running tasks are cancelled
      }
      catch (ClientException ex)
      {
        // A ClientException is logged and swallowed, so the caller sees a normal completion.
        Log.Warn(this, $"ToggleFavoriteStatus: {ex}");
      }
      catch (Exception ex)
      {
        // Every other exception is logged and then rethrown to the caller.
        Log.Warn(this, $"ToggleFavoriteStatus: {ex}");
        throw;
      }
    }

    /// <summary>
    /// Waits for the earlier set to end whether it succeeded or failed, then issues this set. The
    /// token applies only to the service call, not to the wait.
    /// </summary>
    private async Task SetAfterPending(Task pendingSetTask, ISheetItem sheetItem, bool isFavorite, CancellationToken cancellationToken)
    {
      if (pendingSetTask != null)
      {
        try
        {
          await pendingSetTask.ConfigureAwait(false);
        }
        catch (Exception)
        {
          // The caller that started the pending request observes its failure
        }
      }

      await this.favoriteStatusService.SetFavoriteStatus(sheetItem, isFavorite, cancellationToken).ConfigureAwait(false);
    }

    private async Task<Seldavex.Mobile.Domain.Sheet> GetSheetFromUri(Uri sheetUri, Seldavex.Mobile.Domain.Sheet sheet, CancellationToken cancellationToken)
    {
      // The URL passes through EncodeHashIndexPage before its absolute path is parsed into a view
      // path.
      Uri decodedUrl = sheetUri.EncodeHashIndexPage();
      var path = UrlParser.ParseViewPath(decodedUrl.AbsolutePath);
      // The server is queried only when the path differs from the candidate's path (ignoring case)
      // and is not in the cache. Example: candidate path "a/b" and URL path "A/B" return the
      // candidate with no lookup.
      if (!string.Equals(sheet?.Path, path, StringComparison.OrdinalIgnoreCase) && !sheetsByPath.TryGetValue(path, out sheet))
      {
        sheet = await serverPortal.GetViewByPath(path, cancellationToken).ConfigureAwait(false);
        // The fetched result is stored under the path, so later calls for the same path skip the
        // server.
        sheetsByPath[path] = sheet;
      }

      return sheet;
    }
  }
}
