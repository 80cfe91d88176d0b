// The start: a console program that does the Unity player's part (see README.md).
// Options: --data DIR (the device's storage, kept between runs), --unpaced (frames as fast as possible).
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] _args)
		{
			string dataDir = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "program-player");
			bool paced = true;
			for (int i = 0; i < _args.Length; i++)
			{
				if (_args[i] == "--data" && i + 1 < _args.Length)
				{
					dataDir = _args[++i];
				}
				else if (_args[i] == "--unpaced")
				{
					paced = false;
				}
			}
			Directory.CreateDirectory(dataDir);
			Game.Boot(dataDir, paced);
			try
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (line.Trim() == "quit")
					{
						break;
					}
					string output = Commands.Run(line);
					if (output.Length > 0)
					{
						Console.WriteLine(output.TrimEnd());
					}
				}
			}
			finally
			{
				Game.Shutdown();
			}
			return 0;
		}
	}
}
