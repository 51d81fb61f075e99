/*
 * Holds the sites offered to the user and settles the request's TaskCompletionSource with the
 * chosen site. Before a choice, Back resolves the task with a going-back result and Cancel cancels
 * it. After SetResult, they instead cancel the token inside the submitted result and set a
 * cancellation reason. Both handlers are cleared after each Back or Cancel, so repeated presses do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
  public class SiteSelectionViewModel
  {
    public IReadOnlyList<Site> Sites { get; }

    /// <summary>
    /// The TaskCompletionSource associated with this request, which should be
    /// resolved with the <see cref="Site"/> that the user selected.
    /// </summary>
    public TaskCompletionSource<AuthInputResult<Site>> TaskCompletion { get; }


    private Action backBtnHandling = () => { };
    private Action cancelBtnHandling = () => { };

    public SiteSelectionViewModel(IReadOnlyList<Site> sites, TaskCompletionSource<AuthInputResult<Site>> taskCompletion)
    {
      // An empty list is accepted; only null is rejected.
      if (sites == null)
        throw new ArgumentNullException(nameof(sites));
      if (taskCompletion == null)
        throw new ArgumentNullException(nameof(taskCompletion));

      Sites = sites;

      TaskCompletion = taskCompletion;
      cancelBtnHandling = () => { TaskCompletion.TrySetCanceled(); };
      backBtnHandling = () => { TaskCompletion.TrySetResult(new AuthInputResult<Site>(goingBack: true)); };
    }

    public void SetResult(Site selectedSite)
    {
      CancellationTokenSource cts = new CancellationTokenSource();
      AuthInputResult<Site> result = new AuthInputResult<Site>(selectedSite, cts.Token);
      // Back aborts only signing in to this server and Cancel aborts the whole authentication
      // process; both signal through cts after setting the reason.
      backBtnHandling = () =>
        { result.CancellationReason = CancellationReason.AbortLoggingInToServer; cts.Cancel(); };
      cancelBtnHandling = () =>
        { result.CancellationReason = CancellationReason.AbortAuthenticationProcess; cts.Cancel(); };
      TaskCompletion.TrySetResult(result);
    }

    public void Cancel()
    {
      cancelBtnHandling();
      ClearCancelAndBackHandling();
    }


    public void Back()
    {
      backBtnHandling();
      ClearCancelAndBackHandling();
    }

    private void ClearCancelAndBackHandling()
    {
      cancelBtnHandling = () => { };
      backBtnHandling = () => { };
    }
  }
}
