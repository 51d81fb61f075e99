using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Core
{
	/// <summary>
	/// Process-wide settings held in static state, with no locking, read and written as the app's
	/// settings change.
	/// </summary>
	public static class FeatureFlags
	{
		public static String WebViewUrlParameters
		{
			get
			{
				return webViewUrlParameters;
			}
			set
			{
				webViewUrlParameters = value;
			}
		}

		public static Boolean DebugViewDisplay
		{
			get;
			set;
		}

		public static Boolean DisplayTouchHighlightsAlways
		{
			get;
			set;
		}

		public static Boolean CustomerSupportEnabled
		{
			get;
			set;
		}

		public static Boolean CustomerSupportRequestBodyEnabled
		{
			get;
			set;
		}

        public static Boolean ForegroundOAuthEnabled
        {
            get;
            set;
        }

        public static Boolean OfflineModeEnabled
        {
            get;
            set;
        }

        public static Boolean UnifiedSheetsApi
        {
            get;
            set;
        }

        public static Boolean AndroidHttpClientEnabled
        {
            get;
            set;
        }

        public static Boolean GalleryButtonEnabled
        {
            get;
            set;
        }

		public static Boolean WebAuthEnabled
		{
			get;
			set;
		}

		public static Boolean KioskModeEnabled
		{
			get;
			set;
		}

		public static int KioskTimeoutValue
		{
			get;
			set;
		}

		public static Boolean RecordVideoEnabled
		{
			get;
			set;
		}

		public static Boolean WebViewDebugEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Not stored here; reads and writes go straight through to Analytics.Instance.
		/// </summary>
		public static Boolean AnalyticsFeedback
		{
			get
			{
				return Analytics.Instance.Enabled;
			}
			set
			{
				Analytics.Instance.Enabled = value;
			}
		}

        /// <summary>
        /// Starts empty and is replaced as a whole by SetCustomServers, never edited in place.
        /// </summary>
        public static IReadOnlyList<NamedServer> CustomServers
		{
			get
			{
                return customServers;
			}
		}

        /// <summary>
        /// Decodes a comma delimited server input lists into a IReadOnlyList of <see cref="NamedServer"/>
        /// pairs presented as the CustomServers settings property of this class.
        /// </summary>
        /// <param name="serverDisplayNames">A comma-separated list of custom, user-settable server display names.</param>
        /// <param name="serverURIs">A comma-separated list of server URLs or CIDR server network ranges.</param>
        public static void SetCustomServers(string serverDisplayNames, string serverURIs)
		{
            // Names and URIs are parsed on their own, so blanks are dropped from each list before
            // they are paired by position.
            var serverNameList = ParseCustomServers(serverDisplayNames);
            var serverDescriptorList = ParseCustomServers(serverURIs);
            // One assignment swaps the whole list, so readers see either the old list or the new
            // one.
            customServers = AssembleCustomServerPairs(serverNameList, serverDescriptorList);
		}

        /// <summary>
        /// Assembles IReadOnlyList&lt;NamedServer&gt; by "zipping" an IReadOnlyList&lt;string&gt; serverNameList
        /// with an IReadOnlyList&lt;string&gt; serverURIList. One entry is created for each item of serverURIList;
        /// where serverNameList has no matching entry, the server URI is used as the display name.
        /// </summary>
        /// <param name="serverNameList">An IReadOnlyList&lt;string&gt; containing the server display names. May differ in length from serverURIList.</param>
        /// <param name="serverURIList">An IReadOnlyList&lt;string&gt; containing the server URLs or CIDR server network ranges.</param>
        /// <returns>An IReadOnlyList&lt;NamedServer&gt; containing an NamedServer instances.</returns>
        public static IReadOnlyList<NamedServer> AssembleCustomServerPairs(IReadOnlyList<string> serverNameList, IReadOnlyList<string> serverURIList)
        {
            List<NamedServer> namedServerPairList = new List<NamedServer>();
            // Output length follows the URI list; extra names are ignored.
            for (var i = 0; i < serverURIList.Count; i++)
            {
                var serverURI = serverURIList[i];
                // Fall back to the server URI when there are fewer server names than server URIs.
                var serverName = i < serverNameList.Count ? serverNameList[i] : serverURI;
                namedServerPairList.Add(new NamedServer(serverName, serverURI));
            }
            return namedServerPairList;
        }

        /// <summary>
        /// Parses a comma-separated server input list into a sanitized IReadOnlyList of string presented.
        /// </summary>
        /// <param name="serverNames">A comma-separated list of server URLs, names, or CIDR server network ranges.</param>
        public static IReadOnlyList<string> ParseCustomServers(string serverNames)
        {
	        var customServerList = new List<string>();
	        // Null input gives an empty list rather than an exception.
	        if (serverNames != null)
	        {
		        // Example: " a, ,b," becomes ["a","b"]; whitespace-only and empty entries are
		        // dropped.
		        foreach (var serverName in serverNames.Split(','))
		        {
			        // Trim input server names and skip empty ones
			        var name = serverName.Trim();
			        if (name.Length > 0)
			        {
						customServerList.Add(name);
			        }
		        }
	        }
            return customServerList;
        }

		public static string CustomServerListTitle
		{ 
			get;
			set;
		}

		public static string DefaultUsername
		{
			get;
			set;
		}

		public static Boolean DisableUsernameField
		{
			get;
			set;
		}

		public static Boolean RemoveSeldavexOnlineButton
		{
			get;
			set;
		}

		public static Boolean HideServerNameField
		{
			get;
			set;
		}

		public static Boolean ScrollAwayEnabled
		{
			get;
			set;
		}

		public static Boolean AuthoringEnabled
		{
			get;
			set;
		}
        
		public static Boolean IsCommentingMockDataEnabled
		{
			get;
			set;
		}

		public static Boolean IsCommentingMentionsEnabled
		{
			get;
			set;
		}

		public static Boolean IsCommentingDeleteEnabled
		{
			get;
			set;
		}

		public static Boolean DisableKerberosError
		{
			get;
			set;
		}

		public static Boolean DisableSavedCredentials
		{
			get;
			set;
		}

		public static Boolean DisableDataDownload
		{
			get;
			set;
		}

        /// <summary>
        /// Keys for the app's own settings; the values are the stored names, so renaming one loses
        /// values saved under the old name.
        /// </summary>
        public const String AnalyticsKey = "uiAnalytics";
        public const String TouchHighlights = "uiFingerTips";
        public const String CustomerSupportKey = "uiCustomerSupport";
        public const String CustomerSupportRequestBodyKey = "uiSupportRequestBody";
        public const String OverrideMDMSettingsKey = "uiOverrideMDMSettings";
		public const String CustomServerListKey = "uiMimicAppServiceHosts";
		public const String CustomServerNameListKey = "uiMimicAppServiceHostLabels";
        public const String CustomServerListTitleKey = "uiMimicCustomHostsTitle";
        public const String RemoveOnlineButtonKey = "uiMimicRemoveSeldavexOnlineButton";
		public const String DefaultUsernameKey = "uiMimicUsername";
		public const String DisableUsernameFieldKey = "uiMimicRestrictUsername";
		public const String HideServerNameFieldKey = "uiMimicHideServerNameField";
        public const String DisableKerberosErrorKey = "uiMimicDisableKerberosError";
        public const String DisableSavedCredentialsKey = "uiMimicDisableSavedCredentials";
        public const String DisableDataDownloadKey = "uiMimicDisableDataDownload";
        
        /// <summary>
        /// Keys read from managed app configuration; they must match the names the configuration
        /// supplies.
        /// </summary>
        public const String AppConfigCustomServerListKey = "AppServiceHosts";
        public const String AppConfigCustomServerNamesKey = "AppServiceHostLabels";
        public const String AppConfigCustomServersTitleKey = "CustomHostsTitle";
        public const String AppConfigRemoveSeldavexOnlineButtonKey = "RemoveSeldavexOnlineButton";
        public const String AppConfigDefaultUsernameKey = "UserName";
        public const String AppConfigRestrictUsernameKey = "RestrictUsername";
        public const String AppConfigRestrictServersKey = "RestrictServers";
        public const String AppConfigHideServerNameFieldKey = "HideServerNameField";
        public const String AppConfigDisableKerberosErrorKey = "DisableKerberosError";
        public const String AppConfigDisableSavedCredentialsKey = "DisableSavedCredentials";
        public const String AppConfigDisableDataDownloadKey = "DisableDataDownload";
        
		public const String UrlParametersKey = "uiUrlParams";
        public const String ForegroundOAuthKey = "uiForegroundOAuth";
        public const String OfflineModeKey = "uiOfflineMode";
        public const String AndroidHttpClientKey = "uiAndroidHttpClient";
		public const String ScrollAwayKey = "uiScrollAwayNavBar";
		public const String AuthoringKey = "uiAuthoring";
		public const String SlimAuthKey = "uiSlimAuth";
        public const String GalleryButtonKey = "uiGalleryButton";

		public const String CommentingMockDataKey = "uiCommentingMockData";
		public const String CommentingMentionsKey = "uiCommentingMentions";
		public const String CommentDeleteKey = "uiCommentingDelete";

		public const String WebAuthKey = "uiWebAuth";
		public const String RecordVideoKey = "uiRecordVideo";
		public const String KioskModeKey = "uiKioskMode";
        public const String KioskTimeoutKey = "uiKioskTimeout";

		public const String WebViewDebugKey = "uiWebViewDebug";

		/// <summary>
		/// Starts as an empty string, not null, so readers can append it without a null check.
		/// </summary>
		private static String webViewUrlParameters = String.Empty;
        private static IReadOnlyList<NamedServer> customServers = new List<NamedServer>();
	}
}
