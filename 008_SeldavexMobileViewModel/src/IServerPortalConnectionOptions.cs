/*
 * Declares connection options for the server portal screen: a titled list of custom servers, a
 * default username, and flags that hide or disable parts of the sign-in flow.
 */
using System;
using System.Collections.Generic;
using Seldavex.Mobile.Client;



namespace Seldavex.Mobile.ViewModel
{
    public interface IServerPortalConnectionOptions
    {
        IReadOnlyList<Tuple<string, ServerUri>> CustomServers { get; }
        
        string CustomServerListTitle { get; }
        
        string DefaultUsername { get; }

        bool DisableUsernameField { get; }

        bool RemoveSeldavexOnlineButton { get; }

        bool HideServerNameField { get; }

        bool DisableKerberosError { get; }
        bool DisableDataDownload { get; }
    }
}
