namespace Seldavex.Mobile
{
	/// <summary>
	/// Owns Xamarin Insights API key.
	/// </summary>
	class XamarinInsights
	{
		/// <summary>
		/// As a const, the value is compiled into every caller; rebuild them after changing it.
		/// </summary>
		public const string ApiKey = "YOUR_XAMARIN_INSIGHTS_API_KEY";
	}
}
