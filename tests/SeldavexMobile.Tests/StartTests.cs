/*
 * Runs the app with a scripted device session that types a loopback address on port 1, taps
 * Connect, waits, and checks the sign-in screen reports that no server was found.
 */
using Seldavex.Mobile.Resources;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	/// <summary>
	/// Sharing the "app" collection keeps xUnit from running these tests in parallel with others in
	/// it.
	/// </summary>
	[Collection("app")]
	public class StartTests
	{
		[Fact]
		public void StartShowsChooseServerAndReportsAnUnansweredAddress()
		{
			using var app = new AppRun();
			var run = app.Device("screen",
				"type sign_in_choose_server_fragment_server_name 127.0.0.1:1",
				"tap sign_in_choose_server_fragment_connect",
				"wait 2000",
				"screen");

			Assert.Contains("activity: SlimSignInActivity", run.Text);
			Assert.Contains("sign_in_choose_server_fragment_connect Button \"Connect\"", run.Text);
			Assert.Contains("sign_in_choose_server_fragment_recents_list", run.Text);
			// Built from the resource string, so the check follows whatever text that resource
			// holds.
			Assert.Contains("message: " + Strings.SignInNoServerFound, run.Text);
		}
	}
}
