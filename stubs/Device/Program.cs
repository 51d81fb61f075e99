// The device program: starts the app and runs typed commands from standard input (one a line).
using System;

namespace StandIn
{
	static class Program
	{
		static int Main(string[] args)
		{
			string data = "device-data", res = null;
			bool tablet = false;
			for (int i = 0; i < args.Length; i++)
				if (args[i] == "--tablet") tablet = true; else if (i + 1 < args.Length && args[i] == "--data") data = args[++i]; else if (i + 1 < args.Length && args[i] == "--resources") res = args[++i];
			using var device = new Device(data, res, tablet: tablet);
			Console.Write(device.Start());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				Console.Write(device.Run(line));
				if (device.Quit) break;
			}
			return 0;
		}
	}
}
