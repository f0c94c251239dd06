// Console host: does the engine's part for the game's scripts. It registers the build scenes,
// builds each one in code when it loads (sounds and art are blank placeholders), runs frames and
// takes typed commands, one a line.
using System;

public static class Program
{
    public static void Main()
    {
        var host = new Host();
        host.Start();
        Console.WriteLine("Commands: frames N, click NAME, set NAME VALUE, hold AXIS VALUE, press KEY, drag NAME X Y, anim NAME CLIP, state, quit");
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
            Console.WriteLine(host.Execute(line));
    }
}
