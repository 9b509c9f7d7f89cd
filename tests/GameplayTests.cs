/*
 * Drives whole runs of the game through the test host, frame by frame, and checks the results
 * through singletons, events, pooled entities and HUD labels. Each fact begins from a started run,
 * usually through Play, then tunes fields on the ship, weapon or enemies and lets simulated time
 * pass. Frames, Shots and Emoted are shared probes. A fact that subscribes to a static
 * EventManager event removes its handler in a finally block, so later facts do not collect its
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrorio;
using PathologicalGames;
using UnityEngine;
using Xunit;
using Zone = Ixrorio.HyperspaceGenerator.Zone;

public class GameplayTests : GameTest
{
    /// <summary>
    /// Steps n frames of 1/60 s and calls each after every frame, so a probe can follow a value
    /// across an animation. For example, 60 * 50 frames is 50 simulated seconds.
    /// </summary>
    static void Frames(int n, Action each) {
        for (int i = 0; i < n; i++) {
            Game.Run(1 / 60f);
            each();
        }
    }

    /// <summary>
    /// Counts only active projectiles, because pooled shots stay in sEnts after they are
    /// deactivated. Ownership is matched on the owner's collider, not the entity.
    /// </summary>
    static Projectile[] Shots(GameEnt owner) {
        return GameEnt.sEnts.OfType<Projectile>().Where(p => p.gameObject.activeInHierarchy && p.owner == owner.collider).ToArray();
    }

    /// <summary>
    /// True when any active object with a HUDText has an entry with exactly this text, such as
    /// "+10" or "Critical hit!".
    /// </summary>
    static bool Emoted(string text) {
        return Host.Objects().Any(go => go.activeInHierarchy && go.GetComponent<HUDText>() != null && go.GetComponent<HUDText>().list.Any(e => e.text == text));
    }

    [Fact]
    public void ARunShowsReadyThenGoesAfterTwoSecondsWithItsCountersResetAndTheShipMoving() {
        Everyplay.StopRecording();
        Game.Start(DataPath);
        Game.Run(3);
        GameManager gm = GameManager.Singleton;
        // Ten energy pickups before the run raise EnergyRequired to 20, so the later check that it
        // is back to 10 shows that the run start resets it.
        for (int i = 0; i < 10; i++) EventManager.TriggerEnergyPickup(null);
        Assert.Equal(20, gm.EnergyRequired);
        Game.Click("playButton");
        Until(() => GameInterface.Singleton != null);
        Game.Run(1.1f);
        Assert.True(Shown("readyLabel"));
        Assert.False(Shown("goLabel"));
        Assert.Equal(GameManager.GameState.Menu, gm.State);
        HyperspaceShip ship = HyperspaceShip.Singleton;
        Assert.Equal(0, ship.Distance);
        // The ship is damaged and the counters are dirtied after the ready label shows but before
        // the run starts, so the expected health of 12 and the zeroed counters prove a reset at
        // the start.
        ship.TakeDamage(3, null);
        gm.CurrentScore = 40;
        gm.Combo = 3;
        gm.KillStreak = 2;
        gm.Energy = 3;
        gm.CurrentDifficulty = 4;
        // A runtime-spawned entity left over from before the start must be gone one frame after
        // the run begins.
        GameEnt leftover = new GameObject("leftover").AddComponent<GameEnt>();
        leftover.spawnedDuringRuntime = true;

        // Printed captures the console output while waiting for the Started state, which is where
        // the recording start message must appear.
        string printed = Printed(() => Until(() => gm.State == GameManager.GameState.Started));
        Assert.InRange(GameInterface.Singleton.goLabel.alpha, 0.9f, 1);
        Assert.True(Shown("goLabel"));
        Assert.Contains("[Everyplay] StartRecording", printed);
        Assert.Equal(new[] { 0, 0, 0, 0, 10 }, new[] { gm.CurrentScore, gm.Combo, gm.KillStreak, gm.Energy, gm.EnergyRequired });
        Assert.InRange(gm.CurrentDifficulty, 0, 0.01f);
        // Difficulty is back to about 0 here, and the time scale is about 1.25.
        Assert.InRange(Time.timeScale, 1.25f, 1.26f);
        Assert.Equal(12, ship.Health);
        Game.Run(1 / 60f);
        Assert.True(leftover == null);
        Game.Run(1);
        // One second after the start, the ship has covered 25 to 40 units.
        Assert.InRange(ship.Distance, 25, 40);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TunnelsAreAppendedAndRecycledAsTheShipFliesWhileTheDifficultyRampsUpTheSpeed() {
        HyperspaceShip ship = Play();
        ship.ignoreDamage = true;
        HyperspaceManager hm = HyperspaceManager.Singleton;
        Assert.True(PoolManager.Pools.ContainsKey("ents") && PoolManager.Pools.ContainsKey("effects"));
        Assert.Contains(hm.ThemedMaterial.name, new[] { "nebula", "inferno", "ice" });
        HyperspaceGenerator start = hm.GetTunnelAt(0);
        Assert.Same(hm.startTunnel, start.transform.parent);
        // zone 1 of the start tunnel: every 25 from 60 up to (not on) its end at 200
        var placed = GameEnt.sEnts.Where(e => e.gameObject.activeInHierarchy && e is WarpShip && e.movement.Distance < 200).Select(e => Mathf.RoundToInt(e.movement.Distance));
        Assert.Equal(new[] { 85, 110, 135, 160, 185 }, placed.OrderBy(d => d));
        Transform rock = Host.Objects().First(go => go.name == "rock" && go.transform.parent.name == "templates").transform;
        // Replaces the start tunnel's zones with a single centred rock, spaced 20 in a zone 30
        // long. CreateZones(0) should therefore place exactly one rock, on the spline at distance
        // 20.
        start.zones = new[] { new Zone { spacing = 20, totalDistance = 30, ents = new[] { new Zone.ZoneEnt { prefab = rock, p = 1, isCentered = true } } } };
        start.CreateZones(0);
        Vector3 centre = start.Spline.InterpolateByDistance(20);
        Assert.Contains(GameEnt.sEnts, e => e.name == "rock(Clone)" && e.gameObject.activeInHierarchy && Vector3.Distance(e.transform.position, centre) < 0.01f);

        var appended = new List<HyperspaceGenerator>();
        var seen = new HashSet<Transform>();
        // For 50 simulated seconds, this records each new last tunnel when it first appears and
        // checks that it fits: 21 spline points, a length of 200 to 260, a start at its parent's
        // position, entities ahead of its start, and a parent that is no longer in the prefab
        // list.
        Frames(60 * 50, () => {
            HyperspaceGenerator last = hm.GetTunnelAt(hm.TotalDistance);
            if (appended.Count == 0 || last != appended[appended.Count - 1]) {
                appended.Add(last);
                Tunnel tunnel = last.transform.parent.GetComponent<Tunnel>();
                Assert.True(GameManager.Singleton.CurrentDifficulty >= tunnel.minDifficulty, tunnel.name);
                Assert.Equal(21, last.Spline.Count);
                Assert.InRange(last.TotalDistance, 200, 260);
                Assert.True(last.Spline.InterpolateByDistance(0) == last.transform.parent.position); // where the tunnel before ends
                Vector3 at;
                Quaternion turn;
                hm.InterpolateByDistance(last.startDistance + 100, out at, out turn);
                // The orientation from the full interpolation must equal the one from
                // GetOrientationFast at the same distance, 100 into the tunnel.
                Assert.True(turn == hm.GetOrientationFast(last.startDistance + 100));
                Assert.Contains(GameEnt.sEnts, e => e.gameObject.activeInHierarchy && e.movement != null && e.movement.Distance > last.startDistance);
                Assert.False(hm.tunnelPrefabs.Contains(last.transform.parent));
            }
            foreach (Transform t in hm.tunnelPrefabs) seen.Add(t);
            // The ship never falls more than three tunnels of at most 230 behind the end of the
            // generated track.
            Assert.InRange(ship.Distance, hm.TotalDistance - 3 * 230, hm.TotalDistance);
        });
        // At least six new tunnels were appended. The start tunnel is now inactive and never went
        // back into the reusable prefab list. Difficulty has reached its cap of 10, where the time
        // scale is about 1.5625.
        Assert.True(appended.Count >= 6);
        Assert.False(hm.startTunnel.gameObject.activeSelf);
        Assert.False(seen.Contains(hm.startTunnel));
        Assert.Equal(10, GameManager.Singleton.CurrentDifficulty);
        Assert.InRange(Time.timeScale, 1.56f, 1.5626f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TouchOrTiltSteersTheShipAndTheCameraTrailsItWithTiltShakeAndAPullOutOnDamage() {
        HyperspaceShip ship = Play();
        Transform cam = Camera.main.transform, anchor = Game.Find("cameraAnchor").transform;
        // behind is how far the camera trails the anchor along the anchor's forward axis. look is
        // the cosine between the camera's and the anchor's forward directions, so 1 means they are
        // aligned.
        Func<float> behind = () => Vector3.Dot(anchor.position - cam.position, anchor.forward);
        Func<float> look = () => Vector3.Dot(cam.forward.normalized, anchor.forward);
        Game.Run(1);
        Assert.InRange(behind(), 2, 3);
        Assert.InRange(look(), 0.9999f, 1.0001f);
        // A sideways tilt turns the camera slightly off the anchor's forward axis, giving a cosine
        // between 0.98 and 0.999.
        Game.Tilt(0, 1, 0);
        Game.Run(0.5f);
        Assert.InRange(look(), 0.98f, 0.999f);
        // Damage pulls the camera out to 7 to 9 behind, and 0.75 s later it is back at 2 to 3.
        ship.TakeDamage(1, null);
        Game.Run(0.5f);
        Assert.InRange(behind(), 7, 9);
        Game.Run(0.75f);
        Assert.InRange(behind(), 2, 3);
        float steady = behind(), shaken = 0;
        EventManager.TriggerShake(0.5f, 0.01f);
        // Over 10 frames of a shake, the largest deviation from the steady distance must exceed
        // 0.1.
        Frames(10, () => shaken = Mathf.Max(shaken, Mathf.Abs(behind() - steady)));
        Assert.True(shaken > 0.1f);

        Game.Tilt(0, 0, 0);
        // A touch at x = 200 steers the offset to between -70 and -55 in one second. After
        // release, the offset holds still rather than drifting back.
        Game.Touch(200, 360);
        Game.Run(1);
        Assert.InRange(ship.Offset, -70, -55);
        Game.Untouch();
        Game.Run(1 / 60f);
        float offset = ship.Offset;
        Game.Run(0.5f);
        Assert.Equal(offset, ship.Offset);
        // A touch at x = 1000 for one second brings the offset back to within 5 of zero.
        Game.Touch(1000, 360);
        Game.Run(1);
        Game.Untouch();
        Assert.InRange(ship.Offset, -5, 5);

        // With the accelerometer on, a 0.5 tilt steers to +55..+70 even though a left-side touch
        // is held. When the tilt returns to zero, the offset holds.
        ship.useAccelerometer = true;
        Game.Tilt(0.5f, 0, 0);
        Game.Touch(200, 360);
        Game.Run(1);
        Assert.InRange(ship.Offset, 55, 70);
        Game.Tilt(0, 0, 0);
        offset = ship.Offset;
        Game.Run(0.5f);
        Assert.Equal(offset, ship.Offset);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheShipFiresAtTheNearestEnemyAheadShowingItsCrosshairAndTheHitsAreCreditedToIt() {
        HyperspaceShip ship = Play();
        var targets = new List<GameEnt>();
        var owners = new List<Collider>();
        EventManager.TargetChanged onTarget = e => targets.Add(e);
        EventManager.EntDamaged onDamaged = (e, a) => { if (e.Type == GameEnt.EntType.Enemy) owners.Add(a.owner); };
        EventManager.OnTargetChanged += onTarget;
        EventManager.OnEntDamaged += onDamaged;
        try {
            // Holding Fire1 for half a second with nothing ahead yields three shots and no target
            // change.
            Game.Key("Fire1");
            Game.Run(0.5f);
            Game.Unkey("Fire1");
            Assert.Equal(3, Shots(ship).Length);
            Assert.Empty(targets);
            Game.Run(0.5f);
            // One frame after a drone is placed at 18, it becomes the only target and shows its
            // crosshair. When it dies, the crosshair is hidden and no further target event fires.
            WarpShip drone = Place<WarpShip>("drone", 18);
            Game.Run(1 / 60f);
            Assert.Equal(new GameEnt[] { drone }, targets);
            Assert.True(drone.crosshair.gameObject.activeSelf);
            Until(() => !drone.gameObject.activeSelf);
            Assert.Equal(new GameEnt[] { drone }, targets);
            Assert.False(drone.crosshair.gameObject.activeSelf);
            Assert.NotEmpty(owners);
            // Every damage event on an enemy credits the ship's collider as the owner of the hit.
            Assert.All(owners, o => Assert.Same(ship.collider, o));
        } finally {
            EventManager.OnTargetChanged -= onTarget;
            EventManager.OnEntDamaged -= onDamaged;
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheShipTargetsEnemiesWithinRangeAndAngleElseAGateWhileANearerBossComesFirst() {
        HyperspaceShip ship = Play();
        ship.autoFire = false;
        Game.Run(1);
        var targets = new List<GameEnt>();
        EventManager.TargetChanged onTarget = e => targets.Add(e);
        EventManager.OnTargetChanged += onTarget;
        try {
            // The drone at 25 is beyond range, and the drone at 12 with offset 60 is outside the
            // angle, so neither becomes the target.
            Place<WarpShip>("drone", 25);
            Place<WarpShip>("drone", 12, 60);
            Game.Run(1 / 60f);
            Assert.Empty(targets);
            // With no enemy eligible, the gate placed at 8 becomes the single target.
            Place<GateFoundation>("gates", 8);
            Game.Run(1 / 60f);
            Assert.IsType<Gate>(targets.Single());
            // A drone at 15 takes over from the gate even though the boss sits behind it at 18.
            WarpShip drone = Place<WarpShip>("drone", 15);
            HyperspaceBoss boss = Place<HyperspaceBoss>("boss", 18);
            Game.Run(1 / 60f);
            Assert.Same(drone, targets.Last());
            // Moving the boss to 10 ahead puts it nearer than the drone, so the boss is the next
            // target. Skip(1) drops the gate from the check.
            boss.movement.Distance = ship.Distance + 10;
            Game.Run(1 / 60f);
            Assert.Equal(new GameEnt[] { drone, boss }, targets.Skip(1));
        } finally {
            EventManager.OnTargetChanged -= onTarget;
        }
    }

    [Fact]
    public void TheWeaponWaitsItsDelayAndFiresAVolleyOnlyWithEnergyForAllItsSpreadShots() {
        HyperspaceShip ship = Play();
        ship.autoFire = false;
        Weapon w = ship.weapon;
        // With replenishment off, shotEnergy changes only through firing and the assignments
        // below.
        w.shotEnergyReplenishRate = 0;
        // The first fire succeeds. An immediate second one returns null because of the fire delay.
        Assert.NotNull(w.Fire(ship.movement));
        Assert.Null(w.Fire(ship.movement));
        Game.Run(0.25f);
        w.shotEnergy = 0.5f;
        // Half a unit of energy is not enough for a single shot.
        Assert.Null(w.Fire(ship.movement));
        // Three spread shots need 3 energy, so 2.5 fails. After a one-second wait, exactly 3 fires
        // all three and leaves 0.
        w.shotsPerFire = 3;
        w.shotsAngle = 60;
        w.shotEnergy = 2.5f;
        Assert.Null(w.Fire(ship.movement));
        Game.Run(1);
        w.shotEnergy = 3;
        Assert.NotNull(w.Fire(ship.movement));
        // A 60 degree spread over three shots gives torques of -120, 0 and 120, and every shot
        // starts at the ship's offset.
        Assert.Equal(new[] { -120f, 0, 120 }, Shots(ship).Select(p => p.movement.torque).OrderBy(t => t));
        Assert.All(Shots(ship), p => Assert.Equal(ship.Offset, p.movement.Offset));
        Assert.Equal(0, w.shotEnergy);
        Game.Run(2);
        // With a shot radius of 5, the three shots start at three distinct offsets within 5 of the
        // ship.
        w.shotRadius = 5;
        w.shotEnergy = 3;
        w.Fire(ship.movement);
        Assert.Equal(3, Shots(ship).Select(p => p.movement.Offset).Distinct().Count());
        Assert.All(Shots(ship), p => Assert.InRange(p.movement.Offset, ship.Offset - 5, ship.Offset + 5));
        // A prefab with only a collider must still fire and return a shot.
        GameObject ball = Build.Prefab("ball"); // a shot with no Projectile of its own
        ball.AddComponent<SphereCollider>();
        w.projectilePrefab = ball;
        Game.Run(1);
        w.shotEnergy = 3;
        Assert.NotNull(w.Fire(ship.movement));
    }

    [Fact]
    public void ShotsHomeInOnTheirTargetSpiralStunAndSplash() {
        HyperspaceShip ship = Play(1); // its weapon fires homing shots
        ship.autoFire = false;
        Game.Run(1);
        // With a single drone placed at 30, offset 25, the lone homing shot takes the drone's
        // transform as its target and flies until the drone reaches 0 health or the shot expires.
        WarpShip drone = Place<WarpShip>("drone", 30, 25);
        ship.Fire();
        Projectile shot = Shots(ship).Single();
        Assert.Same(drone.transform, shot.homingTarget);
        Until(() => drone.Health < 2 || !shot.gameObject.activeSelf);
        Assert.Equal(0, drone.Health);

        ship.weapon.spiralHeight = 2;
        ship.weapon.spiralFrequency = 3;
        ship.weapon.stunDuration = 0.5f;
        ship.weapon.splashRange = 4;
        // The two stationary drones are 3 apart, inside the splash range of 4. Health 5 and a
        // critical chance of 0 make the damage counts exact.
        WarpShip a = Place<WarpShip>("drone", 14), b = Place<WarpShip>("drone", 17);
        foreach (WarpShip d in new[] { a, b }) {
            d.health = 5;
            d.criticalHitProbability = d.movement.speed = 0;
            d.movement.followTarget = false;
        }
        Game.Run(0.1f);
        ship.Fire();
        shot = Shots(ship).Single();
        Assert.Equal(Projectile.Movement.Spiral, shot.movementTrajectory);
        Game.Run(0.05f);
        // After 0.05 s, the spiralling shot has left the ship's offset but has moved at most 0.05
        // from it.
        Assert.NotEqual(ship.Offset, shot.movement.Offset);
        Assert.InRange(Mathf.Abs(shot.movement.Offset - ship.Offset), 0, 0.05f); // at most spiralHeight a second
        Until(() => a.Health < 5);
        // The first hit stuns drone a. After 0.1 s more, both drones have taken their damage, and
        // 0.4 s later the 0.5 s stun effect is off.
        Assert.True(a.stunnedEffect.gameObject.activeSelf);
        Game.Run(0.1f);
        Assert.Equal(new[] { 3, 4 }, new[] { a.Health, b.Health }); // the shot's 2, the splash's 1
        Game.Run(0.4f);
        Assert.False(a.stunnedEffect.gameObject.activeSelf);
    }

    [Fact]
    public void ShotsDieOutOfTimeOutOfTheLevelOrLeftBehindTheShip() {
        HyperspaceShip ship = Play();
        ship.autoFire = false;
        Func<GameObject> fire = () => {
            GameObject shot = ship.weapon.Fire(ship.movement);
            // Every test shot is set to offset 180 before it flies.
            shot.GetComponent<Projectile>().movement.Offset = 180;
            return shot;
        };
        GameObject timed = fire();
        Until(() => !timed.activeSelf);
        // fired again, the pooled shot keeps the weapon's lifetime of 1 s
        Assert.Same(timed, fire());
        Game.Run(0.75f);
        Assert.True(timed.activeSelf);
        Game.Run(0.1f);
        Assert.False(timed.activeSelf);
        GameObject far = fire();
        // A shot moved to the track's total distance is deactivated within one frame.
        far.GetComponent<Projectile>().movement.Distance = HyperspaceManager.Singleton.TotalDistance;
        Game.Run(1 / 60f);
        Assert.False(far.activeSelf);

        WarpShip drone = Place<WarpShip>("drone", 15);
        // The drone's weapon delay is removed so it can fire at once. The -1 sends the shot
        // backwards, and the shot dies 10 to 12 behind the ship.
        drone.weapon.fireDelay = 0;
        Game.Run(1 / 60f);
        Projectile back = drone.weapon.Fire(drone.movement, -1).GetComponent<Projectile>();
        back.movement.Offset = 180;
        Until(() => !back.gameObject.activeSelf);
        Assert.InRange(back.movement.Distance - ship.Distance, -12, -10);
    }

    [Fact]
    public void KillsScoreTheirPointsCountedUpOnTheHudAndThreeInARowShowTheStreakUntilTwoSecondsPass() {
        HyperspaceShip ship = Play();
        GameManager gm = GameManager.Singleton;
        GameInterface hud = GameInterface.Singleton;
        // Each of three drones killed by autofire adds 10 points, raises the streak by one and
        // emotes "+10". The multi-kill label shows only on the third kill, and the buffer reads
        // "+10" after the first.
        for (int i = 1; i <= 3; i++) {
            WarpShip drone = Place<WarpShip>("drone", 14);
            Until(() => !drone.gameObject.activeSelf);
            Assert.Equal(10 * i, gm.CurrentScore);
            Assert.Equal(i, gm.KillStreak);
            Assert.True(Emoted("+10"));
            Assert.Equal(i == 3, Shown("multiKill"));
            if (i == 1) Assert.Equal("+10", hud.scoreBuffer.text);
        }
        ship.autoFire = false;
        Assert.Equal("3X", hud.multiKillLabel.text);
        // The score label counts up rather than jumping, so it reaches "30" only after 1.5 s, when
        // the buffer is empty.
        Assert.NotEqual("30", hud.scoreLabel.text);
        Game.Run(1.5f);
        Assert.Equal("30", hud.scoreLabel.text);
        Assert.Equal("", hud.scoreBuffer.text);
        // The streak survives 1.5 s after the last kill and is 0 once 2 s have passed.
        Assert.Equal(3, gm.KillStreak);
        Game.Run(0.5f);
        Assert.Equal(0, gm.KillStreak);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EveryTwentiethKillAndEveryThirtySecondsAliveInARunEarnAnAchievementWorthTen() {
        HyperspaceShip ship = Play();
        ship.ignoreDamage = true;
        GameManager gm = GameManager.Singleton;
        WarpShip drone = Place<WarpShip>("drone", 40);
        // Zero points on the drone leave the achievement as the only source of score.
        drone.points = 0;
        var achieved = new List<string>();
        EventManager.Achievement onAchievement = (text, points) => achieved.Add(text + " " + points);
        EventManager.OnAchievement += onAchievement;
        try {
            Action<int> kill = n => { for (int i = 0; i < n; i++) EventManager.TriggerWarpShipKilled(drone, ship); };
            // Nineteen kills, then five while the level is paused, which do not count, so no
            // achievement yet. The next kill is the twentieth and earns "20 kills!" worth 10.
            kill(19);
            gm.PauseLevel();
            kill(5);
            gm.ResumeLevel();
            Assert.Empty(achieved);
            kill(1);
            Assert.Equal(new[] { "20 kills! 10" }, achieved);
            Assert.Equal(10, gm.CurrentScore);
            Assert.Equal("20 kills!", GameInterface.Singleton.achievementTitle.text);
            Assert.Equal("+10", GameInterface.Singleton.achievementPoints.text);
            ship.autoFire = false;
            // No "seconds" achievement after 29 s, and "30 seconds!" after 31.5 s.
            Game.Run(29);
            Assert.DoesNotContain(achieved, a => a.Contains("seconds"));
            Game.Run(2.5f);
            Assert.Contains("30 seconds! 10", achieved);
        } finally {
            EventManager.OnAchievement -= onAchievement;
        }
    }

    [Fact]
    public void ACriticalHitBlinksTheEnemyAndDealsOneMorePointUnlessItsCountdownRuns() {
        HyperspaceShip ship = Play();
        ship.autoFire = false;
        Game.Run(1);
        WarpShip drone = Place<WarpShip>("drone", 40);
        drone.health = 6;
        // A critical chance of 1 makes the first hit of 1 cost 2 health, taking 6 to 4.
        drone.criticalHitProbability = 1;
        Renderer body = drone.GetComponent<Renderer>();
        Game.Run(0.2f);
        drone.TakeDamage(1, ship);
        Assert.Equal(4, drone.Health);
        Assert.True(Emoted("Critical hit!"));
        int blinks = 0;
        bool hurt = true;
        // Counts changes of the body material between a "hurt" one and any other over 50 frames.
        // At least six changes show the blinking.
        Frames(50, () => { if (hurt != body.material.name.StartsWith("hurt")) { hurt = !hurt; blinks++; } });
        Assert.True(blinks >= 6, blinks.ToString());
        // With the chance still 1, this hit costs only 1, taking 4 to 3.
        drone.TakeDamage(1, ship);
        Assert.Equal(3, drone.Health);
    }

    [Fact]
    public void KilledEnemiesDropLootByTheirNormalizedRates() {
        HyperspaceShip ship = Play();
        WarpShip template = Host.Objects().First(go => go.name == "drone" && go.transform.parent.name == "templates").GetComponent<WarpShip>();
        // The template's second drop is null and the rates are 1 and 3, so each kill drops loot
        // with probability 1/4. Forty kills should give about 10 loot items, accepted between 5
        // and 15.
        template.lootDrops = new[] { template.lootDrops[0], null };
        template.dropRates = new[] { 1f, 3f };
        // These edits are made on the template, so every clone placed afterwards gets them.
        template.nextDamageDelay = -1;
        // Each kill is a single hit of 9 damage.
        for (int i = 0; i < 40; i++) Place<WarpShip>("drone", 40).TakeDamage(9, ship);
        int drops = Host.Objects().Count(go => go.activeInHierarchy && go.name == "loot_coin(Clone)");
        Assert.InRange(drops, 5, 15);
        // Each loot item must come with exactly three coin objects.
        Assert.Equal(3 * drops, Host.Objects().Count(go => go.activeInHierarchy && go.name == "coin(Clone)"));
    }

    [Fact]
    public void ZoneEntsArePickedByTheirLikelihoodAtTheGameDifficulty() {
        Transform a = new GameObject("a").transform, b = new GameObject("b").transform;
        var zone = new Zone { ents = new[] { new Zone.ZoneEnt { prefab = a, p = 2 }, new Zone.ZoneEnt { prefab = b, p = 2, difficulty = 3 } } };
        bool centered, random;
        // Counts how many of 400 random picks return a.
        Func<int> picksOfA = () => Enumerable.Range(0, 400).Count(i => zone.RandomEnt(out centered, out random) == a);
        zone.NormalizeLiklihoods(1); // b weighs 2 / (|3 - 1| + 1)
        // At difficulty 1, b weighs 2/3 against a's 2, so a should win about 300 of 400 picks. At
        // difficulty 3, b's divisor is 1 and the weights tie, so a wins about 200.
        Assert.InRange(picksOfA(), 270, 330);
        zone.NormalizeLiklihoods(3);
        Assert.InRange(picksOfA(), 170, 230);
        // With every weight zero, RandomEnt returns null rather than picking one.
        zone.ents[0].p = zone.ents[1].p = 0;
        zone.NormalizeLiklihoods(3);
        Assert.Null(zone.RandomEnt(out centered, out random));
    }
}
