// Stand-in for the Android phone (the program): `--api URL` stores the game server's address in
// the app's saved properties, `--properties FILE` picks the file they persist in between runs;
// then it starts the app, prints the screen, and reads one command a line from standard input
// (tap N, type N text, toggle N, scroll, back, wait S, quit), printing the screen after each.
using System;
using TextDevice;

static class Program
{
    static int Main(string[] args)
    {
        string api = null, properties = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--api" && i + 1 < args.Length)
                api = args[++i];
            else if (args[i] == "--properties" && i + 1 < args.Length)
                properties = args[++i];
            else
            {
                Console.Error.WriteLine("usage: Device [--api URL] [--properties FILE]");
                return 2;
            }
        }

        using (var host = DeviceHost.Start(api, properties, Console.Out))
        {
            Console.WriteLine(host.Screen());
            string line;
            while (!host.IsFinished && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                try
                {
                    Console.WriteLine(host.Do(line));
                }
                catch (DeviceCommandException e)
                {
                    Console.WriteLine("?? " + e.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine("(crash) " + e);
                }
            }
        }
        return 0;
    }
}
