// Stands in for AWS Mobile Analytics (AWSSDK.MobileAnalytics), which no registry serves: each call
// writes what it is given to standard error and keeps its state; nothing is sent.
using System;
using System.Collections.Generic;
using Amazon.CognitoIdentity;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
	/// <summary>
	/// Hands out one manager per app id from a locked static map, with a null id sharing the
	/// empty-string slot; credentials, region and config are only printed, and the only state a
	/// manager keeps is its paused flag.
	/// </summary>
	public class MobileAnalyticsManagerConfig
	{
		public bool AllowUseDataNetwork { get; set; }
		public int SessionTimeout { get; set; }
	}

	public class CustomEvent
	{
		public CustomEvent(string eventType) { this.EventType = eventType; }

		public string EventType { get; }
		public IDictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

		public void AddAttribute(string attributeName, string attributeValue) { this.Attributes[attributeName] = attributeValue; }
	}

	public class MobileAnalyticsManager
	{
		private static readonly Dictionary<string, MobileAnalyticsManager> Instances = new Dictionary<string, MobileAnalyticsManager>();

		public bool Paused { get; private set; }

		public static MobileAnalyticsManager GetOrCreateInstance(string appId, CognitoAWSCredentials credentials, RegionEndpoint regionEndpoint, MobileAnalyticsManagerConfig maConfig)
		{
			lock (Instances)
			{
				if (!Instances.TryGetValue(appId ?? string.Empty, out var manager))
					Instances[appId ?? string.Empty] = manager = new MobileAnalyticsManager();
				Console.Error.WriteLine("MobileAnalyticsManager.GetOrCreateInstance {0} {1} {2} data network={3} session timeout={4}", appId, credentials?.IdentityPoolId, regionEndpoint?.SystemName, maConfig?.AllowUseDataNetwork, maConfig?.SessionTimeout);
				return manager;
			}
		}

		public void PauseSession()
		{
			this.Paused = true;
			Console.Error.WriteLine("MobileAnalyticsManager.PauseSession");
		}

		public void ResumeSession()
		{
			this.Paused = false;
			Console.Error.WriteLine("MobileAnalyticsManager.ResumeSession");
		}

		public void RecordEvent(CustomEvent customEvent)
		{
			Console.Error.WriteLine("MobileAnalyticsManager.RecordEvent {0} {1}", customEvent?.EventType, string.Join(", ", customEvent?.Attributes ?? new Dictionary<string, string>()));
		}
	}
}
