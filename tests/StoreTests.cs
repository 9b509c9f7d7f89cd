/*
 * Integration tests for the coin bank, ship store, prize screen, free-gift wheel, rewarded video,
 * purchase restore and swipe input, each driving the running game through the Game and Host
 * helpers and checking UI labels and store balances. Every test calls Game.Start and runs three
 * seconds before it interacts, so the menus have loaded. State that outlives a test is put back in
 * finally blocks: the StoreEvents handler, WinPrizeMenu.FreePrizes and Billing.Pays. Restart
 * resets the host and starts again so a test can check which balances survive.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrorio;
using SmartLocalization;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// Reads the UILabel text of the named object, so asserts compare against exactly what the
    /// player sees.
    /// </summary>
    static string Text(string name) { return Game.Find(name).GetComponent<UILabel>().text; }
    /// <summary>
    /// True when the object's collider is enabled; the tests use this to tell whether a button
    /// currently responds to input.
    /// </summary>
    static bool Takes(string name) { return Game.Find(name).GetComponent<Collider>().enabled; }
    static int Coins { get { return GameStore.Singleton.GetItemBalance("currency_coin"); } }

    /// <summary>
    /// Host.Reset comes before the new Game.Start. Callers then check what is still there after the
    /// reset, such as the coin balance.
    /// </summary>
    void Restart() {
        Host.Reset();
        Game.Start(DataPath);
        Game.Run(3);
    }

    // A drag across the middle of the screen, one step a frame, then held for `hold` seconds before lifting.
    static void Swipe(float x, float dx, int steps = 2, float hold = 0, float dy = 0) {
        Game.Touch(x, 360);
        Game.Run(1 / 60f);
        // Step i places the touch at x + dx*i/steps. For example, x = 800, dx = -625 and steps = 5
        // move it 125 per frame and end at 175.
        for (int i = 1; i <= steps; i++) {
            Game.Touch(x + dx * i / steps, 360 + dy * i / steps);
            Game.Run(1 / 60f);
        }
        // A nonzero hold keeps the finger down after the last move. The callers use 0.6 s so the
        // list stops where the drag leaves it.
        Game.Run(hold);
        Game.Untouch();
        Game.Run(1 / 60f);
    }

    [Fact]
    public void CoinsPickedUpInPlayGoToTheBalanceThatARestartKeepsAndTheBankCountsToEachNewBalance() {
        Game.Start(DataPath);
        Game.Run(3);
        Game.Click("playButton");
        Game.Run(1.5f);
        Game.Click("playButton");
        // Waits up to 30 one-second runs for the first pickup. If none arrives, the assert below
        // fails.
        for (int i = 0; i < 30 && Coins == 0; i++) Game.Run(1);
        int picked = Coins;
        Assert.True(picked > 0);

        Restart();
        // After the restart the label shows the kept balance straight away, with no count-up.
        Assert.Equal(picked.ToString(), Text("coinsLabel"));
        GameStore.Singleton.GiveItem("currency_coin", 3, "free_gift");
        var shown = new List<string>();
        // Samples the label once per 1/60 s frame, so the index of a sample is its frame number.
        for (int i = 0; i < 40; i++) { Host.Step(1 / 60f); shown.Add(Text("coinsLabel")); }
        // Frame 29 (index 28) still shows the old value, so the count waits for a delay before
        // starting.
        Assert.Equal(picked.ToString(), shown[28]);
        // The distinct values must be picked, picked+1, picked+2, picked+3 in order. With picked =
        // 7 that is 7, 8, 9, 10, so the label counts by one with no skips.
        Assert.Equal(Enumerable.Range(picked, 4).Select(n => n.ToString()), shown.Distinct());
        Assert.True(Game.Find("coinsLabel").GetComponent<TweenScale>().enabled);
        Assert.Empty(Host.Exceptions);
    }

    static ScrollList List { get { return Game.Find("shipList").GetComponent<ScrollList>(); } }

    static void OpenShipStore() {
        Game.Click("shipButton");
        Game.Run(2);
    }

    [Fact]
    public void TheShipStoreShowsEachShipSwipedToWithItsStatsLockAndPriceAndABuyIsCancelledUnpaid() {
        Game.Start(DataPath);
        Game.Run(3);
        OpenShipStore();
        // The store opens on the owned starter ship, which shows Select with no lock or Buy
        // button, and 1 of 20 ships is collected.
        Assert.Equal("Rookie", Text("nameLabel"));
        Assert.Equal("1:20", Text("shipsCollected"));
        Assert.True(Shown("selectButton") && !Shown("buyButton") && !Shown("locked"));

        // A short, quick drag with no hold is flicked on by momentum and lands on index 6.
        Swipe(800, -125);
        Game.Run(3);
        Assert.Equal(6, List.CurrentSelection);
        // The selected slot is brought forward to z = -200.
        Assert.Equal(-200, List.transform.GetChild(6).localPosition.z);
        Assert.Equal("Gladiator", Text("nameLabel"));
        // For each stat bar, the name of its last active child gives the level, e.g. rate3.
        Assert.Equal(new[] { "damage1", "rate3", "range1", "speed2" }, new[] { "damage", "rate", "range", "speed" }.Select(
            bar => Game.Find(bar).transform.Cast<Transform>().Last(t => t.gameObject.activeSelf).name));
        Assert.True(Shown("locked") && Shown("buyButton") && !Shown("selectButton"));
        Assert.Equal("0.99", Text("buyPrice"));

        bool blocked = false;
        // Runs while the market purchase is in progress and records whether Buy was disabled and
        // the purchase overlay was up at that moment.
        System.Action<PurchasableVirtualItem> onStarted = item => blocked = !Takes("buyButton") && Shown("purchaseBg");
        StoreEvents.OnMarketPurchaseStarted += onStarted;
        try {
            // The billing stub cancels unless Billing.Pays is set, and Printed captures the log
            // line it writes.
            Assert.Contains("[Billing] purchase of gladiator cancelled", Printed(() => Game.Click("buyButton")));
        } finally {
            // StoreEvents is a static event, so the handler is removed even when the assert
            // throws.
            StoreEvents.OnMarketPurchaseStarted -= onStarted;
        }
        Assert.True(blocked);
        // After the cancel the store is usable again and the ship is still locked; the collected
        // count is unchanged.
        Assert.True(Takes("buyButton") && !Shown("purchaseBg") && Shown("locked"));
        Assert.Equal("1:20", Text("shipsCollected"));
        Assert.Empty(Host.Exceptions);

        var shown = new List<int>();
        // Keeps the list's own callback so the wrapper below can record selections and still pass
        // each one on.
        System.Action<int, int> onSelection = List.OnSelection;
        List.SmoothScrollTo(10, 10, 1);
        Game.Run(0.25f);
        List.OnSelection = (from, to) => { shown.Add(to); onSelection(from, to); };
        List.SmoothScrollTo(2, 2, 1); // the first scroll gives way
        Game.Run(1.5f);
        // 10 never reaches the selection callback, so the second SmoothScrollTo replaces the
        // scroll already under way rather than finishing it first.
        Assert.DoesNotContain(10, shown);
        Assert.Equal(2, List.CurrentSelection);

        Transform slots = List.transform;
        // Hiding one slot shows how PositionItems treats inactive children.
        slots.GetChild(3).gameObject.SetActive(false);
        List.PositionItems();
        // Child 19 lands at 18 * 250 = 4500, so the hidden child takes no position and the active
        // items stay 250 apart.
        Assert.Equal(18 * 250, slots.GetChild(19).localPosition.x);
        List.ScrollTo(18);
        Assert.Equal(18, List.CurrentSelection);
    }

    [Fact]
    public void SelectingAnOwnedShipMakesItCurrentAndTheNextRunFliesItsModelAndWeapon() {
        Game.Start(DataPath);
        Game.Run(3);
        // Owning a second ship makes the count read 2:20.
        GameStore.Singleton.GiveItem("wizard", 1, "win_prize");
        OpenShipStore();
        Assert.Equal("2:20", Text("shipsCollected"));
        // A 625-pixel drag held 0.6 s gets no momentum and stops on the wizard ship.
        Swipe(800, -625, 5, 0.6f);
        Game.Run(1);
        Assert.Equal("Wizard", Text("nameLabel"));
        Game.Click("selectButton");
        Game.Run(2);
        Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
        Assert.Equal("wizard", ShipManager.Singleton.CurrentShip.id);

        OpenShipStore();
        // Reopening the store scrolls straight to the current ship at index 5.
        Assert.Equal(5, List.CurrentSelection);
        Assert.Equal("Wizard", Text("nameLabel"));
        Game.Click("selectButton");
        Game.Run(2);
        Game.Click("playButton");
        Game.Run(2);
        HyperspaceShip ship = HyperspaceShip.Singleton;
        Assert.Equal("model_wizard(Clone)", ship.shipAnchor.GetChild(0).name);
        Assert.Equal("weapon1(Clone)", ship.weapon.name);
        // The values mix int and float literals, so the array is float[]: damage 3, lifetime 2,
        // fire delay 0.25 and tilt sensitivity 200.
        Assert.Equal(new[] { 3, 2, 0.25f, 200 }, new[] { ship.weapon.damage, ship.weapon.lifetime, ship.weapon.fireDelay, ship.tiltSensitivity });
        Assert.Empty(Host.Exceptions);
    }

    static string CurrentShip { get { return ShipManager.Singleton.CurrentShip.id; } }

    [Fact]
    public void APrizeFor200CoinsGivesARandomShipAndMakesItCurrentAndTheBoxComesBackWhileCoinsLast() {
        Game.Start(DataPath);
        Game.Run(3);
        // A balance of 450 makes the restart open the prize screen, where each prize costs 200.
        GameStore.Singleton.GiveItem("currency_coin", 450, "pickup");
        Restart();
        Assert.Equal("WinPrizeMenu", ScreenManager.CurrentScreen);
        Assert.Equal("200", Text("buyLabel"));

        Game.Click("buyButton");
        // 450 - 200 = 250. The prize is paid and the won ship becomes current at once.
        Assert.Equal(250, Coins);
        string won = CurrentShip;
        Assert.Equal(1, GameStore.Singleton.GetItemBalance(won));
        Assert.Equal(LanguageManager.Instance.GetTextValue("ShipName_" + won), Text("rewardName"));
        Assert.Equal("model_" + won + "(Clone)", Game.Find("rewardAnchor").transform.GetChild(0).name);
        // During the reveal all three controls are hidden.
        Assert.False(Shown("rewardBox") || Shown("buyButton") || Shown("backButton"));
        Game.Run(2.1f);
        // After 2.1 s the box and Buy come back and the shown reward model is cleared.
        Assert.True(Shown("rewardBox") && Shown("buyButton") && !Shown("rewardName"));
        Assert.Equal(0, Game.Find("rewardAnchor").transform.childCount);

        Game.Click("buyButton");
        // 250 - 200 = 50, which is below the 200 price, so the next reveal ends with Back instead
        // of Buy.
        Assert.Equal(50, Coins);
        Game.Run(2.1f);
        Assert.True(Shown("backButton") && !Shown("buyButton"));
        Game.Click("backButton");
        Game.Run(2);
        Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
        Assert.Empty(Host.Exceptions);
    }

    static GameObject Effect(string name) { return Game.Find(name + "(Clone)"); }

    [Fact]
    public void TheFreeGiftWheelSpinsAndSettlesOnASlotWhoseCoinsFlyToTheBankThenCountsDownToTheNextGift() {
        Game.Start(DataPath);
        Game.Run(3);
        // Makes a gift due now instead of waiting for the real timer.
        GameManager.Singleton.ForceFreeGift();
        Game.Run(1.1f);
        Game.Click("freeGiftButton");
        Game.Run(2);
        Assert.Equal("FreeGiftMenu", ScreenManager.CurrentScreen);
        Assert.False(Shown("backButton") || Shown("nextGiftLabel"));

        Rigidbody wheel = Game.Find("wheel").GetComponent<Rigidbody>();
        Game.Hold("spinButton");
        Game.Run(1);
        // Holding the spin button winds the wheel slowly one way, between 1 and 10 on y.
        Assert.InRange(wheel.angularVelocity.y, 1, 10);
        Game.Release();
        Game.Run(0.1f);
        // Releasing throws it the other way, faster than -10.
        Assert.True(wheel.angularVelocity.y < -10);
        Assert.False(Shown("spinButton"));
        // Steps up to 1800 frames (30 s at 60 fps) until the prize coins land.
        for (int i = 0; i < 1800 && Coins == 0; i++) Host.Step(1 / 60f);
        // The slot under the pointer shows the coins that were paid, e.g. "25 coins".
        Assert.Equal(Text("pointedSlot"), Coins + " coins");
        Assert.Equal(Vector3.zero, wheel.angularVelocity);

        Vector3 from = Effect("coinBurst").transform.position, to = Game.Find("coinsLabel").transform.position;
        Game.Run(0.45f);
        // After 0.45 s the burst sits within 0.01 of the halfway point between where it started
        // and the coin label.
        Assert.InRange(Vector3.Distance(Vector3.Lerp(from, to, 0.5f), Effect("coinBurst").transform.position), 0, 0.01f);
        Game.Run(0.5f);
        // By 0.95 s the burst is gone and a collect effect plays at the label.
        Assert.Null(Effect("coinBurst"));
        Assert.Equal(to, Effect("coinCollect").transform.position);
        // The next gift is then just under five minutes away.
        Assert.StartsWith("Next gift in 00:04:5", Text("nextGiftLabel"));
        Assert.True(Shown("backButton"));

        GameManager.Singleton.ForceFreeGift();
        Game.Run(1);
        Assert.True(Shown("spinButton") && !Shown("backButton") && !Shown("nextGiftLabel"));
        // The second spin is detected by the balance changing from this value.
        int coins = Coins;
        Game.Hold("spinButton");
        Game.Run(1);
        Game.Release();
        for (int i = 0; i < 1800 && Coins == coins; i++) Host.Step(1 / 60f);
        Game.Run(1.1f);
        Assert.StartsWith("Next gift in 00:29:5", Text("nextGiftLabel")); // the gift due here restarts the wait
        Assert.True(Shown("backButton") && !Shown("spinButton"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AFinishedRewardedVideoGivesOneFreePrizeOnTheWinPrizeScreenAndADismissedOneOnlyReenablesTheMenu() {
        Game.Start(DataPath);
        Game.Run(3);
        try {
            // The ad stub logs the zone it shows and completes the video, which takes the game to
            // the prize screen with one free prize.
            Assert.Contains("[UnityAds] Show rewardedVideoZone", Printed(() => Game.Click("earnPrizeButton")));
            Game.Run(2);
            Assert.Equal("WinPrizeMenu", ScreenManager.CurrentScreen);
            Assert.Equal("FREE", Text("buyLabel"));
            Game.Click("buyButton");
            Assert.NotEqual("default", CurrentShip);
            // The free prize takes no coins and uses up the static FreePrizes counter.
            Assert.Equal(0, Coins);
            Assert.Equal(0, WinPrizeMenu.FreePrizes);
            Game.Click("backButton");
            Game.Run(2);

            // Recreates the state while a video is showing: input off and the video backdrop on. A
            // dismissal must then undo it without giving a prize.
            Game.Find("playButton").GetComponent<Collider>().enabled = false;
            GameObject videoBg = Game.Find("MainMenu").GetComponent<MainMenu>().videoBg.gameObject;
            videoBg.SetActive(true);
            AdManager.TriggerDidDismissVideo();
            Game.Run(2);
            Assert.True(Takes("playButton"));
            Assert.False(videoBg.activeSelf);
            Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
            Assert.Equal(0, WinPrizeMenu.FreePrizes);
            Assert.Empty(Host.Exceptions);
        } finally {
            // FreePrizes is static, so it is cleared here even if an assert fails.
            WinPrizeMenu.FreePrizes = 0;
        }
    }

    [Fact]
    public void RestoringPurchasesFromSettingsAsksTheStoreAndKeepsTheBalances() {
        Game.Start(DataPath);
        Game.Run(3);
        GameStore.Singleton.GiveItem("currency_coin", 50, "pickup");
        GameStore.Singleton.GiveItem("bunny", 1, "win_prize");
        Game.Click("settingsButton");
        Game.Run(1);
        // With nothing to restore, the balances given above must come through untouched.
        Assert.Contains("[Billing] restore transactions: nothing to restore", Printed(() => Game.Click("restoreButton")));
        Game.Run(1);
        Assert.Equal(50, Coins);
        Assert.Equal(1, GameStore.Singleton.GetItemBalance("bunny"));
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(SwipeDetector.ScreenTarget.Top, 640, 700, 640, 600)]
    [InlineData(SwipeDetector.ScreenTarget.Bottom, 640, 20, 640, 100)]
    [InlineData(SwipeDetector.ScreenTarget.Left, 20, 360, 200, 360)]
    [InlineData(SwipeDetector.ScreenTarget.Right, 1260, 360, 1100, 360)]
    [InlineData(SwipeDetector.ScreenTarget.Center, 640, 360, 640, 500)]
    public void ASwipeStartsOnlyInsideItsScreenBand(SwipeDetector.ScreenTarget target, float inX, float inY, float outX, float outY) {
        // A 1280x720 screen. Each case's in point lies inside the target band and its out point
        // lies outside it.
        Host.SetScreen(1280, 720);
        SwipeDetector swipe = new GameObject("swipe").AddComponent<SwipeDetector>();
        swipe.screenTarget = target;
        int started = 0, moved = 0;
        swipe.OnSwipeStarted = () => started++;
        // The press outside comes first. Only the press inside counts, so started ends at 1.
        foreach (Vector3 at in new[] { new Vector3(outX, outY), new Vector3(inX, inY) }) {
            Host.SetMouse(true, at);
            Game.Run(0.05f);
            Host.SetMouse(false, at);
            Game.Run(0.05f);
        }
        Assert.Equal(1, started);
        swipe.OnSwipeProgress = delta => moved++;
        // This press starts outside the band. The move into the band must still report no
        // progress.
        Host.SetMouse(true, new Vector3(outX, outY));
        Game.Run(0.05f);
        Host.SetMouse(true, new Vector3(inX, inY)); // dragged in from outside: no swipe
        Game.Run(0.05f);
        Assert.Equal(0, moved);
    }

    [Theory]
    [InlineData(-250, 0, 0.6f, 2)]
    [InlineData(-250, 100, 0, 1)]
    [InlineData(-1000, 0, 0, 19)]
    [InlineData(250, 0, 0, 0)]
    public void ASwipeHeldTooLongOrDriftingOffTheLineGetsNoMomentumAndTheListStopsAtItsEnds(float dx, float dy, float hold, int ship) {
        Game.Start(DataPath);
        Game.Run(3);
        OpenShipStore();
        // Leftward drags start at 1200 and rightward drags at 100, so 5 steps fit on screen.
        Swipe(dx < 0 ? 1200 : 100, dx, 5, hold, dy);
        Game.Run(0.5f);
        // Expected results: held 0.6 s stops at 2; the same drag drifting 100 down gets 1; -1000
        // clamps at the last index 19; a rightward drag from the first ship stays at 0.
        Assert.Equal(ship, List.CurrentSelection);
    }

    [Fact]
    public void APaidMarketPurchaseUnlocksTheShipMakesItCurrentAndUnblocksTheStore() {
        Game.Start(DataPath);
        Game.Run(3);
        OpenShipStore();
        // The held drag stops on the ship at index 2, which costs money.
        Swipe(800, -250, 5, 0.6f);
        // Billing.Pays is static and makes the stub report payment. It is switched back in
        // finally.
        Billing.Pays = true;
        try {
            Assert.Contains("[Billing] purchase of viking paid", Printed(() => Game.Click("buyButton")));
        } finally {
            Billing.Pays = false;
        }
        Assert.Equal("viking", CurrentShip);
        Assert.Equal("2:20", Text("shipsCollected"));
        Assert.True(Shown("selectButton") && Takes("selectButton") && !Shown("locked") && !Shown("purchaseBg"));
        Game.Run(6.5f);
        // Still responsive 6.5 s later, so the store is not left blocked after a paid purchase.
        Assert.True(Takes("selectButton"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void APrizeShipAlreadyOwnedIsNotGivenAgainButStillCosts() {
        Game.Start(DataPath);
        Game.Run(3);
        // Only bunny can be won. Since it is already owned, the prize has nothing new to give.
        foreach (ShipAttributes a in Game.Find("attributes").GetComponents<ShipAttributes>()) a.prizeChance = a.id == "bunny" ? 1 : 0;
        GameStore.Singleton.GiveItem("bunny", 1, "win_prize");
        GameStore.Singleton.GiveItem("currency_coin", 450, "pickup");
        Game.Load("WinPrizeMenu");
        string printed = Printed(() => Game.Click("buyButton"));
        // No "give" appears in the log, yet 200 coins are still taken: 450 - 200 = 250.
        Assert.DoesNotContain("give", printed);
        Assert.Equal("bunny", CurrentShip);
        Assert.Equal(250, Coins);
    }

    [Fact]
    public void ANewBalanceDuringACountWaitsTheDelayAgainThenCountsOnFromTheShownValue() {
        Game.Start(DataPath);
        Game.Run(3);
        GameStore.Singleton.GiveItem("currency_coin", 100, "pickup");
        // 0.5 s plus ten frames puts the count partway between 0 and 100.
        Game.Run(0.5f + 10 / 60f);
        string shown = Text("coinsLabel");
        // Leaves a balance of 5 while the label is mid-count.
        GameStore.Singleton.TakeItem("currency_coin", 95, "pickup");
        Game.Run(0.45f);
        // 0.45 s after the change the label has not moved, so the delay started again.
        Assert.Equal(shown, Text("coinsLabel"));
        Game.Run(1);
        // The label then counts down from the value it was showing and ends at 5.
        Assert.Equal("5", Text("coinsLabel"));
    }
}
