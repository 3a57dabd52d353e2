using System;

/// <summary>
/// The start: dotnet run --project host -- PROFILE [easy|hard], then typed commands, one a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameScene scene = GameScene.Build(args.Length > 0 ? args[0] : "Player", args.Length < 2 || args[1] != "hard");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                scene.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
    }
}
