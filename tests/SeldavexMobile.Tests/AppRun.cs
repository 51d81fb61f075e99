// Drives the app as a user would: the device program in a child process (a fresh app each run, as a phone
// starts it; its data folder is kept across runs), typed commands in, the printed screens out.
using System;
using System.Diagnostics;
using System.IO;
using StandIn.Server;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	[CollectionDefinition("app", DisableParallelization = true)]
	public sealed class AppCollection { }

	public sealed class AppRun : IDisposable
	{
		public StandInServer Server { get; } = new StandInServer();
		public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"));

		public AppRun() { Server.Start(); }

		public string Address => "127.0.0.1:" + Server.Port;

		public bool Tablet { get; init; }

		public Transcript Device(params string[] commands)
		{
			var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Device.dll")}\" --data \"{DataDir}\"" + (Tablet ? " --tablet" : ""))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			using var process = Process.Start(start);
			process.ErrorDataReceived += (_, __) => { };
			process.BeginErrorReadLine();
			foreach (var command in commands)
				process.StandardInput.WriteLine(command);
			process.StandardInput.WriteLine("quit");
			var text = process.StandardOutput.ReadToEnd();
			process.WaitForExit(60000);
			return new Transcript(text);
		}

		// Starts the device and keeps it running: commands go to its standard input ("quit" ends it), what it
		// prints is appended to output.
		public Process StartDevice(System.Text.StringBuilder output)
		{
			var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Device.dll")}\" --data \"{DataDir}\"")
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			});
			process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
			process.ErrorDataReceived += (_, __) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			return process;
		}

		public void Dispose()
		{
			Server.Dispose();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}

	public sealed class Transcript
	{
		public Transcript(string text) { Text = text; }
		public string Text { get; }

		// What the device printed for the last run of this command.
		public string Of(string command)
		{
			var at = Text.LastIndexOf("> " + command + "\n", StringComparison.Ordinal);
			if (at < 0) return "";
			at += command.Length + 3;
			var end = Text.IndexOf("\n> ", at - 1, StringComparison.Ordinal);
			return end < 0 ? Text.Substring(at) : Text.Substring(at, end - at + 1);
		}

		public override string ToString() => Text;
	}
}
