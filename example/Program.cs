using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- [MainMenu|EvmeniaSurvivalTutorialBase|Evmenia] [--mobile]
    /// then one command a line on standard input (README lists them).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "MainMenu";
            bool mobile = false;
            foreach (string arg in args)
            {
                if (arg == "--mobile") mobile = true;
                else scene = arg;
            }
            Game.Boot(scene, mobile);
            Console.Write(Game.Screen());
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                string shown;
                try { shown = Game.Do(line); }
                // A command missing a number or a name is answered, not fatal.
                catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
                {
                    shown = "can't read that command (README lists them): " + line.Trim();
                }
                // The screen print ends its own lines; a one-line answer gets its line end here.
                Console.Write(shown.Length == 0 || shown.EndsWith("\n") ? shown : shown + "\n");
            }
            return 0;
        }
    }
}
