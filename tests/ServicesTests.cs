/*
 * Drives the game through the GameTest helpers to check its service integrations: analytics
 * events, replay recording, leaderboard sign-in and loading, screenshots, the cloud build manifest
 * and localized text. Most tests use Printed to capture everything logged during a block. They
 * then compare either whole lines or only the lines with one prefix, in order, so any extra or
 * reordered line in that group fails. Calls such as GameCenterManager.SetScores and
 * Host.RegisterResource seed the data the code reads before a scene loads. Static events and
 * singletons outlive a single test, and the replay test accounts for this.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ixrorio;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityCloud;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : GameTest
{
    /// <summary>
    /// Reads one leaderboard row as its Name, Score and Rank label texts joined by single spaces,
    /// so a row whose labels are all empty reads as two spaces.
    /// </summary>
    static string Row(string row) {
        Transform t = Game.Find(row).transform;
        return t.Find("Name").GetComponent<UILabel>().text + " " + t.Find("Score").GetComponent<UILabel>().text + " " + t.Find("Rank").GetComponent<UILabel>().text;
    }

    [Fact]
    public void AnalyticsLogsEachScreenAsItStartsAndTheGamesStartAndEnd() {
        // Plays a whole game and then lets two more seconds pass, so the game-over screen has
        // started and logged its view.
        string printed = Printed(() => {
            Play();
            Until(() => GameManager.Singleton.State == GameManager.GameState.Ended);
            Game.Run(2);
        });
        // Each screen reached during a game logs one view event; the trailing newline makes each
        // match end the line instead of matching the start of a longer name.
        foreach (string screen in new[] { "IntroMenu", "MainMenu", "GameMenu", "GameoverMenu" })
            Assert.Contains("[UnityAnalytics] CustomEvent screen action=view, name=" + screen + "\n", printed);
        // Game start and game over carry an empty name and a value of -1.
        Assert.Contains("[UnityAnalytics] CustomEvent game action=start, name=, value=-1\n", printed);
        Assert.Contains("[UnityAnalytics] CustomEvent game action=gameover, name=, value=-1\n", printed);
        // Exactly one object holding an AnalyticsManager must exist after all the scene loads, so
        // loading screens must not duplicate the manager.
        Assert.Single(Host.Objects(), g => g.GetComponent<AnalyticsManager>() != null);
        // The score goes to no leaderboard in this build.
        Assert.DoesNotContain("[Social] ReportScore", printed);
        // Only the start of the SDK start-up line is checked, with the project id it is given.
        Assert.Contains("[UnityAnalytics] StartSDK YOUR_UNITY_ANALYTICS_PROJECT_ID", printed);
    }

    [Fact]
    public void AnalyticsLogsStoreGiftsTakesAndMarketTransactionsButNoBuyForAMarketGood() {
        // Start-up happens outside Printed, so only the store calls below are captured.
        Game.Start(DataPath);
        Game.Load("MainMenu");
        string printed = Printed(() => {
            GameStore.Singleton.GiveItem("bunny", 1, "win_prize");
            GameStore.Singleton.TakeItem("bunny", 1, "refund");
            // The coin pickup logs no analytics line, since the expected list below has no entry
            // for it.
            GameStore.Singleton.GiveItem("currency_coin", 5, "pickup");
            // Buying a market good logs nothing by itself; the transaction line with its 0.99 USD
            // price appears only once the completed purchase is tracked.
            GameStore.Singleton.BuyItem("viking", "ship");
            GameStore.Singleton.TrackCompletedPurchase("viking", "ship");
            AnalyticsManager.Singleton.LogException("boom", true);
        });
        // Only lines with the analytics prefix are compared, in order.
        Assert.Equal(new[] {
            "[UnityAnalytics] CustomEvent give action=win_prize, name=bunny, value=1",
            "[UnityAnalytics] CustomEvent take action=refund, name=bunny, value=1",
            "[UnityAnalytics] Transaction viking 0.99 USD",
            "[UnityAnalytics] CustomEvent exception description=boom, fatal=True",
        }, Array.FindAll(printed.Split('\n'), l => l.StartsWith("[UnityAnalytics]")));
    }

    [Fact]
    public void ReplaysRecordTheRunPausingAndResumingWithItAndEndWithTheScore() {
        // The shared-replay event is static and may still carry subscriptions made earlier in the
        // run; the finally block removes this handler again.
        int shared = 0;
        EventManager.SharedReplay onShared = () => shared++;
        EventManager.OnSharedReplay += onShared;
        try {
            // Raising upload-complete once before the run counts how often the handler fires from
            // subscriptions already in place, and stopping any leftover recording lets the run
            // start cleanly.
            Printed(() => { Everyplay.RaiseUploadDidComplete(1); Everyplay.StopRecording(); });
            int staleHandlers = shared;
            string printed = Printed(() => {
                Play();
                Game.Click("pauseButton");
                Game.Run(0.5f);
                Game.Click("playButton");
                Until(() => GameManager.Singleton.State == GameManager.GameState.Ended);
            });
            // A run with one pause records exactly this sequence, and the final score is written
            // as metadata just before recording stops.
            Assert.Equal(new[] {
                "[Everyplay] SetTargetFPS 60", "[Everyplay] StartRecording", "[Everyplay] PauseRecording", "[Everyplay] ResumeRecording",
                "[Everyplay] SetMetadata score=" + GameManager.Singleton.CurrentScore, "[Everyplay] StopRecording",
            }, Array.FindAll(printed.Split('\n'), l => l.StartsWith("[Everyplay]")));
            Assert.Equal("[Everyplay] ShowSharingModal\n[Everyplay] PlayLastRecording\n", Printed(() => {
                GameManager.Singleton.ShowSharingModal();
                GameManager.Singleton.ShowReplay();
            }));
            Printed(() => Everyplay.RaiseUploadDidComplete(2));
            // The second raise must fire the handler as often as the first did, plus once for the
            // game played here: with 2 earlier subscriptions, 2 + 3 = 5 = 2 × 2 + 1.
            Assert.Equal(2 * staleHandlers + 1, shared);
        } finally {
            EventManager.OnSharedReplay -= onShared;
        }
    }

    [Fact]
    public void ReplayStartedWhilePausedResumesTheRecordingRatherThanStartingAnother() {
        Game.Start(DataPath);
        Game.Run(0.1f);
        GameManager gm = GameManager.Singleton;
        // Sets up a started and paused game with no recording running, outside the capture.
        Printed(() => { Everyplay.StopRecording(); gm.StartGame(); gm.PauseLevel(); });
        // Starting again while paused must resume the paused recording, so ResumeRecording is the
        // only replay line.
        string printed = Printed(gm.StartGame);
        Assert.Equal(new[] { "[Everyplay] ResumeRecording" }, Array.FindAll(printed.Split('\n'), l => l.StartsWith("[Everyplay]")));
    }

    [Fact]
    public void LeaderboardPanelSignsInAndFillsThePlayersRowAndEachRankedRow() {
        Game.Start(DataPath);
        // Seeds the HighScore board before the menu loads: two ranked entries and the local player
        // at rank 7.
        GameCenterManager.SetScores("HighScore", new GK_Score("Ace", 5000, 1), new GK_Score("Nova", 2500, 2), new GK_Score(GameCenterManager.LocalPlayerId, 300, 7));
        // Sign-in is requested only when the local user is not yet authenticated, so the
        // expectation follows the state at this point.
        bool signedIn = Social.localUser.authenticated;
        string printed = Printed(() => Game.Load("MainMenu"));
        Assert.Equal(!signedIn, printed.Contains("[Social] Authenticate"));
        Assert.Contains("[GameCenter] LoadCurrentPlayerScore HighScore", printed);
        // Each ranked row loads its own single rank, from 1 to 1 and from 2 to 2, and not one
        // shared range.
        Assert.Contains("[GameCenter] LoadScore HighScore from 1 to 1", printed);
        Assert.Contains("[GameCenter] LoadScore HighScore from 2 to 2", printed);
        // Once the panel is signed in, the login instructions are gone.
        Assert.Null(Game.Find("loginInstructions"));
        Assert.Equal("LocalPlayer 300 7", Row("you"));
        Assert.Equal("Ace 5000 1", Row("first"));
        Assert.Equal("Nova 2500 2", Row("second"));
        // Clicking browse logs nothing at all.
        Assert.Equal("", Printed(() => Game.Click("browseButton")));
    }

    [Fact]
    public void LeaderboardPanelBlanksRowsThatGetNoEntryAndThePlayersRowWhenItsScoreFailsToLoad() {
        Game.Start(DataPath);
        Game.Load("MainMenu");
        // With nothing seeded, the loaded panel leaves every row blank.
        Assert.Equal(new[] { "  ", "  ", "  " }, new[] { Row("first"), Row("second"), Row("you") });
        // Rank 2 has no entry and the local player has no score, so after reloading those two rows
        // stay blank while the first row fills.
        GameCenterManager.SetScores("HighScore", new GK_Score("Ace", 5000, 1), new GK_Score("Zed", 10, 3));
        Game.Load("MainMenu");
        Assert.Equal("Ace 5000 1", Row("first"));
        Assert.Equal("  ", Row("second"));
        Assert.Equal("  ", Row("you"));
    }

    [Fact]
    public void ScreenshotIsTakenAfterItsDelayAndLoadedIntoTheTexture() {
        Game.Start(DataPath);
        Game.Load("GameoverMenu");
        GameoverMenu menu = Game.Find("GameoverMenu").GetComponent<GameoverMenu>();
        // The coroutine waits its one-second delay, writes score.png into the data folder and then
        // loads it into the preview texture.
        menu.StartCoroutine(menu.TakeAndLoadScreenshot("score.png", menu.scorePreview, 1));
        // Checks both sides of the delay: no file at 0.9 seconds, a file by 1.1.
        Game.Run(0.9f);
        Assert.False(File.Exists(Path.Combine(DataPath, "score.png")));
        Game.Run(0.2f);
        Assert.True(File.Exists(Path.Combine(DataPath, "score.png")));
        // The loaded texture replaces the preview's with width 1 and anisotropic level 2, and the
        // preview's scale is set back to one.
        Texture shot = menu.scorePreview.mainTexture;
        Assert.Equal(1, shot.width);
        Assert.Equal(2, shot.anisoLevel);
        Assert.Equal(Vector3.one, menu.scorePreview.transform.localScale);
    }

    [Fact]
    public void ScreenshotLoadLeavesTheTextureAsItWasWhenTheFileIsMissing() {
        UITexture preview = Build.Add<UITexture>("preview");
        Texture old = preview.mainTexture = new Texture2D(4, 4, TextureFormat.RGB24, false);
        // A zero scale shows whether the load touched the preview.
        preview.transform.localScale = Vector3.zero;
        preview.StartCoroutine(ScreenshotTools.LoadScreenshot("none.png", preview));
        Game.Run(0.1f);
        // Loading a missing file keeps both the old texture and the zero scale.
        Assert.Same(old, preview.mainTexture);
        Assert.Equal(Vector3.zero, preview.transform.localScale);
    }

    [Fact]
    public void BuildManifestLoadsTheSavedManifestAndWritesItOut() {
        BuildManifestObject saved = ScriptableObject.CreateInstance<BuildManifestObject>();
        saved.SetValue("buildNumber", "42");
        saved.SetValues(new Dictionary<string, object> { { "scmBranch", "main" }, { "cloudBuildTargetName", null } });
        // Registers a copy, so the load below reads the saved state and not the live instance.
        Host.RegisterResource("UnityCloudBuildManifest.scriptable", UnityEngine.Object.Instantiate(saved));

        BuildManifestObject m = BuildManifestObject.LoadCloudBuildManifest();
        Assert.Equal("42", m.GetValue("buildNumber"));
        // A null value comes back as an empty string, both from GetValue and in the JSON and text
        // forms below.
        Assert.Equal("", m.GetValue("cloudBuildTargetName"));
        Assert.Equal("main", m.ToDictionary()["scmBranch"]);
        // The JSON and text forms list keys in the order they were first set.
        Assert.Equal("{\"buildNumber\":\"42\",\"scmBranch\":\"main\",\"cloudBuildTargetName\":\"\"}", m.ToJson());
        Assert.Equal("[BuildManifestObject]\nbuildNumber=42\nscmBranch=main\ncloudBuildTargetName=\n", m.ToString());
    }

    [Fact]
    public void BuildManifestStartsEmptyWithoutAnAssetFallsBackOnMissingKeysAndClears() {
        // A resource name with no asset yields a new, empty manifest.
        BuildManifestObject m = BuildManifestObject.LoadFromResourcesOrCreateNew("NoManifestHere");
        Assert.Equal("{}", m.ToJson());
        m.SetValue("buildNumber", "1");
        m.SetValue("buildNumber", "2");
        // Setting a key twice keeps the last value, and a default is returned only for a missing
        // key.
        Assert.Equal("2", m.GetValue("buildNumber", "none"));
        Assert.Equal("none", m.GetValue("scmBranch", "none"));
        // Without a default, a missing key throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => m.GetValue("scmBranch"));
        m.ClearValues();
        Assert.Throws<KeyNotFoundException>(() => m.GetValue("buildNumber"));
        Assert.Equal("[BuildManifestObject]\n", m.ToString());
    }

    [Fact]
    public void BuildManifestKeepsItsSavedListsInStepAndRefusesListsOfUnequalSize() {
        BuildManifestObject m = ScriptableObject.CreateInstance<BuildManifestObject>();
        // Each call copies the manifest with Instantiate, which carries over serialized fields, so
        // the copy shows whether the saved key and value lists changed along with the live values.
        Func<BuildManifestObject> saved = () => (BuildManifestObject)UnityEngine.Object.Instantiate(m);
        m.SetValue("a", "1");
        Assert.Equal("{\"a\":\"1\"}", saved().ToJson());
        m.ClearValues();
        Assert.Equal("{}", saved().ToJson());

        m.SetValue("b", "2");
        BuildManifestObject copy = saved();
        // Empties the private values list by reflection so that keys and values differ in length;
        // renaming that field breaks this test.
        typeof(BuildManifestObject).GetField("values", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(copy, new List<string>());
        Host.RegisterResource("BadManifest", copy);
        BuildManifestObject.LoadFromResourcesOrCreateNew("BadManifest");
        // Loading the unequal lists surfaces the size mismatch as an exception recorded by the
        // host.
        Assert.Contains(Host.Exceptions, e => e.Message == "Key/Value pair size mismatch.");
    }

    [Fact]
    public void LocalizedTextShowsItsKeyInTheCurrentLanguageAndFollowsAChangeUntilDestroyed() {
        Game.Start(DataPath);
        Game.Load("MainMenu");
        // The label starts in English.
        Text play = Game.Find("playText").GetComponent<Text>();
        Assert.Equal("Play", play.text);
        Game.Load("LanguageMenu");
        // Choosing German from the language menu updates the label kept from the main menu.
        Game.Click("germanButton");
        Assert.Equal("Spielen", play.text);

        UnityEngine.Object.Destroy(play.gameObject);
        Game.Run(0.1f);
        // After the label is destroyed, a further language change must leave it alone, so it still
        // reads Spielen.
        LanguageManager.Instance.ChangeLanguage("fr");
        Assert.Equal("Spielen", play.text);
    }

    [Fact]
    public void LocalizedTextDestroyedAfterTheLanguageManagerDoesNotBringItBack() {
        LocalizedText label = Build.Add<LocalizedText>("label");
        label.localizedKey = "PlayLabel";
        // One frame lets the label fetch its key's text.
        Host.Step(1 / 60f);
        Assert.Equal("Play", label.GetComponent<Text>().text);
        // The language manager is destroyed before the label; the label's teardown must not create
        // a new manager, so HasInstance stays false.
        UnityEngine.Object.Destroy(LanguageManager.Instance.gameObject);
        Host.Step(1 / 60f);
        UnityEngine.Object.Destroy(label.gameObject);
        Host.Step(1 / 60f);
        Assert.False(LanguageManager.HasInstance);
    }
}
