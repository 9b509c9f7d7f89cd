/*
 * Plays the game through its scenes and checks its rules end to end. Each test starts a run with
 * Alone, which deactivates every entity except the ship and projectiles. It then places templates
 * a set distance ahead with Place, steps the clock with Game.Run or Until, and asserts on
 * entities, HUD widgets, events and printed output. Handlers on EventManager's static events are
 * added inside try and removed in finally, so they do not reach later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Ixrorio;
using PathologicalGames;
using UnityEngine;
using Xunit;
using Type = Ixrorio.PowerupPickup.PowerupType;

public class GameplayRulesTests : GameTest
{
    /// <summary>
    /// Both read the singleton at each use, so after Host.Reset and a new Alone they give the new
    /// run's ship and manager.
    /// </summary>
    static HyperspaceShip Ship { get { return HyperspaceShip.Singleton; } }
    static GameManager Gm { get { return GameManager.Singleton; } }

    // A started run whose tunnels hold only what the test places.
    void Alone() {
        Play();
        // The loop walks a snapshot of sEnts, so any change SetActive makes to the list cannot
        // disturb it.
        foreach (GameEnt e in GameEnt.sEnts.ToArray())
            if (e != Ship && e.Type != GameEnt.EntType.Projectile) e.gameObject.SetActive(false);
    }

    static PowerupPickup Powerup(Type type) {
        // randomize is cleared before type is set, so the caller's type is the one the tests
        // check.
        PowerupPickup p = Place<PowerupPickup>("powerup", 6);
        p.randomize = false;
        p.type = type;
        return p;
    }

    static IEnumerable<GameEnt> Live(string name) {
        // Spawned copies carry the template's name plus "(Clone)". Only active ones count, so
        // entities a test deactivates drop out.
        return GameEnt.sEnts.Where(e => e.name == name + "(Clone)" && e.gameObject.activeInHierarchy);
    }

    // The offsets of the shots named so as they are fired (pooled shots come back), frame by frame, for at most `seconds`.
    static List<float> Fired(string shot, int count, float seconds = float.MaxValue) {
        var offsets = new List<float>();
        var live = new HashSet<GameEnt>();
        // A shot counts on the first frame it is active after not being active the frame before,
        // so a pooled shot spawned again counts again. Offsets are taken relative to the ship. The
        // loop ends once count is reached or seconds have run. Several shots in one frame can push
        // the list past count, and with the default limit it runs until count is met.
        for (float run = 0; offsets.Count < count && run < seconds; run += 1 / 60f) {
            Game.Run(1 / 60f);
            var now = Live(shot).ToList();
            offsets.AddRange(now.Where(s => !live.Contains(s)).Select(s => s.movement.Offset - Ship.Offset));
            live = new HashSet<GameEnt>(now);
        }
        return offsets;
    }

    [Fact]
    public void PlayerHitsRaiseTheComboAndEveryComboBonusthChargesTheSuperWeaponThatSlowsTheGame() {
        Alone();
        GameInterface hud = GameInterface.Singleton;
        EnergyBar meter = hud.hyperspaceComboBar.energyBar;
        Gm.comboBonus = 2;
        Press("Special1");
        // Before any hit the meter is empty, so Special1 fires nothing.
        Assert.Empty(Live("superShot"));

        Place<WarpShip>("drone", 15).criticalHitProbability = 0;
        Until(() => Gm.Combo == 1, 5);
        Assert.Equal("1", hud.comboCounter.text);
        Assert.False(hud.hyperspaceSuperWeaponButton.collider.enabled);
        Until(() => Gm.Combo == 2, 5);
        // Combo 2 equals comboBonus, which flashes the screen at 0.25, fills the meter to 1 and
        // enables the super-weapon button.
        Assert.Equal(0.25f, hud.screenFlash.alpha);
        Assert.Equal(1f, meter.ValueF);
        Assert.True(hud.hyperspaceSuperWeaponButton.collider.enabled);
        Assert.True(hud.hyperspaceShotReadyEffect.gameObject.activeSelf);

        Press("Special1");
        float slowed = Time.time;
        // Firing spends the charge: 12 super shots, combo and meter back to 0, and timeScale at
        // half.
        Assert.Equal(12, Live("superShot").Count());
        Assert.Equal(0, Gm.Combo);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0f, meter.ValueF);
        Assert.False(hud.hyperspaceSuperWeaponButton.collider.enabled);
        Game.Run(0.5f);
        Assert.Equal(12, Live("superShot").Count());
        Until(() => Time.timeScale > 0.6f, 5);
        // Time.time advances 0.75 to 0.8 before timeScale passes 0.6. Until checks once per 1/60 s
        // frame, so the window spans a few frames.
        Assert.InRange(Time.time - slowed, 0.75f, 0.8f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PickupsFillTheCoinBalanceAndTheEnergyMeterWhoseRequirementGrantsAPowerupAndDoubles() {
        Alone();
        GameInterface hud = GameInterface.Singleton;
        int coins = GameStore.Singleton.GetItemBalance("currency_coin");
        // One coin adds 1 to the stored coin balance and shows a "+1" on an active HUDText.
        Place<CoinPickup>("coin", 6);
        Until(() => hud.screenFlash.alpha > 0, 1);
        Assert.Equal(coins + 1, GameStore.Singleton.GetItemBalance("currency_coin"));
        Assert.Contains(Host.Objects().Where(go => go.activeInHierarchy && go.GetComponent<HUDText>() != null), go => go.GetComponent<HUDText>().list.Any(e => e.text == "+1"));

        var granted = new List<Type>();
        EventManager.PowerupType onType = granted.Add;
        EventManager.OnPowerupType += onType;
        try {
            // Ten energy pickups, 3 units apart from 6 to 33 ahead, are met one after another.
            for (int i = 0; i < 10; i++) Place<EnergyPickup>("energy", 6 + 3 * i);
            Until(() => Gm.Energy == 9, 2);
            // Nine pickups read 0.9 on the bar, so the requirement starts at 10. The tenth grants
            // a powerup, empties the meter and doubles the requirement to 20.
            Assert.Equal(0.9f, hud.energyProgress.value, 3);
            Until(() => granted.Count > 0, 1);
        } finally {
            EventManager.OnPowerupType -= onType;
        }
        Assert.Equal(0, Gm.Energy);
        Assert.Equal(20, Gm.EnergyRequired);
        Assert.Equal(0, hud.energyProgress.value);
        // The label shows the localized name of the first granted type, looked up by its enum
        // value in PowerupPickup.names.
        Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue(PowerupPickup.names[(int)granted[0]]), hud.upgradeLabel.text);

        Weapon own = Ship.weapon;
        Place<WeaponPickup>("weaponPickup", 6);
        Until(() => Ship.weapon != own, 1);
        Assert.Equal("pickupGun(Clone)", Ship.weapon.name);
        float picked = Time.time;
        // The pickup gun is taken back about 10 s after it was picked up.
        Until(() => Ship.weapon == own, 10);
        Assert.InRange(Time.time - picked, 9.98f, 10.05f);
        Assert.Empty(Host.Exceptions);
    }

    // Each powerup changes one thing: tilt, shield, fire delay, range, burst, damage, spiral, splash, stun, sidekick, magnet.
    [Theory]
    [InlineData(Type.ShipSpeedUp, 0, 125f)]
    [InlineData(Type.ShipShield, 1, 1f)]
    [InlineData(Type.FireRateUp, 2, 0.2f)]
    [InlineData(Type.FireRangeUp, 3, 1.25f)]
    [InlineData(Type.FireBurst, 4, 3f)]
    [InlineData(Type.ProjectileDamageUp, 5, 2f)]
    [InlineData(Type.ProjectileSpiral, 6, 50f)]
    [InlineData(Type.ProjectileSplash, 7, 2f)]
    [InlineData(Type.ProjectileStun, 8, 0.5f)]
    [InlineData(Type.Sidekick, 9, 1f)]
    [InlineData(Type.Magnet, 10, 1f)]
    public void EachPowerupChangesTheShipItsOwnWay(Type type, int changed, float value) {
        Alone();
        // Eleven readings in the order of the InlineData indexes; shield, sidekick and magnet read
        // 1 when active and 0 otherwise.
        Func<float[]> state = () => {
            Weapon w = Ship.weapon;
            return new[] { Ship.tiltSensitivity, Ship.shieldEffect.activeSelf ? 1 : 0, w.fireDelay, w.lifetime, w.shotsPerFire, w.damage,
                w.spiralHeight, w.splashRange, w.stunDuration, Ship.sidekick.gameObject.activeSelf ? 1 : 0, Ship.magnet.gameObject.activeSelf ? 1 : 0 };
        };
        float[] before = state();
        PowerupPickup p = Powerup(type);
        Until(() => p.Collected, 1);
        float[] after = state();
        // Writing the expected value into before makes it the whole expected result, so the
        // assertion also proves the other ten readings did not change. For FireRateUp, index 2
        // must read 0.2 and nothing else may move.
        before[changed] = value;
        Assert.Equal(before, after, (a, b) => Mathf.Approximately(a, b));
    }

    [Fact]
    public void TheSidekickZapsEnemiesForThePlayerAndTheMagnetPullsCollectables() {
        Alone();
        Ship.autoFire = false;
        // With no magnet, a coin 40 units to the side is passed without being collected.
        CoinPickup missed = Place<CoinPickup>("coin", 10, 40);
        Game.Run(1);
        Assert.False(missed.Collected);

        var hits = new List<GameEnt>();
        // Only damage credited to the ship is kept. With autoFire off, the drone showing up in
        // hits means the sidekick's zaps count as the player's.
        EventManager.EntDamaged onHit = (e, by) => { if (by == Ship) hits.Add(e); };
        EventManager.OnEntDamaged += onHit;
        try {
            Powerup(Type.Sidekick);
            PowerupPickup magnet = Powerup(Type.Magnet);
            Until(() => magnet.Collected, 1);
            WarpShip drone = Place<WarpShip>("drone", 25, 50);
            // The drone is held still and made not to follow, so it stays at offset 50, 25 ahead.
            drone.movement.speed = 0;
            drone.movement.followTarget = false;
            // A second coin in the same place as the missed one is collected once the magnet is
            // active.
            CoinPickup pulled = Place<CoinPickup>("coin", 10, 40);
            Game.Run(1);
            Assert.True(pulled.Collected);
            Assert.Contains(drone, hits);
            Assert.True(Gm.Combo > 0);
        } finally {
            EventManager.OnEntDamaged -= onHit;
        }
    }

    [Fact]
    public void DronesApproachShowTheTellAndFireAtThePlayer() {
        Alone();
        Ship.autoFire = false;
        WarpShip drone = Place<WarpShip>("drone", 60);
        float start = drone.movement.Distance;
        Until(() => drone.movement.IsMoving, 2);
        // The drone starts moving when it is 44 to 45 units ahead, having drifted at most 0.2
        // units before.
        Assert.InRange(drone.movement.Distance - Ship.Distance, 44, 45);
        Assert.InRange(start - drone.movement.Distance, 0, 0.2f);

        Until(() => drone.anim.triggers.Contains("enemyWarpTell"), 3);
        Assert.Contains(drone.GetComponentsInChildren<Transform>(), t => t.name == "tell(Clone)");
        // The tell trigger and a tell child come before any enemy shot. The shot and the shoot
        // trigger follow within a second.
        Assert.Empty(Live("enemyShot"));
        Until(() => Live("enemyShot").Any(), 1);
        Assert.Contains("enemyWarpShoot", drone.anim.triggers);
        Until(() => Ship.Health < 12, 2);
        // One shot takes the ship from 12 health to 11.
        Assert.Equal(11, Ship.Health);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DronesFireOnlyWithinTheirAngleEitherSideShieldsDropWhileAttackingAndLiveShipsSteerApart() {
        Alone();
        Ship.autoFire = false;
        var drones = new[] { -60f, 60f, 20f }.Select(o => Place<WarpShip>("drone", 60, o)).ToArray();
        foreach (WarpShip d in drones) {
            d.avoidShips = false;
            d.attackFacingForce = 0;
        }
        Game.Run(3);
        // With avoidance and attack facing off, only the drone at offset 20 of the three shows the
        // tell within 3 s.
        Assert.Equal(new[] { false, false, true }, drones.Select(d => d.anim.triggers.Contains("enemyWarpTell")));

        foreach (WarpShip d in drones) d.gameObject.SetActive(false);
        WarpShip left = Place<WarpShip>("drone", 40, -5), right = Place<WarpShip>("drone", 40, 5);
        Game.Run(0.5f);
        // Two active drones placed 10 apart push apart to more than 20 in half a second.
        Assert.True(right.movement.Offset - left.movement.Offset > 20);

        left.gameObject.SetActive(false);
        right.gameObject.SetActive(false);
        // Placed 5 units from where the now inactive right drone stands, the new drone keeps its
        // offset, so a deactivated drone does not push it.
        WarpShip next = Place<WarpShip>("drone", right.movement.Distance - Ship.Distance, right.movement.Offset - 5);
        next.attackFacingForce = 0;
        float at = next.movement.Offset;
        Game.Run(0.3f);
        Assert.Equal(at, next.movement.Offset);

        next.gameObject.SetActive(false);
        WarpShip heavy = Place<WarpShip>("heavyDrone", 40);
        heavy.criticalHitProbability = 0;
        Game.Run(0.2f);
        heavy.TakeDamage(1, Ship);
        // The first hit takes the heavy drone from 5 to 4.
        Assert.Equal(4, heavy.Health);
        Until(() => heavy.anim.triggers.Contains("enemyWarpTell"), 3);
        float tell = Time.time;
        // At the tell its shield is down, so a hit lands (4 to 3). The shield rises 0.75 to 0.78 s
        // later, after which a hit leaves health at 3.
        Assert.False(heavy.shieldEffect.gameObject.activeSelf);
        heavy.TakeDamage(1, Ship);
        Assert.Equal(3, heavy.Health);
        Until(() => heavy.shieldEffect.gameObject.activeSelf, 3);
        Assert.InRange(Time.time - tell, 0.75f, 0.78f);
        Game.Run(0.1f);
        heavy.TakeDamage(1, Ship);
        Assert.Equal(3, heavy.Health);
    }

    [Fact]
    public void FormationsLayOutTheirTextAndTheStoppingOneHaltsThePlayerUntilCleared() {
        Alone();
        Ship.autoFire = false;
        Place<Formation>("wave", 60);
        var rows = Live("fodder").GroupBy(e => e.movement.Distance).OrderBy(g => g.Key).Select(g => g.Count());
        // The wave spawns its fodder in two rows by distance: 4 then 3.
        Assert.Equal(new[] { 4, 3 }, rows);
        Game.Run(0.5f);
        // After 0.5 s, all members of each row, grouped by start distance, have moved the same
        // sideways amount to the nearest hundredth.
        foreach (var row in Live("fodder").GroupBy(e => e.movement.startDistance))
            Assert.Single(row.Select(e => Mathf.RoundToInt(100 * (e.movement.Offset - e.movement.startOffset))).Distinct());
        foreach (GameEnt e in Live("fodder").ToArray()) e.gameObject.SetActive(false);

        Place<Formation>("wall", 40);
        // The wall's five fodder sit at offsets 25 to 125, 25 apart.
        Assert.Equal(new[] { 25f, 50, 75, 100, 125 }, Live("fodder").Select(e => e.movement.Offset).OrderBy(o => o));
        Until(() => !Ship.movement.IsMoving, 2);
        float stop = Ship.Distance;
        Game.Run(1);
        // The ship halts before the wall and stays put for a second. Destroying all its fodder
        // lets it move on within 0.1 s.
        Assert.Equal(stop, Ship.Distance);
        foreach (GameEnt e in Live("fodder").ToArray()) e.TakeDamage(1, Ship);
        Game.Run(0.1f);
        Assert.True(Ship.Distance > stop);
    }

    [Fact]
    public void TheSnakesSegmentsFollowItsHead() {
        Alone();
        Ship.autoFire = false;
        Snake snake = Place<Snake>("snake", 40);
        var seen = new HashSet<float>();
        for (int f = 0; f < 60; f++) {
            Game.Run(1 / 60f);
            for (int i = 0; i < snake.segments.Length; i++) {
                EntMovement s = snake.segments[i];
                // Each frame, segment i lies 2.5·i beyond the head in distance (segment 2 is 5
                // units beyond) and within 10 units of its offset.
                Assert.Equal(snake.movement.Distance + 2.5f * i, s.Distance, 3);
                Assert.InRange(s.Offset - snake.movement.Offset, -10, 10);
                seen.Add(s.Offset - snake.movement.Offset);
            }
        }
        // More than 100 distinct relative offsets over 60 frames shows the segments sway rather
        // than keep fixed places.
        Assert.True(seen.Count > 100);
    }

    [Fact]
    public void TheOctopusFiresItsArmsInTurnAndDiesHalfASecondAfterTheLastArm() {
        Alone();
        Ship.autoFire = false;
        Octopus octopus = Place<Octopus>("octopus", 40);
        // The first eight shots come, relative to the ship, from offsets 0, 90, 180, 270, then
        // back down 180, 90, 0 and up to 90.
        Assert.Equal(new[] { 0f, 90, 180, 270, 180, 90, 0, 90 }, Fired("enemyShot", 8));

        foreach (OctopusArm arm in octopus.limbs) arm.TakeDamage(2, Ship);
        float last = Time.time;
        Until(() => !octopus.gameObject.activeSelf, 1);
        // The octopus deactivates 0.5 to 0.53 s after its arms are hit.
        Assert.InRange(Time.time - last, 0.5f, 0.53f);
        Assert.Same(octopus, Place<Octopus>("octopus", 40)); // its next life attacks again
        // Spawned again, the same pooled instance fires within a second; Fired stops at the first
        // shot, and only one comes in that frame.
        Assert.Single(Fired("enemyShot", 1, 1));
    }

    [Fact]
    public void TheBossAlternatesItsArms() {
        Alone();
        Ship.autoFire = false;
        Place<HyperspaceBoss>("boss", 40);
        // Homing shots alternate between offsets 60 and -60 from the ship.
        Assert.Equal(new[] { 60f, -60, 60 }, Fired("homingShot", 3));
    }

    [Fact]
    public void GatesCloseWhenThePlayerComesNearAndObstaclesDamageOnImpact() {
        Alone();
        Ship.autoFire = false;
        Gate gate = Place<GateFoundation>("gates", 40).gates[0];
        Until(() => gate.isMoving, 2);
        // The gate starts moving 24 to 25 units from the ship with its collider on. Its depth then
        // falls by more than 2 within 0.2 s, and it goes on to hit the ship.
        Assert.InRange(gate.movement.DisplacementFrom(Ship.movement), 24, 25);
        Assert.True(gate.collider.enabled);
        float open = gate.movement.Depth;
        Game.Run(0.2f);
        Assert.True(gate.movement.Depth < open - 2);
        Until(() => Ship.Health < 12, 1);

        Game.Run(1);
        Place<Obstacle>("rock", 10);
        Until(() => Ship.Health < 11, 1);
        // A rock costs one health: 11 to 10.
        Assert.Equal(10, Ship.Health);
    }

    [Fact]
    public void AHoopFlownThroughLaysACoinTrailToTheNextHoop() {
        Alone();
        Hoop first = Place<Hoop>("hoop", 20);
        Hoop next = Place<Hoop>("hoop", 44, 30);
        float from = first.GetComponent<EntMovement>().Distance;
        Until(() => !first.gameObject.activeSelf, 1);
        var trail = Live("coin").Select(c => c.movement).OrderBy(m => m.Distance).ToArray();
        // The five coins split the gap to the next hoop into six steps. That gap is 24 in distance
        // and 30 in offset, so the coins are 4 apart in distance and 5 in offset. Coin 1 sits at
        // from + 4 and offset 5, and coin 5 at from + 20 and offset 25.
        Assert.Equal(5, trail.Length);
        for (int i = 0; i < 5; i++) {
            Assert.Equal(from + 4 * (i + 1), trail[i].Distance, 3);
            Assert.Equal(5 * (i + 1), trail[i].Offset, 3);
        }
        Assert.True(next.gameObject.activeSelf);
    }

    [Fact]
    public void AnExplosionDamagesWhatIsInItsRadius() {
        Alone();
        WarpShip near = Place<WarpShip>("drone", 34, 30), far = Place<WarpShip>("drone", 34, 90);
        foreach (WarpShip d in new[] { near, far }) {
            // Both drones are held still and unarmed, so their health can only change through the
            // barrel's blast.
            d.avoidShips = d.movement.followTarget = false;
            d.movement.speed = 0;
            d.weapon = null;
        }
        WarpShip barrel = Place<WarpShip>("barrel", 30);
        Until(() => !barrel.gameObject.activeSelf, 2);
        Game.Run(0.1f);
        // The drone 30 to the side loses 1 health; the one at 90 loses none.
        Assert.Equal(1, near.Health);
        Assert.Equal(2, far.Health);
    }

    [Fact]
    public void ASideKillShowsAPooledEffectAndTheNextLifeKeepsOneDeathEffectOfItsOwn() {
        Alone();
        Ship.autoFire = false;
        WarpShip drone = Place<WarpShip>("drone", 30);
        drone.criticalHitProbability = 0;
        // The flag is cleared and the drone restarted before the kill.
        drone.poolDestroyedPrefab = false;
        drone.Restart();
        Game.Run(0.2f);
        GameEnt left = new GameObject("left").AddComponent<GameEnt>();
        left.transform.position = drone.transform.position + 5 * Vector3.left;
        Func<int> own = () => Host.Objects().Count(go => go.name == "boom(Clone)" && go.transform.parent == null);
        Func<int> sides = () => Host.Objects().Count(go => go.name == "boomSide(Clone)");
        // Killed by an entity 5 units to its left, the drone shows the side effect, and the count
        // of boomSide copies is noted.
        drone.TakeDamage(drone.health, left);
        int pooled = sides();
        Assert.Same(drone, Place<WarpShip>("drone", 30));
        Game.Run(1 / 60f);
        // After the same instance is spawned again, exactly one parentless boom copy exists and
        // the number of side copies is unchanged.
        Assert.Equal(1, own());
        Assert.Equal(pooled, sides());
    }

    [Fact]
    public void AnAsteroidMadeDuringTheRunBreaksIntoPiecesThatCanBeShot() {
        Alone();
        Ship.autoFire = false;
        WarpShip rock = Place<WarpShip>("asteroid", 30);
        Game.Run(0.2f);
        rock.TakeDamage(rock.health, Ship);
        // Killing the asteroid brings out an active piece named bit0, and one hit 0.2 s later
        // takes that piece to 0.
        WarpShip piece = Host.Objects().First(go => go.name == "bit0" && go.activeInHierarchy).GetComponent<WarpShip>();
        Game.Run(0.2f);
        piece.TakeDamage(1, Ship);
        Assert.Equal(0, piece.Health);
    }

    [Fact]
    public void HitsLowerHealthTheShieldTakesOneAndAtZeroTheGameIsOverWithTheHighScoreKept() {
        Alone();
        Place<WarpShip>("drone", 15);
        // Shooting down the drone scores 10.
        Until(() => Gm.CurrentScore == 10, 5);
        PowerupPickup shield = Powerup(Type.ShipShield);
        Until(() => shield.Collected, 1);
        Ship.health = 2;
        Animator model = Ship.shipAnchor.GetComponentInChildren<Animator>();
        var health = new List<int>();
        var shakes = new List<float>();
        EventManager.PlayerHealthChanged onHealth = (now, max) => health.Add(now);
        EventManager.Shake onShake = (i, d) => shakes.Add(i);
        EventManager.OnPlayerHealthChanged += onHealth;
        EventManager.OnShake += onShake;
        string printed;
        try {
            Game.Run(1); // the ship takes no hit in the second after the start
            Place<Obstacle>("rock", 10);
            Game.Run(1.2f);
            // The shield takes the first rock and goes off.
            Assert.False(Ship.shieldEffect.activeSelf);
            Place<Obstacle>("rock", 10);
            Game.Run(1.2f);
            // Two health events, 2 then 1, and two shakes of 0.2 over the two rocks.
            Assert.Equal(new[] { 2, 1 }, health);
            Assert.Equal(2, shakes.Count(i => i == 0.2f));
            Assert.Contains("ixroRioHitDamage", model.triggers);

            Place<Obstacle>("rock", 10);
            // The third rock kills the ship: the pause button is hidden and music drops to 0, yet
            // the state stays Started for about 1 s.
            Until(() => !Ship.gameObject.activeSelf, 1);
            Assert.False(GameInterface.Singleton.pauseButton.gameObject.activeSelf);
            Assert.Equal(0, MasterAudio.PlaylistMasterVolume);
            Assert.Equal(GameManager.GameState.Started, Gm.State);
            float killed = Time.time;
            printed = Printed(() => Until(() => Gm.State == GameManager.GameState.Ended, 2));
            Assert.InRange(Time.time - killed, 1, 1.03f);
        } finally {
            EventManager.OnPlayerHealthChanged -= onHealth;
            EventManager.OnShake -= onShake;
        }
        // Ending the game prints the Everyplay StopRecording line and opens GameoverMenu.
        Assert.Contains("[Everyplay] StopRecording", printed);
        Assert.Equal("GameoverMenu", ScreenManager.CurrentScreen);
        Assert.Empty(Host.Exceptions);

        // A new run in the same save folder reads the high score 10 back. Dying with a score of 0
        // leaves the stored HighScore at 10.
        Host.Reset();
        Alone();
        Assert.Equal(10, Gm.HighScore);
        Ship.health = 1;
        Place<Obstacle>("rock", 10);
        Until(() => Gm.State == GameManager.GameState.Ended, 3);
        Assert.Equal(10, PlayerPrefs.GetInt("HighScore"));
    }

    [Fact]
    public void ThePauseButtonOrKeyStopsTimeAndThePlayButtonOrCancelResumesEveryTime() {
        Alone();
        // Pauses by button, key and button in turn, resuming each time by the same means.
        foreach (bool button in new[] { true, false, true }) {
            if (button) Assert.True(Game.Click("pauseButton"));
            else Press("Pause");
            Game.Run(0.1f);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(GameManager.GameState.Paused, Gm.State);
            Assert.Equal("PauseMenu", ScreenManager.CurrentScreen);
            Press("Pause");
            // Pressing Pause while already paused still leaves a single PauseMenu.
            Assert.Single(Host.Objects(), go => go.name == "PauseMenu");

            if (button) Game.Click("playButton");
            else Press("Cancel");
            // Resuming sets Started at once. The menu is still there at 0.2 s and gone by 0.3 s.
            Assert.Equal(GameManager.GameState.Started, Gm.State);
            Game.Run(0.2f);
            Assert.NotNull(Game.Find("PauseMenu"));
            Game.Run(0.1f);
            Assert.Null(Game.Find("PauseMenu"));
            Assert.Null(ScreenManager.CurrentScreen);
            Game.Run(1);
            // One second after resuming, timeScale reads 1.2 to 1.3 and music is back at full
            // volume.
            Assert.InRange(Time.timeScale, 1.2f, 1.3f);
            Assert.Equal(1, MasterAudio.PlaylistMasterVolume);
        }
        Press("Special1");
        // No combo has charged the meter, so Special1 fires nothing.
        Assert.Empty(Live("superShot"));
        Assert.Empty(Host.Exceptions);
    }
}
