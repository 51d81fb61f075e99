using System.Threading.Tasks;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
  /// <summary>
  /// Published when several sites are available and the user must choose one; the receiver resolves
  /// TaskCompletion with the chosen site.
  /// </summary>
  public sealed class SelectSiteMessage
  {
    public System.Collections.Generic.IReadOnlyList<Site> Sites { get; }

    /// <summary>
    /// The TaskCompletionSource associated with this message, which should be
    /// resolved with an Site (AuthInputResult.Value) selected by the user
    /// </summary>
    public TaskCompletionSource<AuthInputResult<Site>> TaskCompletion { get; }

    public SelectSiteMessage(System.Collections.Generic.IReadOnlyList<Site> sites, TaskCompletionSource<AuthInputResult<Site>> taskCompletion)
    {
      Sites = sites;
      TaskCompletion = taskCompletion;
    }
  }
}
