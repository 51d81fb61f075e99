using System;
using System.Text;
using Seldavex.Mobile.Core.Logging;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.UI;

namespace Seldavex.Mobile.Core
{
	public class CustomerSupportHandler
	{
		public const string InternalEmailRecipient = "beta@vendor.example";

		public const string ExternalEmailRecipient = "mobilesupport@vendor.example";

		/// <summary>
		/// Uses local time, so the name changes every second and two calls in the same second give
		/// the same name.
		/// </summary>
		public static string DeviceLogName => "DeviceLog_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".txt";

		/// <summary>
		/// Compose the body of a support email with device information and room for any additional info the user might supply.
		/// </summary>
		public static string ComposeCustomerSupportEmail(string deviceInfo, string buildVersion)
		{
			var builder = new StringBuilder();

			// The trailing space before each newline is part of the body text; the blank lines
			// leave room for the user to fill in.
			builder.Append(Strings.SupportEmailBeginning).Append(" \n");
			builder.Append(Strings.SupportEmailThanksFromSeldavex).Append(" \n\n");
			builder.Append(Strings.SupportEmailNameAndCaseNumber).Append(" \n\n");
			builder.Append(Strings.SupportEmailContact).Append(" \n\n");
			builder.Append(Strings.SupportEmailReproSteps).Append(" \n\n\n");
			builder.Append("-----------------\n");
			builder.Append(GetDeviceInfoString(deviceInfo, buildVersion));
			builder.Append("-----------------\n");
			return builder.ToString();
		}

		public static string GetDeviceInfoString(string deviceInfo, string buildVersion)
		{
			var builder = new StringBuilder();

			builder.AppendLine($"{deviceInfo} {buildVersion}");
			builder.AppendLine($"{Strings.AnalyticsId} {Analytics.Instance.DeviceId}");

			return builder.ToString();
		}

		/// <summary>
		/// Always returns the external address; the internal recipient constant is not used here.
		/// </summary>
		public static string GetCustomerSupportEmailRecipient()
		{
			return ExternalEmailRecipient;
		}

		public static string GetCustomerSupportEmailSubject()
		{
			return Strings.SupportEmailSubject;
		}

		/// <summary>
		/// Writes one JSON log event per line, in the order the in-memory queue gives them.
		/// </summary>
		public static string GetLogEvents()
		{
			var events = MemoryLogAppender.Instance.EventQueue;
			var sb = new StringBuilder();
			foreach (var logEvent in events)
			{
				sb.AppendLine(logEvent.AsJson);
			}

			return sb.ToString();
		}


		// Check that the preconditions for enabling the customer support features are met.
		// Must be as consistent as reasonably possible because the logging system may be used
		// before the application has fully initialized.
		public static LogLevel AdjustMaxLogLevel()
		{
			LogLevel maxLogLevel;
			// Enabling customer support raises the maximum to Trace and records an analytics event
			// each time this runs.
			if (FeatureFlags.CustomerSupportEnabled)
			{
				// Start by screening out levels that are intended only for use during development.
				maxLogLevel = LogLevel.Trace;

				// Track the start of customer support.
				Analytics.Instance.Track(Marker.CustomerSupportSetting, "Status", "On");
			}
			else
			{
				// Revert to the default maximum level for production use.
				maxLogLevel = LogLevel.Warn;
			}


			return maxLogLevel;
		}
	}
}
