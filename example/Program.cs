// The example's start: reads one command a line from standard input until quit or the end of input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        using (var app = new App(args.Length > 0 ? args[0] : "example.prefs.json"))
        {
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim() == "") continue;
                try { Console.Write(app.Run(line)); }
                catch (Exception e) { Console.WriteLine("? " + e.Message); }
            }
            // The player writes the preferences when the app closes.
            PlayerPrefs.Save();
        }
    }
}
