/*
 * Checks the menu flow through the test host: the intro, the main menu and its routes to the game,
 * prize, gift and ship screens, the pre-game and game-over screens, settings and their
 * sub-screens, languages, links, the pushed-screen stack and the screen fades. Facts wait in
 * simulated time and then read ScreenManager.CurrentScreen, found objects, label texts or the
 * printed log. Restart starts a separate process so that saved state is checked across a real
 * relaunch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DarkTonic.MasterAudio;
using Ixrorio;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Returns the text of the first UILabel with this name among the screen's children. It fails
    /// if the screen or the label is absent.
    /// </summary>
    static string Label(string screen, string name) {
        return Game.Find(screen).GetComponentsInChildren<UILabel>().First(l => l.name == name).text;
    }

    /// <summary>
    /// The four tips in the current language, looked up by their keys.
    /// </summary>
    static string[] Tips() {
        return new[] { "Tip1", "Tip2", "Tip3", "Tip4" }.Select(LanguageManager.Instance.GetTextValue).ToArray();
    }

    void ToMainMenu() {
        Game.Start(DataPath);
        // Three seconds carries the start through the intro to the main menu.
        Game.Run(3);
    }

    static void ToGame() {
        Game.Click("playButton");
        // 1.2 s is enough for the fade from the main menu to the game menu.
        Game.Run(1.2f);
    }

    /// <summary>
    /// Drags the named slider to a fraction of the screen width, so 0.25 sets the slider to a
    /// quarter.
    /// </summary>
    static void Slide(string slider, float to) {
        Game.Hold(slider);
        Game.Touch(to * UnityEngine.Screen.width, 100);
        Game.Release();
    }

    /// <summary>
    /// The close click must be accepted, and after half a second the named screen must be current.
    /// </summary>
    static void Close(string below) {
        Assert.True(Game.Click("closeButton"));
        Game.Run(0.5f);
        Assert.Equal(below, ScreenManager.CurrentScreen);
    }

    // A new start of the program itself (its statics too) on this save, under the system language lang.
    string Restart(string lang) {
        // Runs the built program under dotnet with the same data path and with LANG and LC_ALL set
        // to the given locale. Its stdin is a short script that waits 3 s and then prints the
        // shown labels.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8
        };
        start.Environment["GAME_DATA_PATH"] = DataPath;
        start.Environment["LANG"] = start.Environment["LC_ALL"] = lang;
        using (Process run = Process.Start(start)) {
            // Stderr is drained asynchronously and stdout is read to the end before WaitForExit,
            // so neither pipe can fill and block the child. Closing stdin marks the end of the
            // script.
            run.BeginErrorReadLine();
            run.StandardInput.Write("wait 3\nshow\n");
            run.StandardInput.Close();
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void IntroMovesOnToTheMainMenuAfterItsDelayShowingTheLoadingIndicatorWhileItLoads() {
        Game.Start(DataPath);
        // At 1.9 s the intro is still showing with no loading indicator.
        Game.Run(1.9f);
        Assert.NotNull(Game.Find("IntroMenu"));
        Assert.Null(Game.Find("indicator"));
        // The indicator appears while the main menu loads. CurrentScreen already names MainMenu
        // before its object exists, and two frames later the intro and the indicator are gone.
        Until(() => Game.Find("indicator") != null);
        Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
        Assert.Null(Game.Find("MainMenu"));
        Game.Run(2 / 60f);
        Assert.Null(Game.Find("IntroMenu"));
        Assert.NotNull(Game.Find("MainMenu"));
        Assert.Null(Game.Find("indicator"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MainMenuShowsTheCoinsNeededAndTheGiftCountdownWithoutABestAndPlayFadesToTheGame() {
        ToMainMenu();
        // A new save needs 200 coins, the gift countdown is under two minutes, and there is no
        // best-score anchor.
        Assert.Equal("200 coins needed", Label("MainMenu", "coinsNeededLabel"));
        Assert.Matches(@"^Next gift in 00:0[01]:\d\d$", Label("MainMenu", "nextGiftLabel"));
        Assert.Null(Game.Find("scoresAnchor"));
        Game.Click("playButton");
        Game.Run(0.1f);
        // Play starts the spiral end fade within 0.1 s, and the game menu replaces the main menu
        // after one more second.
        Assert.NotNull(Game.Find("spiralEnd"));
        Game.Run(1);
        Assert.Equal("GameMenu", ScreenManager.CurrentScreen);
        Assert.Null(Game.Find("MainMenu"));
        Assert.NotNull(Game.Find("GameMenu"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MainMenuCountsDownTheCoinsNeededToThePrizeButtonAndAStartWithTwoHundredOpensThePrize() {
        ToMainMenu();
        // 150 coins leaves 50 needed and no prize button. Another 50 removes the counter, and the
        // prize button opens WinPrizeMenu.
        GameStore.Singleton.GiveItem("currency_coin", 150, "test");
        Assert.Equal("50 coins needed", Label("MainMenu", "coinsNeededLabel"));
        Assert.Null(Game.Find("winPrizeButton"));
        GameStore.Singleton.GiveItem("currency_coin", 50, "test");
        Assert.Null(Game.Find("coinsNeeded"));
        Game.Click("winPrizeButton");
        Game.Run(1);
        Assert.Equal("WinPrizeMenu", ScreenManager.CurrentScreen);

        // Loading the main menu again with 200 coins goes straight to the prize screen and never
        // shows the main menu.
        Game.Load("MainMenu");
        Game.Run(0.1f);
        Assert.Equal("WinPrizeMenu", ScreenManager.CurrentScreen);
        Assert.Null(Game.Find("MainMenu"));
    }

    [Fact]
    public void MainMenuSaysCollectWhenTheGiftIsDueAndAStartWithAGiftDueOpensTheGift() {
        ToMainMenu();
        // The gift button is disabled until a gift is due.
        Assert.False(Game.Find("freeGiftButton").GetComponent<UIButton>().isEnabled);
        GameManager.Singleton.ForceFreeGift();
        Game.Run(1);
        Assert.Equal("Collect your gift!", Label("MainMenu", "nextGiftLabel"));
        Game.Click("freeGiftButton");
        Game.Run(1);
        Assert.Equal("FreeGiftMenu", ScreenManager.CurrentScreen);

        // With a gift due, loading the main menu opens the gift screen directly.
        GameManager.Singleton.ForceFreeGift();
        Game.Load("MainMenu");
        Game.Run(0.1f);
        Assert.Equal("FreeGiftMenu", ScreenManager.CurrentScreen);
        Assert.Null(Game.Find("MainMenu"));
    }

    [Fact]
    public void MainMenuSettingsIsPushedOverItShipFadesToTheShipStoreAndSubmitPlays() {
        ToMainMenu();
        Game.Click("settingsButton");
        Game.Run(0.1f);
        Assert.Equal("SettingsMenuMobile", ScreenManager.CurrentScreen);
        // Settings is pushed over the main menu, which stays loaded, and the main menu's play
        // button does not take clicks underneath.
        Assert.NotNull(Game.Find("MainMenu"));
        Assert.False(Game.Click("playButton"));
        Close("MainMenu");

        Game.Click("shipButton");
        Game.Run(0.1f);
        // The ship button uses the spotlight end fade.
        Assert.NotNull(Game.Find("spotlightEnd"));
        Game.Run(1);
        Assert.Equal("ChooseShipMenu", ScreenManager.CurrentScreen);

        Game.Load("MainMenu");
        // The Submit key starts play from the main menu.
        Press("Submit");
        Game.Run(1);
        Assert.Equal("GameMenu", ScreenManager.CurrentScreen);
    }

    [Fact]
    public void FirstStartAppliesASupportedSystemLanguageWhenNoneIsSaved() {
        // With no saved language, a French system locale gives the French play text.
        Assert.Contains("playText: Jouer\n", Restart("fr_FR.UTF-8"));
    }

    [Fact]
    public void PreGamePlayStartsTheRunAndClosesTheScreen() {
        ToMainMenu();
        ToGame();
        Assert.NotEqual(GameManager.GameState.Started, GameManager.Singleton.State);
        Game.Click("playButton");
        // The click moves the state to Started at once, and within half a second the game menu
        // closes and no screen is current.
        Assert.Equal(GameManager.GameState.Started, GameManager.Singleton.State);
        Game.Run(0.5f);
        Assert.Null(Game.Find("GameMenu"));
        Assert.Null(ScreenManager.CurrentScreen);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PreGameShipPushesTheShipStoreAndBackFadesOutToTheMainMenu() {
        ToMainMenu();
        ToGame();
        Game.Click("shipButton");
        Game.Run(0.1f);
        Assert.Equal("ChooseShipMenu", ScreenManager.CurrentScreen);
        Assert.False(Game.Click("closeButton"));

        // Closing the game menu fades it out. Partway through, at an alpha of 0.2 to 0.8, a play
        // click is refused, and 0.35 s after the click the main menu is current.
        Game.Load("GameMenu");
        UISprite fade = Game.Find("fadeBg").GetComponent<UISprite>();
        Game.Click("closeButton");
        Game.Run(0.1f);
        Assert.InRange(fade.alpha, 0.2f, 0.8f);
        Assert.False(Game.Click("playButton"));
        Game.Run(0.25f);
        Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
        Assert.NotNull(Game.Find("MainMenu"));
    }

    [Fact]
    public void GameOverShowsTheScoreAsANewBestThenATipAndContinueFadesToTheMainMenuWithThatBest() {
        ToMainMenu();
        ToGame();
        Game.Click("playButton");
        // Plays a full run to its end. The game-over screen shows the final score and, as this is
        // the first score, the new-best label.
        Until(() => GameManager.Singleton.State == GameManager.GameState.Ended);
        Game.Run(0.1f);
        string score = GameManager.Singleton.CurrentScore.ToString();
        Assert.Equal(score, Label("GameoverMenu", "scoreLabel"));
        Assert.NotNull(Game.Find("newHighScoreLabel"));
        // The tip container appears only after a delay, within the 2 s that follow.
        Assert.Null(Game.Find("tipContainer"));
        Game.Run(2);
        Assert.Contains(Label("GameoverMenu", "tipLabel"), Tips());
        Press("Submit");
        // Continuing with Submit leads to the main menu, whose last-score and best labels both
        // show the run's score.
        Game.Run(1.5f);
        Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
        Assert.Equal(score, Label("MainMenu", "scoreLabel"));
        Assert.Equal(score, Label("MainMenu", "bestLabel"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void GameOverBelowTheBestShowsNoNewBestAndTheTipsComeInTurnEveryFiveSeconds() {
        ToMainMenu();
        // A score of 50 below a best of 100 shows no new-best label.
        GameManager.Singleton.HighScore = 100;
        GameManager.Singleton.CurrentScore = 50;
        Game.Load("GameoverMenu");
        Assert.Equal("50", Label("GameoverMenu", "scoreLabel"));
        Assert.Null(Game.Find("newHighScoreLabel"));
        string[] tips = Tips();
        // No tip is shown at 1.9 s, and one is shown by 4.5 s. Each 5 s after that, the next tip
        // appears, wrapping after the fourth. For example, if the first is index 2, the next ones
        // are 3, 0, 1, 2.
        Game.Run(1.9f);
        Assert.Null(Game.Find("tipContainer"));
        Game.Run(2.6f);
        int first = Array.IndexOf(tips, Label("GameoverMenu", "tipLabel"));
        Assert.NotEqual(-1, first);
        for (int i = 1; i <= 4; i++) {
            Game.Run(5);
            Assert.Equal(tips[(first + i) % 4], Label("GameoverMenu", "tipLabel"));
        }
    }

    [Fact]
    public void EveryFourthGameOverPlaysAStandardVideoWhoseEndReturnsToTheMainMenu() {
        ToMainMenu();
        var videos = new List<int>();
        // Eight game-over screens are continued in turn. A video is detected by the ad log line,
        // and it closes the game-over screen within 0.1 s. Exactly two videos, four screens apart,
        // are expected.
        for (int i = 0; i < 8; i++) {
            Game.Load("GameoverMenu");
            string printed = Printed(() => { Game.Click("continueButton"); Game.Run(0.1f); });
            bool video = printed.Contains("[UnityAds] Show defaultZone");
            if (video) videos.Add(i);
            Assert.Equal(video, Game.Find("GameoverMenu") == null);
            Game.Run(1);
            Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
            Assert.Null(Game.Find("GameoverMenu"));
        }
        Assert.Equal(2, videos.Count);
        Assert.Equal(4, videos[1] - videos[0]);
    }

    [Fact]
    public void SettingsApplyMusicAtOnceAndEffectsOnCloseAndShowBothAgainAfterARestart() {
        ToMainMenu();
        Game.Click("settingsButton");
        Game.Run(0.1f);
        Slide("musicVolume", 0.25f);
        Slide("sfxVolume", 0.75f);
        // The music volume applies during the slide, but the effects volume stays 1 until settings
        // close, when both the NGUI and the mixer volumes become 0.75.
        Assert.Equal(0.25f, PersistentAudioSettings.MusicVolume);
        Assert.Equal(1f, NGUITools.soundVolume);
        Close("MainMenu");
        Assert.Equal(0.75f, NGUITools.soundVolume);
        Assert.Equal(0.75f, PersistentAudioSettings.MixerVolume);

        // After a host reset and a fresh start, the sliders show the saved values.
        Host.Reset();
        ToMainMenu();
        Game.Click("settingsButton");
        Game.Run(0.1f);
        Assert.Equal(0.25f, Game.Find("musicVolume").GetComponent<UISlider>().value);
        Assert.Equal(0.75f, Game.Find("sfxVolume").GetComponent<UISlider>().value);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SettingsPushLanguageSupportAndCreditsOverThemselvesOpenReplaysAndCloseShrinksBack() {
        ToMainMenu();
        Game.Click("settingsButton");
        Game.Run(0.1f);
        // Each sub-screen is pushed over settings and blocks the replays button. Closing it
        // returns to settings and removes the sub-screen.
        foreach (string screen in new[] { "Language", "Support", "Credits" }) {
            Game.Click(screen.ToLower() + "Button");
            Game.Run(0.1f);
            Assert.Equal(screen + "Menu", ScreenManager.CurrentScreen);
            Assert.False(Game.Click("replaysButton"));
            Close("SettingsMenuMobile");
            Assert.Null(Game.Find(screen + "Menu"));
        }
        // Replays prints the Everyplay show call. Closing settings shrinks the screen, with its
        // scale between 0.01 and 0.99 after 0.1 s, and removes it by 0.4 s, after which play takes
        // clicks again.
        Assert.Contains("[Everyplay] Show", Printed(() => Game.Click("replaysButton")));
        Game.Click("closeButton");
        Game.Run(0.1f);
        Assert.InRange(Game.Find("SettingsMenuMobile").transform.localScale.x, 0.01f, 0.99f);
        Game.Run(0.3f);
        Assert.Null(Game.Find("SettingsMenuMobile"));
        Assert.True(Game.Click("playButton"));
    }

    [Fact]
    public void DesktopSettingsApplyBothSlidersAtOnce() {
        ToMainMenu();
        // The desktop settings apply both sliders at once, with no close needed.
        Game.Load("SettingsMenu");
        Slide("musicVolume", 0.5f);
        Slide("sfxVolume", 0.25f);
        Assert.Equal(0.5f, PersistentAudioSettings.MusicVolume);
        Assert.Equal(0.25f, NGUITools.soundVolume);
        Assert.Equal(0.25f, PersistentAudioSettings.MixerVolume);
    }

    [Fact]
    public void EachLanguageButtonSavesItsCodeAndSwitchesTheLabelsAndARestartKeepsIt() {
        ToMainMenu();
        var languages = new[] {
            ("english", "en", "Play"), ("spanish", "es", "Jugar"), ("arabic", "ar", "العب"), ("italian", "it", "Gioca"),
            ("german", "de", "Spielen"), ("japanese", "ja", "プレイ"), ("russian", "ru", "Играть"), ("portuguese", "pt", "Jogar"),
            ("french", "fr", "Jouer"), ("traditionalChinese", "zh-CHT", "開始"), ("simplifiedChinese", "zh-CHS", "开始"), ("korean", "ko", "플레이"),
        };
        var coinsNeeded = new HashSet<string>();
        // Each button saves its code to PlayerPrefs and as the default language and switches the
        // play text in the same frame. One second later the main menu is current.
        foreach (var (button, code, play) in languages) {
            Game.Load("LanguageMenu");
            Game.Click(button + "Button");
            Assert.Equal(code, PlayerPrefs.GetString("language"));
            Assert.Equal(code, LanguageManager.Instance.defaultLanguage);
            Assert.Equal(play, Game.Find("playText").GetComponent<Text>().text);
            Game.Run(1);
            Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
            coinsNeeded.Add(Label("MainMenu", "coinsNeededLabel"));
        }
        // All twelve coins-needed labels differ, yet each contains 200.
        Assert.Equal(12, coinsNeeded.Count);
        Assert.All(coinsNeeded, label => Assert.Contains("200", label));
        Assert.Empty(Host.Exceptions);

        // The last saved language, Korean, wins over a French system locale after a relaunch.
        Assert.Contains("playText: 플레이\n", Restart("fr_FR.UTF-8"));
    }

    [Fact]
    public void SupportCreditsAndGreenlightOpenTheirLinksAndCloseBackToTheScreenBelow() {
        ToMainMenu();
        Game.Click("settingsButton");
        Game.Run(0.1f);
        string printed = Printed(() => {
            Game.Click("supportButton");
            Game.Run(0.1f);
            Game.Click("supportButton");
            Game.Click("privacyButton");
            Close("SettingsMenuMobile");
            Game.Click("creditsButton");
            Game.Run(0.1f);
            Game.Click("websiteButton");
            Close("SettingsMenuMobile");
            Game.Load("GreenlightMenu");
            Game.Click("voteButton");
            Close("SettingsMenuMobile");
        });
        // Only the OpenURL lines are kept, and the 22 characters of "[Application] OpenURL " are
        // cut off. The four links must come in click order: support mail, privacy, website, vote.
        Assert.Equal(new[] {
            "mailto:support@studio.example", "http://www.studio.example/privacy", "http://www.studio.example",
            "steam://url/CommunityFilePage/479979353",
        }, printed.Split('\n').Where(l => l.StartsWith("[Application] OpenURL ")).Select(l => l.Substring(22)));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PushedScreensHideTheOnesBelowThatAskItAndTheCancelKeyClosesOnlyAScreenThatAsksForIt() {
        ToMainMenu();
        Game.Click("settingsButton");
        Game.Run(0.1f);
        // With hideOnDeactivate set, pushing the language screen hides settings.
        Game.Find("SettingsMenuMobile").GetComponent<SettingsMenuMobile>().hideOnDeactivate = true;
        // Cancel does not close settings, which does not ask for it, but it does close the
        // language screen, bringing settings back.
        Press("Cancel");
        Game.Run(0.5f);
        Assert.Equal("SettingsMenuMobile", ScreenManager.CurrentScreen);
        Game.Click("languageButton");
        Game.Run(0.1f);
        Assert.Null(Game.Find("SettingsMenuMobile"));
        Press("Cancel");
        Game.Run(0.5f);
        Assert.Equal("SettingsMenuMobile", ScreenManager.CurrentScreen);
        Assert.Null(Game.Find("LanguageMenu"));
        Assert.True(Game.Click("languageButton"));
    }

    [Fact]
    public void ScreenFadesCompleteTheStartAndTheEndEachAfterItsDurationWhileSpotlightAndSpiralDraw() {
        int started = 0, ended = 0;
        EventManager.CompletedStartFade onStart = () => started++;
        EventManager.CompletedEndFade onEnd = () => ended++;
        EventManager.OnCompletedStartFade += onStart;
        EventManager.OnCompletedEndFade += onEnd;
        try {
            // Two bare fades, one with only a start effect and one with only an end effect, each
            // raise their completion event once after about a second.
            ScreenFade startOnly = Build.Add<ScreenFade>("startOnly"), endOnly = Build.Add<ScreenFade>("endOnly");
            startOnly.startEffect = Build.Obj("startOnlyEffect");
            endOnly.endEffect = Build.Obj("endOnlyEffect");
            Game.Run(1.1f);
            EventManager.TriggerBeginEndFade("endOnly");
            Game.Run(1.1f);
            Assert.Equal(new[] { 1, 1 }, new[] { started, ended });
            Assert.Empty(Host.Exceptions);
            started = ended = 0;

            Game.Start(DataPath);
            Game.Run(0.25f);
            // The real start draws the spotlight with more than four vertices and finishes within
            // 0.55 s, leaving no vertices and one start event.
            Assert.NotNull(Game.Find("spotlightStart"));
            Assert.True(GL.vertices.Count > 4);
            Game.Run(0.3f);
            Assert.Equal(1, started);
            Assert.Null(Game.Find("spotlightStart"));
            Assert.Empty(GL.vertices);

            Game.Run(3);
            Game.Click("playButton");
            Game.Run(0.25f);
            // After play, the end fade draws, completes once within 0.55 s and leaves four
            // vertices.
            Assert.True(GL.vertices.Count > 4);
            Assert.Equal(0, ended);
            Game.Run(0.3f);
            Assert.Equal(1, ended);
            Assert.Equal(4, GL.vertices.Count);
        } finally {
            EventManager.OnCompletedStartFade -= onStart;
            EventManager.OnCompletedEndFade -= onEnd;
        }
    }
}
