/*
 * Builds a site switcher for one server, given a cancellable reauthentication callback and a
 * string-to-string saved site user lookup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
    public interface IServerSiteSwitcherFactory
    {
        IServerSiteSwitcher CreateSiteSwitcher(ServerUri serverUri, AuthInfo authInfo, 
            Func<CancellationToken, Task> reauthDelegate, Func<string, string> getSavedSiteUserDelegate);
    }
}
