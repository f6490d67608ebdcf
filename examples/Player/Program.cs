// The start: the host's part of the player. Registers the game's two scenes, starts the main menu
// on the engine stand-in with a data folder, and reads typed commands, one a line. Log lines
// (opened URLs among them) are printed as they come.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	const string Help = "commands: show | tap X Y | tap TEXT | swipe left|right | back | wait SECONDS | quit";

	static int Main(string[] args)
	{
		var dataFolder = args.Length > 0 ? args[0]
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dictator");
		Directory.CreateDirectory(dataFolder);

		UnityEngine.Player.LogAdded += line => Console.WriteLine("log: " + line);
		UnityEngine.Player.RegisterScene("mainMenu", typeof(MainMenu), typeof(TouchHelper));
		UnityEngine.Player.RegisterScene("game", typeof(GameBehaviour), typeof(TouchHelper));
		UnityEngine.Player.Start("mainMenu", dataFolder);
		UnityEngine.Player.RunSeconds(1);
		Console.WriteLine("data folder: " + dataFolder);
		Console.WriteLine(Help);

		string line;
		while (!UnityEngine.Player.HasQuit && (line = Console.ReadLine()) != null)
		{
			var words = line.Trim().Split(new[] { ' ' }, 2);
			var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0].ToLowerInvariant())
			{
				case "": break;
				case "show": Console.WriteLine(UnityEngine.Player.Show()); break;
				case "tap":
					var xy = rest.Split(' ');
					float x, y;
					if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
						&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
						UnityEngine.Player.Tap(x, y);
					else if (!UnityEngine.Player.Tap(rest))
						Console.WriteLine("nothing on the screen reads: " + rest);
					Settle();
					break;
				case "swipe": UnityEngine.Player.Swipe(rest.ToLowerInvariant() == "right"); Settle(); break;
				case "back": UnityEngine.Player.Back(); Settle(); break;
				case "wait":
					float seconds;
					if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) UnityEngine.Player.RunSeconds(seconds);
					else Console.WriteLine(Help);
					break;
				case "quit": UnityEngine.Player.Stop(); return 0;
				default: Console.WriteLine(Help); break;
			}
		}
		if (UnityEngine.Player.HasQuit) Console.WriteLine("the game quit");
		UnityEngine.Player.Stop();
		return 0;
	}

	// Lets a screen change that a command started finish before the next command.
	static void Settle()
	{
		if (!UnityEngine.Player.HasQuit) UnityEngine.Player.RunSeconds(1);
	}
}
