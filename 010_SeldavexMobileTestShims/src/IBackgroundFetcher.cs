/*
 * Declares hooks to run a background fetch, list sheet ids and read an integer background session
 * state.
 */
using System.Collections.Generic;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Test.Shims
{
    public interface IBackgroundFetcher
    {
        void PerformBackgroundFetch();
        List<string> GetSheetIds();
        int GetBackgroundSessionState();
    }
}
