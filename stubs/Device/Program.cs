// The device: starts the phone and the app, reads commands and prints the screen (see README).
// dotnet run --project stubs/Device -- [--data DIR] [--drive DIR] [--extra N]
using System;

namespace StandIn.Device
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = "device-data", drive = "drive-data";
			int? extra = null;
			for (var i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": data = args[i + 1]; break;
					case "--drive": drive = args[i + 1]; break;
					case "--extra": extra = int.Parse(args[i + 1]); break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			// What the app writes to the console goes to the phone's log (standard error).
			var screen = Console.Out;
			Console.SetOut(Console.Error);
			var handset = Launcher.Start(data, drive, extra);
			screen.Write(handset.Screen());
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				screen.WriteLine("> " + line);
				screen.Write(handset.Command(line));
			}
			return 0;
		}
	}
}
