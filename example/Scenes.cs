// The scenes the game loads by name, built in code, each with the part every scene shares.
using System;
using System.Collections.Generic;
using Ixrorio;
using UnityEngine;

public static class Scenes
{
    // Screens the game pushes over the current one (and the two a platform opens); `load` pushes them too.
    public static readonly string[] Overlays = { "PauseMenu", "GameoverMenu", "SettingsMenuMobile", "SettingsMenu", "LanguageMenu", "SupportMenu", "CreditsMenu", "GreenlightMenu" };

    /// <summary>
    /// Maps each scene name to its builder. Register hands every entry to the host under its key,
    /// so a name added here becomes loadable.
    /// </summary>
    public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action> {
        { "IntroMenu", Menus.Intro }, { "MainMenu", Menus.MainScreen }, { "GameMenu", GameWorld.BuildScene },
        { "PauseMenu", Menus.Pause }, { "GameoverMenu", Menus.Gameover }, { "ChooseShipMenu", Menus.ChooseShip },
        { "WinPrizeMenu", Menus.WinPrize }, { "FreeGiftMenu", Menus.FreeGift }, { "SettingsMenuMobile", Menus.SettingsMobile },
        { "SettingsMenu", Menus.Settings }, { "LanguageMenu", Menus.Language }, { "SupportMenu", Menus.Support },
        { "CreditsMenu", Menus.Credits }, { "GreenlightMenu", Menus.Greenlight },
    };

    public static void Register() {
        foreach (var scene in Builders) {
            string name = scene.Key;
            Action build = scene.Value;
            // Each scene gets the shared part first, then its own objects. Only GameMenu opens
            // with the spiral fade; every other scene opens with the spotlight. The name and
            // builder are copied per entry, so each lambda keeps its own.
            Host.RegisterScene(name, () => { Common(name == "GameMenu" ? "spiral" : "spotlight"); build(); });
        }
    }

    /// <summary>
    /// These are built once and kept across loads, so every scene's spawners point at the same
    /// objects. A destroyed one compares equal to null and is rebuilt.
    /// </summary>
    static GameManager gameManager;
    static AdManager adManager;
    static AnalyticsManager analyticsManager;
    static LeaderboardManager leaderboardManager;
    static LoadingIndicator loadingIndicator;

    // The spawners with their prefabs, and the two screen fades (unless the scene is loaded over one that has them).
    public static void Common(string opening) {
        if (gameManager == null) gameManager = Build.Prefab("GameManager").AddComponent<GameManager>();
        if (adManager == null) {
            adManager = Build.Prefab("AdManager").AddComponent<AdManager>();
            // Set only when the AdManager is first built, with test mode on.
            adManager.unityIOSVideoAdAppId = "1000001";
            adManager.unityAndroidVideoAdAppId = "1000002";
            adManager.unityVideoAdTestMode = true;
            adManager.rewardVideoZoneId = "rewardedVideoZone";
            adManager.standardVideoZoneId = "defaultZone";
        }
        if (analyticsManager == null) analyticsManager = Build.Prefab("AnalyticsManager").AddComponent<AnalyticsManager>();
        if (leaderboardManager == null) leaderboardManager = Build.Prefab("LeaderboardManager").AddComponent<LeaderboardManager>();
        if (loadingIndicator == null) {
            GameObject li = Build.Prefab("LoadingIndicator");
            li.AddComponent<Camera>();
            loadingIndicator = li.AddComponent<LoadingIndicator>();
            loadingIndicator.indicator = Build.Label("indicator", li.transform, "Loading...").gameObject;
        }
        // A new Spawners object is made on each load, unlike the objects above, and each spawner
        // gets the matching one of them.
        GameObject s = Build.Obj("Spawners");
        s.AddComponent<GameManagerSpawner>().prefab = gameManager;
        s.AddComponent<ShipManagerSpawner>().prefab = Roster.ShipManagerPrefab();
        s.AddComponent<AdManagerSpawner>().amPrefab = adManager;
        s.AddComponent<AnalyticsManagerSpawner>().amPrefab = analyticsManager;
        s.AddComponent<LeaderboardManagerSpawner>().prefab = leaderboardManager;
        s.AddComponent<LoadingIndicatorSpawner>().indicatorPrefab = loadingIndicator;

        // Only the spotlight is looked for. Both fades are made together, so a spotlight that
        // already has a ScreenFade means the pair exists and none is added.
        foreach (GameObject go in Host.Objects()) if (go.name == "spotlight" && go.GetComponent<ScreenFade>() != null) return;
        Fade("spotlight", opening, Spotlight);
        Fade("spiral", opening, Spiral);
    }

    // The effects come first so that they start before the fade hides them.
    static void Fade(string name, string opening, Func<Transform, string, bool, GameObject> effect) {
        Transform t = Build.Obj(name).transform;
        // The children are named from the fade, such as spotlightStart and spotlightEnd. The start
        // effect opens and the end effect closes.
        GameObject start = effect(t, name + "Start", true), end = effect(t, name + "End", false);
        ScreenFade fade = t.gameObject.AddComponent<ScreenFade>();
        fade.startDuration = fade.endDuration = 0.5f;
        // Only the fade named by opening starts on its own. For GameMenu the spiral fade plays and
        // the spotlight stays idle; for other scenes it is the other way round.
        fade.autoStart = name == opening;
        fade.startEffect = start;
        fade.endEffect = end;
    }

    // A hole in black that opens (grows) or closes, drawn by the camera it sits on.
    static GameObject Spotlight(Transform parent, string name, bool open) {
        GameObject go = Build.Obj(name, parent);
        go.AddComponent<Camera>();
        go.AddComponent<Spotlight>();
        // TweenScale and TweenPosition are fetched, not added, so they must come with Spotlight.
        // If one is missing, the next line that uses it throws.
        TweenScale ts = go.GetComponent<TweenScale>();
        // Opening grows the hole from 0 to 1.5 times its size; closing shrinks it from 1.5 to 0.
        ts.from = Vector3.one * (open ? 0 : 1.5f);
        ts.to = Vector3.one * (open ? 1.5f : 0);
        ts.duration = 0.5f;
        TweenPosition tp = go.GetComponent<TweenPosition>();
        // From and to are equal, so the hole stays at (0.5, 0.5).
        tp.from = tp.to = new Vector3(0.5f, 0.5f, 0);
        return go;
    }

    // A spiral band that unwinds (opens) or winds shut; each tween on its own child, as they drive its transform.
    static GameObject Spiral(Transform parent, string name, bool open) {
        GameObject go = Build.Obj(name, parent);
        go.AddComponent<Camera>();
        Spiral s = go.AddComponent<Spiral>();
        s.tweenPos = Build.Add<TweenPosition>("position", go.transform);
        s.tweenPos.from = s.tweenPos.to = new Vector3(0.5f, 0.5f, 0);
        // Width goes from 1 to 0 when opening and from 0 to 1 when closing. The spiral count and
        // growth tween the same way in both cases.
        s.tweenWidth = Scale(go, "width", Vector3.one * (open ? 1 : 0), Vector3.one * (open ? 0 : 1));
        s.tweenSpirals = Scale(go, "spirals", new Vector3(0, 0.5f, 1), new Vector3(0, 1, 1));
        s.tweenGrowth = Scale(go, "growth", Vector3.one * 0.99f, Vector3.one * 0.999f);
        // Sets every tweener on the effect and its children, inactive ones included, to half a
        // second. This overrides any duration set above, the position tween's included.
        foreach (UITweener t in go.GetComponentsInChildren<UITweener>(true)) t.duration = 0.5f;
        return go;
    }

    /// <summary>
    /// Each call adds a TweenScale on a new child named after it, so the three scale tweens never
    /// share one transform.
    /// </summary>
    static TweenScale Scale(GameObject parent, string name, Vector3 from, Vector3 to) {
        TweenScale t = Build.Add<TweenScale>(name, parent.transform);
        t.from = from;
        t.to = to;
        return t;
    }
}
