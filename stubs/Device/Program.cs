// The device program: starts the app and runs typed commands from standard input (one a line).
using System;

namespace StandIn
{
	static class Program
	{
		static int Main(string[] args)
		{
			string data = "device-data", res = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
				if (args[i] == "--data") data = args[i + 1]; else if (args[i] == "--resources") res = args[i + 1];
			using var device = new Device(data, res);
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
