// Stands in for the App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes), which no registry
// serves: each call writes what it is given to standard error and keeps its state; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
	/// <summary>
	/// Keeps the last app secret and one merged map of custom properties in static state; Analytics
	/// and Crashes each hold an enabled flag that decides whether their track calls print anything.
	/// </summary>
	public static class AppCenter
	{
		public static string AppSecret { get; private set; }
		public static IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

		public static void Start(string appSecret, params Type[] services)
		{
			AppSecret = appSecret;
			Console.Error.WriteLine("AppCenter.Start {0} [{1}]", appSecret, string.Join(", ", services.Select(s => s.Name)));
		}

		public static void SetCustomProperties(CustomProperties properties)
		{
			foreach (var p in properties.Values)
				if (p.Value == null) Properties.Remove(p.Key); else Properties[p.Key] = p.Value;
			Console.Error.WriteLine("AppCenter.SetCustomProperties {0}", string.Join(", ", properties.Values));
		}
	}

	public class CustomProperties
	{
		// A null value clears the property.
		public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();

		public CustomProperties Set(string key, string value) { this.Values[key] = value; return this; }

		public CustomProperties Clear(string key) { this.Values[key] = null; return this; }
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static bool Enabled { get; private set; } = true;

		public static Task SetEnabledAsync(bool enabled)
		{
			Enabled = enabled;
			Console.Error.WriteLine("Analytics.SetEnabledAsync {0}", enabled);
			return Task.CompletedTask;
		}

		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			if (Enabled) Console.Error.WriteLine("Analytics.TrackEvent {0} {1}", name, string.Join(", ", properties ?? new Dictionary<string, string>()));
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public class ErrorReport { }

	public static class Crashes
	{
		public static bool Enabled { get; private set; } = true;
		/// <summary>
		/// Both callbacks are stored but never invoked here, whereas the real Crashes module calls
		/// them while processing crash reports.
		/// </summary>
		public static Func<bool> ShouldAwaitUserConfirmation { get; set; }
		public static Func<ErrorReport, bool> ShouldProcessErrorReport { get; set; }

		public static Task SetEnabledAsync(bool enabled)
		{
			Enabled = enabled;
			Console.Error.WriteLine("Crashes.SetEnabledAsync {0}", enabled);
			return Task.CompletedTask;
		}

		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			if (Enabled) Console.Error.WriteLine("Crashes.TrackError {0} {1}", exception?.GetType().Name + ": " + exception?.Message, string.Join(", ", properties ?? new Dictionary<string, string>()));
		}
	}
}
