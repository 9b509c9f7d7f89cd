/*
 * Checks GameManager's combo counter and free-gift schedule by stepping the engine clock with
 * Game.Run and reading the component's properties and the static OnComboBonus event.
 */
using System;
using Ixrorio;
using UnityEngine;
using Xunit;

public class GameManagerTests : GameTest
{
    [Fact]
    public void ComboCountsEachHitAndResetsTwoSecondsAfterTheLastWithABonusEveryComboBonusHits() {
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.comboBonus = 5;
        int bonuses = 0;
        EventManager.ComboBonus onBonus = () => bonuses++;
        EventManager.OnComboBonus += onBonus;
        try {
            Game.Run(0.1f);
            // With comboBonus 5, the hits that bring the combo to 5 and to 10 each raise one
            // bonus, so 11 hits give 2.
            for (int i = 0; i < 11; i++) gm.Combo++;
            Assert.Equal(11, gm.Combo);
            Assert.Equal(2, bonuses);

            Game.Run(1.5f);
            gm.Combo++;
            // This hit restarts the two-second reset. At 1.5 s the combo still holds 12, and after
            // 0.6 s more (2.1 s in all) it is back to 0 with no new bonus.
            Game.Run(1.5f);
            Assert.Equal(12, gm.Combo);
            Game.Run(0.6f);
            Assert.Equal(0, gm.Combo);
            Assert.Equal(2, bonuses);
        } finally {
            EventManager.OnComboBonus -= onBonus;
        }
    }

    [Fact]
    public void FreeGiftsComeTwoFiveAndThirtyMinutesThenSixHoursAfterTheLastOne() {
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        Game.Run(0.1f);
        Assert.Equal(TimeSpan.FromMinutes(2), gm.NextFreeGift - gm.LastFreeGift);
        var waits = new[] { TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(30), TimeSpan.FromHours(6), TimeSpan.FromHours(6) };
        foreach (TimeSpan wait in waits) {
            gm.UpdateLastFreeGift();
            Assert.Equal(wait, gm.NextFreeGift - gm.LastFreeGift);
        }

        // The count and the time of the last gift are kept for the next start.
        DateTime last = gm.LastFreeGift;
        // Resetting the engine but keeping the same save folder makes the new GameManager load
        // what the first one saved.
        Host.Reset();
        Host.PersistentDataPath = DataPath;
        gm = new GameObject("GameManager").AddComponent<GameManager>();
        Assert.Equal(last, gm.LastFreeGift);
        Assert.Equal(last + TimeSpan.FromHours(6), gm.NextFreeGift);
    }
}
