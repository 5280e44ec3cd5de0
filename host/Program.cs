// The start: `dotnet run --project host [-- --save DIR]` boots the game and reads commands from standard
// input, one a line, printing what each did; `-- example` runs the example instead.
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if(args.Length > 0 && args[0] == "example")
			{
				Console.Write(Example.Run());
				return 0;
			}
			string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
			for(int i = 0; i + 1 < args.Length; i++)
			{
				if(args[i] == "--save")
				{
					save = args[i + 1];
				}
			}
			GameHost.Boot(string.IsNullOrEmpty(save) ? "save" : save);
			Console.WriteLine("main_menu loaded; commands: frames N | seconds S | tap NAME | press NAME | release NAME | drag NAME X | show | quit");
			string line;
			while((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if(line.Length == 0)
				{
					continue;
				}
				Console.WriteLine("> " + line);
				if(line == "quit")
				{
					break;
				}
				Console.WriteLine(GameHost.Execute(line));
			}
			return 0;
		}
	}
}
