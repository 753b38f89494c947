// Stand-in for the device's player program: starts the game and feeds it the commands read from
// standard input (see README), until `quit` or the end of the input.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string dataDir = args.Length > 0 ? args[0] : "run-data";
        GameHost host = GameHost.Start(dataDir);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!host.Execute(line))
            {
                break;
            }
        }
        return 0;
    }
}
