/*
 * Exercises the app's test action server. It is a listener on loopback port 10110 that takes one
 * "SHIM#CORE#" message per connection, splits it on '#' into a shim id, an action and key=value
 * arguments, hands it to the registered shim and writes back the answer. Send and Until are the
 * helpers other test classes import: Send connects, writes and reads until the app closes the
 * connection, and Until polls a reader until a condition holds. The end-to-end fact runs the app
 * beside a device process and plays a test tool's session over the socket, while the other two
 * call the router directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Seldavex.Mobile.Test.Shims;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	/// <summary>
	/// Test classes in the same xUnit collection never run in parallel, which matters because they
	/// share port 10110 and the device.
	/// </summary>
	[Collection("app")]
	public class ActionServerTests
	{
		// One message a connection, as the test tool sends it; retried while the app's listener is not up yet.
		internal static string Send(string message)
		{
			// A refused connection is retried every 500 ms; once tries reaches 60 (about 30 s) the
			// filter no longer matches and the SocketException reaches the caller.
			for (var tries = 0; ; tries++)
			{
				try
				{
					using var client = new TcpClient("127.0.0.1", 10110);
					var stream = client.GetStream();
					stream.ReadTimeout = 30000;
					stream.Write(Encoding.UTF8.GetBytes("SHIM#CORE#" + message));
					// ReadToEnd returns only when the app closes its end, so the whole reply is
					// what the shim answered; a read that stalls longer than ReadTimeout fails
					// instead of hanging.
					return new StreamReader(stream).ReadToEnd();
				}
				catch (SocketException) when (tries < 60) { Thread.Sleep(500); }
			}
		}

		/// <summary>
		/// Calls read up to 21 times, 500 ms apart (about 10 s), and returns the last text even
		/// when done never held, so the caller's assertion shows what was last seen.
		/// </summary>
		internal static string Until(Func<string> read, Func<string, bool> done)
		{
			var text = read();
			for (var i = 0; i < 20 && !done(text); i++) { Thread.Sleep(500); text = read(); }
			return text;
		}

		[Fact]
		public void TestToolSignsInReadsTheAppAndSignsOutOverTheSocket()
		{
			using var app = new AppRun();
			// A refused connect shows the port is free before this app starts, so the replies
			// below come from this run.
			Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 10110).Dispose()); // no other app holds the port
			var output = new StringBuilder();
			using var device = app.StartDevice(output);
			var mark = 0;
			// Runs one device command and returns only its output: it follows the command with
			// "wait N" for a fresh N, polls until the device echoes "> wait N", cuts there and
			// keeps from the last echo of the command; with mark at 2 the marker is "> wait 3\n".
			string Device(string command)
			{
				var marker = "> wait " + ++mark + "\n";
				device.StandardInput.WriteLine(command);
				device.StandardInput.WriteLine("wait " + mark);
				var text = Until(() => { lock (output) return output.ToString(); }, t => t.Contains(marker));
				text = text.Substring(0, text.IndexOf(marker));
				return text.Substring(text.LastIndexOf("> " + command + "\n"));
			}
			try
			{
				var logon = "{\"Server\":\"127.0.0.1\",\"Port\":" + app.Server.Port + ",\"UserName\":\"ann\",\"UserDisplayName\":\"Ann Lee\",\"Password\":\"ann-pass\","
					+ "\"Sites\":[{\"SiteIdentifier\":\"\",\"SiteName\":\"Default\",\"SheetImageCachingAllowed\":true,\"CommentingAllowed\":true}]}";
				Assert.Equal("Logon", Send("TestCore#Logon#data=" + logon));
				// Sign-in over the socket finishes later than its reply, so the device screen is
				// polled until the navigator activity shows.
				Assert.Contains("activity: SheetNavigatorActivity", Until(() => Device("screen"), s => s.Contains("SheetNavigatorActivity")));

				Assert.Contains("\"DeviceType\":\"Phone\"", Send("TestCore#DeviceInfo"));
				Assert.Contains("\"Reachability\":\"wifi\"", Send("TestCore#NetworkInfo#reachability=wifi"));
				Assert.Contains("\"ManagedMemory\":", Send("TestMemory#GetTotalMemory"));
				// The storage shim answers "None" until the favorites have been cached, so it is
				// polled past that.
				Assert.Contains("Budget 2026", Until(() => Send("TestStorage#GetCacheFavorites#serverId=127.0.0.1#siteId="), s => s != "None"));
				Assert.Contains(".png", Until(() => Send("TestStorage#GetCacheImages#serverId=127.0.0.1#siteId="), s => s.Contains(".png")));
				Assert.Equal("PerformBackgroundFetch", Send("TestBackgroundRefresh#PerformBackgroundFetch"));

				Assert.Equal("UpdateBooleanValue", Send("TestFeatureFlags#UpdateBooleanValue#key=uiCustomerSupport#value=true"));
				Assert.Contains("{\"Key\":\"CustomerSupportEnabled\",\"Value\":true}", Send("TestFeatureFlags#GetFeatureFlags"));
				Assert.Equal("http://127.0.0.1:" + app.Server.Port + "/", Send("TestTokenStorage#GetServerInfo"));
				Assert.Equal("True", Send("TestTokenStorage#TokenRecordExists"));

				// FailAllRequests makes the app's HTTP session fail every request until "None"
				// switches it back; the wait gives requests already started time to finish before
				// the second refresh.
				Send("TestHttpClientSession#FailAllRequests");
				Assert.Contains("Test Shim forcing client failure", Device("refresh viewCollectionViewSheetNavigatorId"));
				Send("TestHttpClientSession#None");
				Device("wait 2000");
				Assert.DoesNotContain("Test Shim forcing", Device("refresh viewCollectionViewSheetNavigatorId"));

				Assert.Equal("Logout", Send("TestCore#Logout"));
				Assert.Contains("sign_in_choose_server_fragment_server_name", Until(() => Device("screen"), s => s.Contains("sign_in_choose_server_fragment_server_name")));
				// An unknown shim id is answered with a plain message, while an unknown action of
				// a known shim comes back as an exception answer.
				Assert.Equal("Shim not found: Nope", Send("Nope#Logon"));
				Assert.StartsWith("#EXCEPTION#", Send("TestCore#Nope"));
			}
			finally
			{
				// The device is asked to quit and is killed if it has not exited within 30 s, so a
				// stuck run does not keep the port from the next test.
				device.StandardInput.WriteLine("quit");
				if (!device.WaitForExit(30000)) device.Kill();
			}
		}

		sealed class EchoShim : IShim
		{
			public string Id => "Echo";
			/// <summary>
			/// Dictionary entries print as "[key, value]", which is how the expected answers below
			/// spell the arguments.
			/// </summary>
			public string Action(string message, Dictionary<string, string> args) => message + ":" + string.Join(",", args);
		}

		/// <summary>
		/// Worked cases: "bad" has no '=' and "b=x=y" has two, so both are dropped, while "c="
		/// keeps an empty value; a message without a shim id, or without the prefix, is invalid,
		/// and a blank one counts as null.
		/// </summary>
		[Theory]
		[InlineData("SHIM#CORE#Echo#Act#a=1#bad#b=x=y#c=", "Act:[a, 1],[c, ]")]
		[InlineData("SHIM#CORE#Echo#Act", "Act:")]
		[InlineData("SHIM#CORE#Missing#Act", "Shim not found: Missing")]
		[InlineData("SHIM#CORE", "The Shim message was invalid")]
		[InlineData("junk", "The Shim message was invalid")]
		[InlineData(" ", "The Shim message null")]
		public void MessagesAreRoutedToTheirShimWithTheirArguments(string message, string answer)
		{
			TestActionServer.Instance.Register(new EchoShim());
			Assert.Equal(answer, TestActionServer.Instance.RouteMessageToShim(message));
		}

		[Fact]
		public void AShimThatFailsAnswersWithTheException()
		{
			// Logon without its data argument throws inside the shim, and the answer is
			// "#EXCEPTION#", a newline and the exception text.
			var answer = TestActionServer.Instance.RouteMessageToShim("SHIM#CORE#TestCore#Logon");
			Assert.StartsWith("#EXCEPTION#\nSystem.ArgumentNullException", answer);
		}
	}
}
