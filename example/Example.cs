// The start: dotnet run --project example -- SCENE, then the player's actions on standard input,
// one per line (see README). End of input ends the program.
using System;

public static class Example
{
    public static void Main(string[] args)
    {
        Scenes.Open(args.Length > 0 ? args[0] : "menu");
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            PlayerInput.Act(line);
        }
    }
}
