using System;
using System.IO;
using System.Linq;
using Ixrorio;
using PathologicalGames;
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

    // From the intro through the main menu's Play to the game's own start, 2 s after the game scene loads, then the
    // pre-game screen's Play, which starts the run again and closes that screen; the ship is the roster's shipIndex.
    protected HyperspaceShip Play(int shipIndex = 0) {
        Game.Start(DataPath);
        Game.Run(3);
        ShipManager.Singleton.CurrentShipIndex = shipIndex;
        Game.Click("playButton");
        Until(() => GameManager.Singleton.State == GameManager.GameState.Started);
        Game.Click("playButton");
        Game.Run(1 / 60f);
        return HyperspaceShip.Singleton;
    }

    protected static void Until(Func<bool> done, float seconds = 200) {
        for (int i = (int)(seconds * 60); i > 0 && !done(); i--) Game.Run(1 / 60f);
    }

    protected static void Press(string key) {
        Game.Key(key);
        Game.Run(1 / 60f);
        Game.Unkey(key);
    }

    protected static bool Shown(string name) { return Game.Find(name) != null; }

    // A template of the game world spawned as its tunnel spawns it, some way ahead of the ship.
    protected static T Place<T>(string name, float ahead, float offset = 0) where T : Component {
        HyperspaceShip ship = HyperspaceShip.Singleton;
        Transform prefab = Host.Objects().First(go => go.name == name && go.transform.parent != null && go.transform.parent.name == "templates").transform;
        Transform t = PoolManager.Pools["ents"].Spawn(prefab);
        GameEnt e = t.GetComponent<GameEnt>();
        if (e != null) e.Restart();
        HyperspaceMovement m = t.GetComponent<HyperspaceMovement>();
        if (m == null) t.position = ship.movement.CoordinatesToPosition(ship.Distance + ahead, offset, ship.movement.Depth);
        else {
            m.target = ship.movement;
            m.Offset = offset;
            m.Distance = ship.Distance + ahead;
            m.Initialize();
        }
        Formation f = t.GetComponent<Formation>();
        if (f != null) f.Restart(true);
        return t.GetComponent<T>();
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
