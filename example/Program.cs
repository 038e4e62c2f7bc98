using System;

/// <summary>
/// Runs the game from typed commands, one a line, until the input ends:
/// dotnet run --project example [seed] &lt; example/round.txt
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Game.Start(args.Length > 0 ? int.Parse(args[0]) : 1);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Game.Execute(line);
        }
    }
}
