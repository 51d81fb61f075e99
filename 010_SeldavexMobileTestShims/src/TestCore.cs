/*
 * Handles the core test actions: shortcut logon and logout through the login shim, device and
 * network information from the fetchers, and a readiness check. Each action checks only its own
 * dependency. An instance built with the parameterless constructor, as the action server registers
 * by default, can therefore still answer ShimReady while the other actions throw
 * InvalidOperationException.
 */
using Seldavex.Mobile.Client;
using System;
using System.Collections.Generic;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// Action : Test Core from the application layer.
    /// </summary>
    public class TestCore : IShim
    {
        /// <summary>
        /// Enumeration for the supported actions of the shim.
        /// </summary>
        public enum TestCoreActions {
            None,
            Logon,
            Logout,
            DeviceInfo,
            NetworkInfo,
            ShimReady,
           }

        private ILoginShim slimAuthLoginTestShim;

        private IDeviceInfoFetcher deviceInfoFetcher;

        private INetworkInfoFetcher networkInfoFetcher;


        /// <summary>
        /// Leaves all three dependencies null.
        /// </summary>
        public TestCore()
        {
        }

        /// <summary>
        /// Takes the concrete SlimAuthLoginTestShim but keeps it only through the ILoginShim
        /// interface.
        /// </summary>
        public TestCore(SlimAuthLoginTestShim slimAuthLoginTestShim, 
                        IDeviceInfoFetcher deviceInfoFetcher,
                        INetworkInfoFetcher networkInfoFetcher)
        {
            this.slimAuthLoginTestShim = slimAuthLoginTestShim;
            this.deviceInfoFetcher = deviceInfoFetcher;
            this.networkInfoFetcher = networkInfoFetcher;
        }

        public string Id
        {
            get { return "TestCore"; }
        }

        public string Action(string message, Dictionary<string, string> args)
        {
            // Matching ignores case. "none" parses to None and falls through to the final else,
            // which throws.
            var id = (TestCoreActions)Enum.Parse(typeof(TestCoreActions), message, true);
            var testSlimLockShim = slimAuthLoginTestShim;

            if(id == TestCoreActions.Logon)
            {
                string data = null;
                // The "data" argument is required and is checked before the shim, so a missing
                // argument is reported even when the shim is also absent. The value is passed to
                // ShortcutLogon as the raw string.
                if (args.ContainsKey("data")) { data = args["data"]; }
                else { throw new ArgumentNullException("Logon data cannot be null."); }

                if (testSlimLockShim == null) { throw new InvalidOperationException("Not initialized logon shim yet."); }  
                testSlimLockShim.ShortcutLogon(data);


            }else if( id == TestCoreActions.Logout)
            {
                if (testSlimLockShim == null) { throw new InvalidOperationException("Not initialized logon shim yet."); }  
                // Logon and Logout reply with the action name as received.
                testSlimLockShim.ShortcutLogout();
            }
            else if (id == TestCoreActions.DeviceInfo)
            {
                if (deviceInfoFetcher == null) { throw new InvalidOperationException("Not initialized device info fetcher yet."); }  
                message = deviceInfoFetcher.GetDeviceInfo();
            }
            else if (id == TestCoreActions.NetworkInfo)
            {
                string reachability = null;
                // NetworkInfo needs a "reachability" argument, which is passed to the fetcher
                // unparsed; the fetcher's string becomes the reply.
                if (args.ContainsKey("reachability")) 
                {
                    reachability = args["reachability"];    
                }                 
                else
                {
                    throw new ArgumentNullException("Reachability data cannot be null");
                }
                if (networkInfoFetcher == null) { throw new InvalidOperationException("Not initialized network info fetcher yet."); }  
                message = networkInfoFetcher.GetDeviceNetworkInfo(reachability);
            }
            else if (id == TestCoreActions.ShimReady) 
            {
                message = "true"; // this just means that the shim is connected to the test run let the test bypass the shim.
            }
            else
            {
                throw new ArgumentException("Invalid action received");
            }
            return message;
        }
    }
}
