using System;
using System.Linq;
using Ixrorio;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchStore : GameTest
{
    readonly ITestOutputHelper o;
    public ScratchStore(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void S() {
        Game.Start(DataPath);
        Game.Run(3);
        GameManager.Singleton.ForceFreeGift();
        Game.Run(1.1f);
        Game.Click("freeGiftButton");
        Game.Run(2);
        o.WriteLine(Game.Show());
        Rigidbody wheel = Game.Find("wheel").GetComponent<Rigidbody>();
        Game.Hold("spinButton");
        Game.Run(1);
        o.WriteLine("held av " + wheel.angularVelocity + " rot " + wheel.rotation.eulerAngles);
        Game.Release();
        for (int i = 0; i < 200; i++) {
            Game.Run(0.1f);
            var burst = Host.Objects().FirstOrDefault(g => g.name.StartsWith("coin") && g.activeInHierarchy);
            o.WriteLine(i + " av " + wheel.angularVelocity.y + " rot " + wheel.rotation.eulerAngles.y + " coins " + GameStore.Singleton.GetItemBalance("currency_coin") + " " + (burst == null ? "" : burst.name + burst.transform.position));
            if (GameStore.Singleton.GetItemBalance("currency_coin") > 0 && i > 120) break;
        }
        o.WriteLine(Game.Show());
        o.WriteLine("anchor " + Game.Find("coinsLabel").transform.position + " effect " + Game.Find("showSpinWheelEffect").transform.position);
        o.WriteLine(string.Join("\n", Host.Exceptions));
    }
}
