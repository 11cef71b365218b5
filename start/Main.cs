using System;

namespace Start
{
    public static class Program
    {
        /// <summary>Starts the game (saved progress in the file given, else game.prefs) and reads one
        /// command a line from standard input until quit or its end.</summary>
        public static void Main(string[] args)
        {
            var host = Host.Boot(args.Length > 0 ? args[0] : "game.prefs");
            Console.Write(host.Screen());
            string line;
            while (!host.quit && (line = Console.ReadLine()) != null)
            {
                Console.Write(host.Run(line));
            }
            if (!host.quit) Console.Write(host.Run("quit"));
        }
    }
}
