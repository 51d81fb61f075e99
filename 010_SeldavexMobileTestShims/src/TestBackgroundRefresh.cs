/*
 * Lets a test drive the background fetcher by action name: run a background fetch, look up sheet
 * ids, or read the background session state. The fetcher is supplied at construction and used for
 * every call.
 */
using Seldavex.Mobile.Client;
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Test.Shims
{
    public class TestBackgroundRefresh : IShim
    {
        /// <summary>
        /// Enumeration for the supported actions of the shim.
        /// </summary>
        public enum TestBackgroundRefreshActions
        {
            PerformBackgroundFetch,
            GetSheetIds,
            GetBackgroundSessionState,
        }

        IBackgroundFetcher backgroundFetcher;

        public TestBackgroundRefresh(IBackgroundFetcher backgroundFetcher)
        {
            this.backgroundFetcher = backgroundFetcher;
        }

        public string Id
        {
            get { return "TestBackgroundRefresh"; }
        }

        public string Action(string message, Dictionary<string, string> args)
        {
            // Parsing ignores case and also accepts numeric strings. An unknown name throws
            // ArgumentException, which the action server turns into an exception reply. A number
            // outside the enum, such as "9", parses and reaches the default case.
            var id = (TestBackgroundRefreshActions)Enum.Parse(typeof(TestBackgroundRefreshActions), message, true);
            switch (id)
            {
                case TestBackgroundRefreshActions.PerformBackgroundFetch:
                    // For the first two actions, the reply is the action name exactly as received.
                    backgroundFetcher.PerformBackgroundFetch();
                    break;
                case TestBackgroundRefreshActions.GetSheetIds:
                    backgroundFetcher.GetSheetIds();
                    break;
                case TestBackgroundRefreshActions.GetBackgroundSessionState:
                // The reply is the ToString of the returned session state.
                message = backgroundFetcher.GetBackgroundSessionState().ToString();
                break;
                default:
                    throw new ArgumentException("Invalid action received");
            }
            return message;
        }
   }
}
