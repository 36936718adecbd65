using System;
using System.IO;

/// <summary>
/// Start of the game outside the engine: boots the main menu, then plays the commands of the input
/// file named on the command line and prints one line of what a player would see and hear after
/// each. Preferences are kept in game.prefs in the working folder.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1 || !File.Exists(args[0]))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <input file>");
            return 1;
        }

        Scenes.Boot("mainmenu", Path.Combine(Directory.GetCurrentDirectory(), "game.prefs"));

        Player player = new Player();
        Console.WriteLine("boot -> " + player.Status());
        foreach (string line in File.ReadAllLines(args[0]))
        {
            string command = line.Split('#')[0].Trim();
            if (command.Length > 0)
                Console.WriteLine(player.Run(command));
            if (player.Quit)
                break;
        }
        return 0;
    }
}
