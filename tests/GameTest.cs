using System;
using System.IO;
using UnityEngine;

// Each test starts from an empty engine with its own save folder.
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest() {
        Host.Reset();
        Host.PersistentDataPath = DataPath;
        Host.Seed = 1;
    }

    public void Dispose() { Host.Reset(); }

    protected static void Run(float seconds) {
        for (float t = 0; t < seconds; t += 1 / 60f) Host.Step(1 / 60f);
    }

    // What the stand-ins print while the action runs.
    protected static string Printed(Action action) {
        TextWriter old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(old); }
        return output.ToString();
    }
}
