// Stands in for the reporting server as a program: dotnet run --project stubs/Server -- --port N
// [--data DIR] [--auth Local,Saml,WindowsIntegrated,SiteSaml] [--saml-user NAME] [--windows-user NAME]
using System;
using System.Linq;
using System.Threading;

namespace StandIn.Server
{
	static class Program
	{
		static void Main(string[] args)
		{
			string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
			var port = int.TryParse(Arg("--port"), out var p) ? p : 8000;
			using (var server = new StandInServer(Arg("--data"), port))
			{
				if (Arg("--auth") != null)
					server.AuthenticationTypes = Arg("--auth").Split(',').ToList();
				server.SamlUser = Arg("--saml-user") ?? server.SamlUser;
				server.WindowsUser = Arg("--windows-user") ?? server.WindowsUser;
				server.Start();
				Console.WriteLine("Server stand-in listening on " + server.BaseUri);
				var done = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
				done.Wait();
			}
		}
	}
}
