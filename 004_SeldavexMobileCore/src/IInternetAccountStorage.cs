using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    // NOTE: On Android, this storage is only for host and site names. All credentials
    // for the various servers are stored in the respective account manager.
    public interface IInternetAccountStorage
    {
        /// <summary>
        /// Values are keyed by resource URI.
        /// </summary>
        Task<string> GetValue (Uri resourceUri, CancellationToken cancellationToken);

        /// <summary>
        /// Returns every stored URI and value pair that relates to resourceUri.
        /// </summary>
        Task<IEnumerable<Tuple<Uri, string>>> GetValues (Uri resourceUri, CancellationToken cancellationToken);

        Task SaveValue (Uri resourceUri, string value, CancellationToken cancellationToken);

        Task ClearValue (Uri resourceUri, CancellationToken cancellationToken);
    }
}
