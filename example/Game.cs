// The host's side of the game: starts the engine stand-in at the first scene, runs frames and plays the player's input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Ixrorio;
using Soomla.Store;
using UnityEngine;

public static class Game
{
    /// <summary>
    /// Set to true by the store-initialized handler that Start subscribes. Show reads the coin
    /// balance only after that, so GameStore is not asked for a balance before the store reports it
    /// is ready.
    /// </summary>
    static bool storeReady;
    /// <summary>
    /// The object that Hold pressed and Release has not yet let go. Release finishes its press with
    /// a click, and Touch moves its slider if it has one.
    /// </summary>
    static GameObject held;

    public static void Start(string dataPath = null, int seed = 1) {
        Host.SetScreen(1280, 720);
        // The data path comes from the first source that is set: the argument, then the
        // GAME_DATA_PATH environment variable, then a "save" folder under the app's base
        // directory.
        Host.PersistentDataPath = dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "save");
        Host.Seed = seed;
        // The handler is subscribed before the first scene loads, so it is in place when that
        // scene starts. Each call to Start adds one more handler.
        StoreEvents.OnSoomlaStoreInitialized += () => storeReady = true;
        Scenes.Register();
        Host.LoadScene("IntroMenu");
    }

    public static void Run(float seconds) {
        // Time runs in fixed 1/60 s steps, with the seconds rounded to whole frames. For example,
        // 0.5 s gives 30 steps. Anything under 1/120 s, or a negative time, runs no frame.
        for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--) Host.Step(1 / 60f);
    }

    // The first active object with that name.
    public static GameObject Find(string name) {
        // Inactive objects are skipped, so a hidden object with the same name never hides the
        // visible one.
        return Host.Objects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
    }

    // The active object NAME that takes touches (collider on; of several, the first), or null when none does.
    static GameObject Target(string name) {
        // This separates two cases. A name with no active object throws. An active object that has
        // no enabled collider returns null, which Click and Hold turn into false.
        if (Find(name) == null) throw new ArgumentException("no active object named " + name);
        // When several active objects share the name, the first one with an enabled Collider is
        // returned, which need not be the first one found.
        return Host.Objects().FirstOrDefault(go => go.activeInHierarchy && go.name == name && go.GetComponent<Collider>() != null && go.GetComponent<Collider>().enabled);
    }

    static void Send(GameObject go, string message, object value = null) {
        // With DontRequireReceiver, an object that has no handler for the message ignores it
        // instead of raising an error.
        go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }

    // A tap as NGUI's UICamera makes it: press, release, click; nothing when the collider is off.
    public static bool Click(string name) {
        GameObject go = Target(name);
        if (go == null) return false;
        Send(go, "OnPress", true);
        Send(go, "OnPress", false);
        Send(go, "OnClick");
        return true;
    }

    public static bool Hold(string name) {
        GameObject go = Target(name);
        if (go == null) return false;
        // Any earlier hold is finished first, with its own release and click, so only one object
        // is ever held.
        Release();
        // The held object and UICamera.hoveredObject both point at this object until Release
        // clears them both.
        held = UICamera.hoveredObject = go;
        // This sets mouse button 0 down without moving the pointer.
        Host.SetMouse(true, Input.mousePosition);
        Send(go, "OnPress", true);
        return true;
    }

    public static void Release() {
        if (held != null) {
            Send(held, "OnPress", false);
            Send(held, "OnClick");
        }
        // Both references are cleared even when nothing was held.
        held = UICamera.hoveredObject = null;
        Host.SetMouse(false, Input.mousePosition);
    }

    // Mouse button 0 down at a pixel; a held slider follows it across the screen's width.
    public static void Touch(float x, float y) {
        Host.SetMouse(true, new Vector3(x, y, 0));
        UISlider slider = held != null ? held.GetComponent<UISlider>() : null;
        // The slider's value is the pixel's share of the screen width. For example, x 640 on a
        // 1280-wide screen gives 0.5. Nothing clamps the value here, so an x past the width passes
        // a value above 1.
        if (slider != null) slider.value = x / Screen.width;
    }

    public static void Untouch() { Host.SetMouse(false, Input.mousePosition); }

    /// <summary>
    /// These are the only button names Key accepts, and it checks them before Host sees the name.
    /// </summary>
    static readonly string[] keys = { "Fire1", "Submit", "Cancel", "Pause", "Special1" };

    public static void Key(string name, bool down = true) {
        if (!keys.Contains(name)) throw new ArgumentException("no input button " + name + " (" + string.Join(", ", keys) + ")");
        Host.SetButton(name, down);
    }

    public static void Unkey(string name) { Key(name, false); }

    public static void Tilt(float x, float y, float z) { Host.SetAcceleration(new Vector3(x, y, z)); }

    // Overlay screens are pushed over the current one, as the game pushes them; any other scene replaces all.
    public static void Load(string scene) {
        if (!Scenes.Builders.ContainsKey(scene)) throw new ArgumentException("no scene " + scene);
        // An overlay is pushed only when some screen is current. With no current screen, even an
        // overlay replaces.
        if (Scenes.Overlays.Contains(scene) && ScreenManager.CurrentScreen != null) ScreenManager.PushScreen(scene);
        else ScreenManager.ReplaceScreenBlocking(scene);
        // The time 2/60 rounds to exactly two frame steps.
        Run(2 / 60f);
    }

    /// <summary>
    /// With the invariant culture the decimal separator is always a dot. For example, 3.5 with
    /// format "0.0" gives "3.5" in any locale.
    /// </summary>
    static string Number(float f, string format) { return f.ToString(format, CultureInfo.InvariantCulture); }

    public static string Show() {
        var s = new StringBuilder();
        GameManager gm = GameManager.Singleton;
        ShipManager sm = ShipManager.Singleton;
        // A "-" is shown when no screen is current.
        s.Append("screen " + (ScreenManager.CurrentScreen ?? "-"));
        if (gm != null)
            s.Append(" | state " + gm.State + " | score " + gm.CurrentScore + " | high score " + gm.HighScore + " | combo " + gm.Combo + " | energy " + gm.Energy + "/" + gm.EnergyRequired);
        if (storeReady) s.Append(" | coins " + GameStore.Singleton.GetItemBalance("currency_coin"));
        if (sm != null && sm.CurrentShip != null) s.Append(" | ship " + sm.CurrentShip.id);
        HyperspaceShip ship = HyperspaceShip.Singleton;
        if (ship != null)
            s.Append("\nplayer health " + ship.Health + "/" + ship.MaxHealth + " | distance " + Number(ship.Distance, "0.0") + " | offset " + Number(ship.Offset, "0.00") + " | enemies " + GameEnt.TypeCount(GameEnt.EntType.Enemy | GameEnt.EntType.Boss));
        foreach (GameObject go in Host.Objects().Where(go => go.activeInHierarchy)) {
            UILabel label = go.GetComponent<UILabel>();
            UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
            // UILabels with empty text are left out, while a UI.Text is listed even when its text
            // is empty.
            if (label != null && label.text != "") s.Append("\n  " + go.name + ": " + label.text);
            if (text != null) s.Append("\n  " + go.name + ": " + text.text);
            UIProgressBar bar = go.GetComponent<UIProgressBar>();
            if (bar != null) s.Append("\n  " + go.name + ": " + Number(bar.value, "0.00"));
        }
        return s.ToString();
    }
}
