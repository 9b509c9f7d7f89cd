// The menu scenes: each builder makes the objects its screen's scripts expect and fills the fields they read.
using System.Collections.Generic;
using Ixrorio;
using SmartLocalization.Editor;
using UnityEngine;

public static class Menus
{
    // A screen's root, far from the game world so its colliders never meet game ones; closing shrinks it.
    static T Screen<T>(string name) where T : ScreenController {
        T s = Build.Add<T>(name);
        s.transform.position = new Vector3(10000, 0, 0);
        // closeScreen points at the screen's own root, so closing acts on the whole screen with
        // all its children.
        s.closeScreen = s.gameObject;
        return s;
    }

    /// <summary>
    /// Reparents with worldPositionStays false, so each child keeps its local position, rotation
    /// and scale and ends up at the same offset from its new parent, not where it was in the world.
    /// </summary>
    static void Under(Component parent, params Component[] children) {
        foreach (Component c in children) c.transform.SetParent(parent.transform, false);
    }

    /// <summary>
    /// Gives a component a trigger sphere so touches can hit it without pushing anything. It
    /// returns the same component, so it can wrap a new one inline, as the spin button in Wheel
    /// does.
    /// </summary>
    static T Touchable<T>(T c) where T : Component {
        c.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        return c;
    }

    // The coin balance, counted up or down on a change, then pulsed.
    static CurrencyBank Bank(Transform screen) {
        CurrencyBank bank = Build.Add<CurrencyBank>("bank", screen);
        bank.currencyLabel = Build.Label("coinsLabel", bank.transform);
        TweenScale pulse = bank.currencyLabel.gameObject.AddComponent<TweenScale>();
        pulse.from = Vector3.one * 1.25f;
        pulse.duration = 0.25f;
        // The pulse starts at 1.25 times the label's size and lasts a quarter second. It is left
        // disabled so it does not play when the scene loads, and runs only once something enables
        // it.
        pulse.enabled = false;
        return bank;
    }

    public static void Intro() {
        Build.Label("title", Screen<IntroMenu>("IntroMenu").transform, "Ixrorio");
        // Added at the scene's top level, not under the screen, so it stays out of the screen's
        // root.
        Build.Add<UnityAnalyticsIntegration>("UnityAnalytics");
    }

    public static void MainScreen() {
        MainMenu m = Build.Fill(Screen<MainMenu>("MainMenu"));
        // None of the anchors and labels moved here and below is assigned in this file, so these
        // lines rely on Fill having set them. Under keeps their local offsets.
        Under(m.scoresAnchor.transform, m.scoreLabel, m.bestLabel);
        Under(m.coinsNeeded, m.coinsNeededLabel);
        Under(m.freeGiftButton, m.nextGiftLabel);
        m.videoBg.gameObject.SetActive(false);
        // The play button's text is a child with the localization key PlayLabel, not fixed text.
        Build.Add<LocalizedText>("playText", m.playButton.transform).localizedKey = "PlayLabel";
        Bank(m.transform);

        GameLeaderboard board = Build.Add<GameLeaderboard>("leaderboard", m.transform);
        board.browseButton = Build.Button("browseButton", board.transform);
        board.loginInstructions = Build.Label("loginInstructions", board.transform, "Sign in to see the leaderboard").gameObject;
        // The player's own entry is a row like the ranked ones, with the same Name, Score and Rank
        // labels.
        board.userScore = Row(board.transform, "you");
        // There is one rank per row in playerScores, in the same order: 1 for "first" and 2 for
        // "second". Keep both arrays the same length when adding rows.
        board.ranks = new[] { 1, 2 };
        board.playerScores = new[] { Row(board.transform, "first"), Row(board.transform, "second") };
    }

    /// <summary>
    /// A leaderboard line is an empty object holding three labels named Name, Score and Rank.
    /// </summary>
    static Transform Row(Transform board, string name) {
        Transform row = Build.Obj(name, board).transform;
        foreach (string field in new[] { "Name", "Score", "Rank" }) Build.Label(field, row);
        return row;
    }

    public static void Pause() {
        Build.Fill(Screen<PauseMenu>("PauseMenu"));
    }

    public static void Gameover() {
        GameoverMenu g = Screen<GameoverMenu>("GameoverMenu");
        // The tips are four keys, Tip1 to Tip4, given to the screen before Fill runs. The moved
        // fields below are used only after it.
        g.Tips = new[] { "Tip1", "Tip2", "Tip3", "Tip4" };
        Build.Fill(g);
        Under(g.results.transform, g.scoreLabel, g.newHighScoreLabel);
        Under(g.tipContainer.transform, g.tipLabel);
        Under(g.continueButton, g.continueLabel);
        g.newHighScoreLabel.text = "New best!";
        g.videoBg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Like Settings below, but with a notification toggle and no Escape close. Each slider and the
    /// toggle get a trigger so touches reach them.
    /// </summary>
    public static void SettingsMobile() {
        SettingsMenuMobile s = Build.Fill(Screen<SettingsMenuMobile>("SettingsMenuMobile"));
        Touchable(s.sfxVolume);
        Touchable(s.musicVolume);
        Touchable(s.notificationToggle);
    }

    public static void Settings() {
        SettingsMenu s = Build.Fill(Screen<SettingsMenu>("SettingsMenu"));
        // The desktop overlays close on Escape. SettingsMobile leaves this unset.
        s.escapeKeyClose = true;
        Touchable(s.sfxVolume);
        Touchable(s.musicVolume);
    }

    public static void Language() {
        Build.Fill(Screen<LanguageMenu>("LanguageMenu")).escapeKeyClose = true;
    }

    public static void Support() {
        Build.Fill(Screen<SupportMenu>("SupportMenu")).escapeKeyClose = true;
    }

    public static void Credits() {
        Build.Fill(Screen<CreditsMenu>("CreditsMenu")).escapeKeyClose = true;
    }

    public static void Greenlight() {
        Build.Fill(Screen<GreenlightMenu>("GreenlightMenu")).escapeKeyClose = true;
    }

    // The ship store: one list slot per ship of the roster, swiped across the middle of the screen.
    public static void ChooseShip() {
        ChooseShipMenu c = Screen<ChooseShipMenu>("ChooseShipMenu");
        GameObject list = Build.Obj("shipList", c.transform);
        // There is one slot per ShipAttributes on the roster's attributes object. Roster makes the
        // free default ship plus one per store good, so four goods give five slots.
        int ships = Roster.ShipManagerPrefab().attributes.GetComponents<ShipAttributes>().Length;
        // Layer 5 is Unity's built-in UI layer.
        for (int i = 0; i < ships; i++) Build.Obj("slot" + i, list.transform).layer = 5;
        c.shipList = list.AddComponent<ScrollList>();
        c.shipList.spacing = 250;
        // The detector is fetched, not added, so it has to come with the ScrollList added above,
        // or the next line throws.
        SwipeDetector swipe = list.GetComponent<SwipeDetector>();
        swipe.screenTarget = SwipeDetector.ScreenTarget.Center;
        swipe.screenArea = new Vector2(1, 0.5f);
        // Each stat gets its own bar of five marks. These and the locked label are set before
        // Fill, while the buy button and its price are used only after it.
        c.damageLevels = Levels(c.transform, "damage");
        c.attackRateLevels = Levels(c.transform, "rate");
        c.rangeLevels = Levels(c.transform, "range");
        c.speedLevels = Levels(c.transform, "speed");
        c.locked = Build.Label("locked", c.transform, "Locked").transform;
        Build.Fill(c);
        // The buy button and price are not assigned in this file, so this relies on Fill having
        // set them.
        Under(c.buyButton, c.buyPrice);
    }

    // A stat bar: five marks, as many shown as the ship's stat.
    static Transform[] Levels(Transform screen, string stat) {
        Transform bar = Build.Obj(stat, screen).transform;
        var marks = new Transform[5];
        // The marks are labels named after the stat plus 1 to 5 (damage1 to damage5, for example),
        // each showing a plus sign.
        for (int i = 0; i < marks.Length; i++) marks[i] = Build.Label(stat + (i + 1), bar, "+").transform;
        return marks;
    }

    public static void WinPrize() {
        WinPrizeMenu w = Build.Fill(Screen<WinPrizeMenu>("WinPrizeMenu"));
        // The button label and currency icon move under the buy button so they travel with it.
        Under(w.buyButton, w.buyLabel, w.currencyIcon.transform);
        // The reward anchor sits at z -100 from the screen root, on the UI layer (5) that the ship
        // list slots also use.
        w.rewardAnchor.localPosition = new Vector3(0, 0, -100);
        w.rewardAnchor.gameObject.layer = 5;
        Bank(w.transform);
    }

    /// <summary>
    /// Both are built once and shared by every wheel built later. The null checks in Wheel also
    /// rebuild them if Unity has destroyed them, since a destroyed object compares equal to null.
    /// </summary>
    static GameObject coinBurst, coinCollect;

    public static void FreeGift() {
        FreeGiftMenu f = Screen<FreeGiftMenu>("FreeGiftMenu");
        f.spinWheel = Wheel(f.transform);
        // The anchor is the bank's own label, not a separate object, so placing it also places the
        // balance shown.
        f.currencyAnchor = Bank(f.transform).currencyLabel.transform;
        f.currencyAnchor.localPosition = new Vector3(0, 300, 0); // the won coins fly up to the balance
        Build.Fill(f);
    }

    // The wheel turns on its Rigidbody about the up axis; its slots pass a trigger pointer in front of it.
    static SpinWheel Wheel(Transform screen) {
        // Radius of the slot ring: the pointer and each slot sit this far from the centre.
        const float R = 1f;
        if (coinBurst == null) coinBurst = Build.Prefab("coinBurst");
        if (coinCollect == null) coinCollect = Build.Prefab("coinCollect");
        Vector3 centre = new Vector3(0, 500, 0);
        GameObject wheel = Build.Obj("wheel", screen, centre);
        Rigidbody body = wheel.AddComponent<Rigidbody>();
        // No gravity, so the body does not fall while it turns.
        body.useGravity = false;

        SpinWheel sw = Build.Add<SpinWheel>("pointer", screen);
        // The pointer sits at (0, 0, -R) from the centre, exactly where slot 0 starts.
        sw.transform.localPosition = centre + new Vector3(0, 0, -R);
        // Fetched, not added: SpinWheel must bring its own Rigidbody.
        Rigidbody pointer = sw.GetComponent<Rigidbody>();
        // Kinematic, so it stays fixed while still raising trigger events with the slots that pass
        // it.
        pointer.isKinematic = true;
        pointer.useGravity = false;
        SphereCollider tip = sw.gameObject.AddComponent<SphereCollider>();
        tip.isTrigger = true;
        tip.radius = 0.1f;
        sw.wheelBody = body;
        // The render object is not a child of the wheel, so it does not turn with the wheel's body
        // by itself.
        sw.wheelRender = Build.Obj("wheelRender", screen, centre).transform;
        sw.spinButton = Touchable(Build.Obj("spinButton", screen).AddComponent<PressDownButton>());

        // Eight amounts, one slot each, in the order they sit around the ring.
        int[] coins = { 10, 50, 25, 100, 20, 200, 15, 75 };
        sw.slots = new List<SpinWheelReward>();
        for (int i = 0; i < coins.Length; i++) {
            // Slot i sits at 360*i/8 = 45*i degrees about the up axis. Slot 0 is at (0, 0, -1),
            // under the pointer, and slot 2, at 90 degrees, is at (-1, 0, 0). As children of the
            // wheel, the slots turn with its body.
            GameObject slot = Build.Obj("slot" + i, wheel.transform, Quaternion.Euler(0, 360f * i / coins.Length, 0) * new Vector3(0, 0, -R));
            SpinWheelReward r = slot.AddComponent<SpinWheelReward>();
            // The collider is fetched, so SpinWheelReward must bring one. Neighbouring slots are 2
            // sin(22.5°) ≈ 0.77 apart, well over the 0.2 that two radii of 0.1 span, so the
            // pointer touches at most one slot at a time.
            slot.GetComponent<SphereCollider>().radius = 0.1f;
            r.type = SpinWheelReward.Type.Coins;
            // The id comes from the amount (coins50, for example), so two equal amounts would
            // share an id.
            r.id = "coins" + coins[i];
            r.amount = coins[i];
            r.activeState = Build.Label("pointedSlot", slot.transform, coins[i] + " coins").transform;
            r.collectedPrefab = coinBurst;
            r.collectedEndPrefab = coinCollect;
            r.collectDuration = 0.9f; // lands before the pool takes the flying coins back (1 s)
            sw.slots.Add(r);
        }
        return sw;
    }
}
