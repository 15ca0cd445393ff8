// The start: builds the scenes, loads "Preloader" and takes the player's input, one command a line
// on standard input (see README). The prefs file is --prefs FILE, else $ZM_PREFS, else zm.prefs.json.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefs = Environment.GetEnvironmentVariable("ZM_PREFS");
            for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--prefs") prefs = args[i + 1];
            var session = new Session(string.IsNullOrEmpty(prefs) ? "zm.prefs.json" : prefs);
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                string output = session.Run(line);
                if (output.Length > 0) Console.Write(output);
            }
            return 0;
        }
    }
}
