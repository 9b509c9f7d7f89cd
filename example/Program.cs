// The start: runs the game from its first scene and plays the commands read from standard input, one a line.
using System;
using System.Globalization;

static class Program
{
    static void Main() {
        Game.Start();
        string line;
        while ((line = Console.ReadLine()) != null) {
            // Null separators split on any whitespace and empty entries are dropped, so "touch
            // 0.5 0.5" gives three words. Blank lines and lines starting with # are skipped.
            string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) continue;
            // Echoes each command when input comes from a file or pipe, so the output reads as a
            // transcript.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
            try {
                Do(a);
            } catch (Exception e) when (e is ArgumentException || e is FormatException) {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same on every locale.
    /// </summary>
    static float ParseFloat(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Do(string[] a) {
        // The key joins the command with its argument count, so "touch 3 4" matches "touch 2"
        // while "touch 3" falls to the default. Names match case-sensitively.
        switch (a[0] + " " + (a.Length - 1)) {
            case "wait 1": Game.Run(ParseFloat(a[1])); break;
            case "click 1": Game.Click(a[1]); break;
            case "hold 1": Game.Hold(a[1]); break;
            case "release 0": Game.Release(); break;
            case "touch 2": Game.Touch(ParseFloat(a[1]), ParseFloat(a[2])); break;
            case "untouch 0": Game.Untouch(); break;
            case "key 1": Game.Key(a[1]); break;
            case "unkey 1": Game.Unkey(a[1]); break;
            case "tilt 3": Game.Tilt(ParseFloat(a[1]), ParseFloat(a[2]), ParseFloat(a[3])); break;
            case "load 1": Game.Load(a[1]); break;
            case "show 0": Console.WriteLine(Game.Show()); break;
            default: throw new ArgumentException("unknown command: " + string.Join(" ", a) + " (wait S, click NAME, hold NAME, release, touch X Y, untouch, key NAME, unkey NAME, tilt X Y Z, load SCENE, show)");
        }
    }
}
