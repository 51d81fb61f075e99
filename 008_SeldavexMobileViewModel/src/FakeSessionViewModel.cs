/*
 * Placeholder session view model: its data properties keep their defaults, SignOut and OpenHelp
 * throw NotSupportedException, and Signouts signals one sign-out right away.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
  public sealed class FakeSessionViewModel : ISessionViewModel
  {
    public Task SignOut() { throw new NotSupportedException(); }
    public Task OpenHelp() { throw new NotSupportedException(); }
    public IServerMetadataRepository Repository { get; }
    public string SiteName { get; }
    public string UserName { get; }
    public IActionListViewModel ServerActionsViewModel { get; }
    public IActionListViewModel SiteActionsViewModel { get; }
    public string ServerName { get; }
    /// <summary>
    /// Each read builds a new observable that emits one Unit and completes for every subscriber.
    /// </summary>
    public IObservable<Unit> Signouts => Observable.Return(Unit.Default);
    public InteractiveViewCapabilities InteractiveViewCapabilities { get; }
  }
}
