/*
 * Checks the game's small single-purpose components one at a time. Most tests build a bare object
 * with Build or Off, set its public fields and advance simulated time with Game.Run or single
 * Host.Step frames. They then assert positions, rotations, timers and trigger counts. Timers are
 * checked just before and just after their threshold, so a component that fires early or late
 * fails. A few tests start a real game with Play to reach components that exist only in the game
 * scene, and the last test calls TriangleWave's static functions directly.
 */
using System.Linq;
using Ixrorio;
using PathologicalGames;
using ProGrids2;
using UnityEngine;
using ValroVio;
using Xunit;

public class SmallScriptsTests : GameTest
{
    // An inactive object, so fields can be set before Awake and OnEnable, as a scene sets them.
    static T Off<T>(string name, Transform parent = null) where T : Component {
        GameObject go = Build.Obj(name, parent);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Passes when actual lies within the margin of expected, 0.05 by default, because
    /// frame-stepped values are not exact.
    /// </summary>
    static void Near(float expected, float actual, float within = 0.05f) {
        Assert.InRange(actual, expected - within, expected + within);
    }

    [Fact]
    public void JiggleItemBouncesAfterItsDelayAndPlaysItsTweenOutAndBack() {
        JiggleItem item = Off<JiggleItem>("coin");
        Animator anim = item.gameObject.AddComponent<Animator>();
        // The tween starts inactive so the test can see the jiggle switch it on.
        TweenScale glow = Build.Add<TweenScale>("glow", item.transform);
        glow.to = 2 * Vector3.one;
        glow.duration = 0.25f;
        glow.gameObject.SetActive(false);
        item.tweenSync = glow;
        item.autoStart = true;
        item.gameObject.SetActive(true);

        // At 0.45 seconds the delay has not passed: there are no triggers yet and the tween is
        // still off.
        Game.Run(0.45f);
        Assert.Empty(anim.triggers);
        Assert.False(glow.gameObject.activeSelf);
        Game.Run(0.25f);
        // By 0.7 seconds the animator has received Pressed then Release, and the tween is scaling
        // out toward 2.
        Assert.Equal(new[] { "Pressed", "Release" }, anim.triggers);
        Assert.True(glow.transform.localScale.x > 1.5f);
        // Half a second later the tween has played back, ending at scale one with its direction
        // reversed.
        Game.Run(0.5f);
        Assert.Equal(Vector3.one, glow.transform.localScale);
        Assert.Equal(AnimationOrTween.Direction.Reverse, glow.direction);
    }

    [Fact]
    public void JiggleItemLoopsEveryStartPlusLoopDelayUntilDeactivatedAndWaitsForACallWithoutAutoStart() {
        JiggleItem item = Off<JiggleItem>("coin");
        Animator anim = item.gameObject.AddComponent<Animator>();
        item.loop = true;
        item.gameObject.SetActive(true);
        // Without autoStart, enabling alone starts nothing.
        Game.Run(1);
        Assert.Empty(anim.triggers);

        item.Jiggle();
        // With loop set, the 2.1 seconds after Jiggle hold two jiggles of two triggers each, 4 in
        // all.
        Game.Run(2.1f);
        Assert.Equal(4, anim.triggers.Count);
        item.gameObject.SetActive(false);
        // Calling Jiggle while inactive and then re-enabling must not restart the loop, so the
        // count stays at 4.
        item.Jiggle();
        Game.Run(2);
        item.gameObject.SetActive(true);
        Game.Run(1);
        Assert.Equal(4, anim.triggers.Count);
    }

    [Fact]
    public void RotatableObjectSpinsAtItsRatePlusAddedDegrees() {
        RotatableObject spinner = Build.Add<RotatableObject>("planet");
        // The rate is in degrees per second, so one second turns about 90.
        spinner.angleY = 90;
        Game.Run(1);
        Near(90, spinner.transform.rotation.eulerAngles.y, 2);
        // Added degrees come on top of the rate: 90 + 45 + 1.5 for one frame ≈ 136.5, checked as
        // 137 within 2.
        spinner.AddDegrees(new Vector3(0, 45, 0));
        Host.Step(1 / 60f);
        Near(137, spinner.transform.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void RotatableObjectLeavesTheRotationAloneWithNoRate() {
        RotatableObject still = Build.Add<RotatableObject>("still");
        still.transform.rotation = Quaternion.Euler(0, 30, 0);
        // With no rate set, the added degrees change nothing, and the yaw stays at 30.
        still.AddDegrees(new Vector3(10, 0, 0));
        Game.Run(0.5f);
        Assert.Equal(Quaternion.Euler(0, 30, 0), still.transform.rotation);
    }

    [Fact]
    public void ScreenAspectRatioFOVWidensTheViewOnScreensNarrowerThanItsReference() {
        // The expected values keep the horizontal extent of a 60° view at 16:9: tan 30° × 16/9 ≈
        // 1.026; at 4:3, 1.026 ÷ 1.333 ≈ 0.770, and 2 × atan 0.770 ≈ 75.18°.
        Host.SetScreen(1024, 768);
        Near(75.18f, Build.Add<ScreenAspectRatioFOV>("cam").camera.fieldOfView, 0.01f);
        // For portrait 720 × 1280, 1.026 ÷ 0.5625 ≈ 1.825, giving 2 × atan ≈ 122.6°.
        Host.SetScreen(720, 1280);
        Near(122.6f, Build.Add<ScreenAspectRatioFOV>("cam").camera.fieldOfView, 0.05f);
        // At the 16:9 reference itself the view stays at 60°.
        Host.SetScreen(1280, 720);
        Near(60, Build.Add<ScreenAspectRatioFOV>("cam").camera.fieldOfView, 0.01f);
    }

    [Fact]
    public void ScreenAspectRatioFOVNarrowsTheViewOnWiderScreensWhenNotLimitedToScalingDown() {
        Host.SetScreen(2560, 1080);
        // Turning onlyScaleDown off lets the component change the view on screens wider than the
        // reference, at the given scaleRate.
        ScreenAspectRatioFOV free = Off<ScreenAspectRatioFOV>("cam");
        free.onlyScaleDown = false;
        free.scaleRate = 2;
        free.gameObject.SetActive(true);
        Host.SetScreen(1280, 720);
        Near(81.79f, free.camera.fieldOfView, 0.01f);
    }

    [Fact]
    public void PGExtensionsFindTransformsSumAxesAndTellWhatACameraSees() {
        Transform a = Build.Obj("a").transform, b = Build.Obj("b").transform;
        Assert.True(new[] { a, b }.Contains(b));
        Assert.False(new[] { a }.Contains(b));
        // A vector's components sum to 1 + 2 + 3 = 6.
        Assert.Equal(6f, new Vector3(1, 2, 3).Sum());

        Camera cam = Build.Add<Camera>("cam");
        // A default Unity camera at the origin looks along +z with a 60° vertical view, so at
        // distance 10 it reaches about 5.77 up: y 6 is outside, and so is anything behind the
        // camera.
        Assert.True(cam.InFrustum(new Vector3(0, 0, 10)));
        Assert.False(cam.InFrustum(new Vector3(0, 6, 10)));
        Assert.False(cam.InFrustum(new Vector3(0, 0, -10)));
    }

    [Fact]
    public void RotateToMatchRollsToTheTargetsZAngleLessNinetyDegrees() {
        Transform needle = Build.Obj("needle").transform;
        needle.rotation = Quaternion.Euler(40, 0, 120);
        // The arrow copies the target's roll less 90°, so 120 becomes 30, and the target's pitch
        // of 40 is not copied.
        Build.Add<RotateToMatch>("arrow").target = needle;
        Host.Step(1 / 60f);
        Assert.Equal(Quaternion.Euler(0, 0, 30), Game.Find("arrow").transform.rotation);
        // 200 becomes 110, so the offset also holds past 180.
        needle.rotation = Quaternion.Euler(0, 0, 200);
        Host.Step(1 / 60f);
        Assert.Equal(Quaternion.Euler(0, 0, 110), Game.Find("arrow").transform.rotation);
    }

    [Fact]
    public void TargetFrameRateTurnsVSyncOffAndAppliesTheTargetAlsoWhenChanged() {
        QualitySettings.vSyncCount = 1;
        TargetFrameRate rate = Build.Add<TargetFrameRate>("rate");
        // Set before the first frame, when the component applies it.
        rate.target = 30;
        Host.Step(1 / 60f);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(30, Application.targetFrameRate);
        // A later change is picked up on the next frame.
        rate.target = 60;
        Host.Step(1 / 60f);
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void LoadRenderSettingsAppliesItsFieldsWhenEnabledAndTakesTheLiveOnesWhenDisabled() {
        // Fields set while the object is inactive are pushed into RenderSettings when it is
        // enabled.
        LoadRenderSettings s = Off<LoadRenderSettings>("render");
        s.fog = true;
        s.fogColor = Color.black;
        s.fogDensity = 0.05f;
        s.fogEndDistance = 300;
        s.ambientLight = Color.white;
        s.flareStrength = 0.5f;
        s.gameObject.SetActive(true);
        Assert.True(RenderSettings.fog);
        Assert.Equal(Color.black, RenderSettings.fogColor);
        Assert.Equal(0.05f, RenderSettings.fogDensity);
        Assert.Equal(300f, RenderSettings.fogEndDistance);
        Assert.Equal(Color.white, RenderSettings.ambientLight);
        Assert.Equal(0.5f, RenderSettings.flareStrength);

        // Disabling copies the live settings back into the fields, so the 0.2 set directly on
        // RenderSettings ends up in the component.
        RenderSettings.fogDensity = 0.2f;
        s.gameObject.SetActive(false);
        Assert.Equal(0.2f, s.fogDensity);
    }

    [Fact]
    public void TiltTransformTurnsWithTheDeviceUpToItsLimitAndRecentresWhenHeldStill() {
        GameObject cam = Build.Obj("camera");
        // The camera starts yawed 90° so the test can check that the tilt is applied on top of
        // that rotation and does not replace it.
        cam.transform.rotation = Quaternion.Euler(0, 90, 0);
        TiltTransform tilt = cam.AddComponent<TiltTransform>();
        // Full sideways acceleration turns the yaw toward its limit, which the test expects to lie
        // between 9 and 10 degrees after three seconds.
        Host.SetAcceleration(new Vector3(1, 0, 0));
        Game.Run(3);
        Assert.InRange(tilt.CurrentTilt.eulerAngles.y, 9, 10);
        Assert.Equal(Quaternion.Euler(0, 90, 0) * tilt.CurrentTilt, cam.transform.rotation);
        // With no acceleration, six seconds bring the camera back to its start rotation, to within
        // a dot product of 0.99999.
        Host.SetAcceleration(Vector3.zero);
        Game.Run(6);
        Assert.True(Quaternion.Dot(Quaternion.Euler(0, 90, 0), cam.transform.rotation) > 0.99999f);
    }

    [Fact]
    public void TiltTransformPitchesOnForwardTiltAndOnlyReportsTheTiltWhenNotAppliedDirectly() {
        TiltTransform tilt = Build.Add<TiltTransform>("camera");
        tilt.applyDirectly = false;
        // Acceleration along y pitches the view by a few degrees in half a second with no yaw;
        // with applyDirectly off, only CurrentTilt changes and the transform stays untouched.
        Host.SetAcceleration(new Vector3(0, 0.5f, 0));
        Game.Run(0.5f);
        Assert.InRange(tilt.CurrentTilt.eulerAngles.x, 1, 5);
        Near(0, tilt.CurrentTilt.eulerAngles.y, 0.01f);
        Assert.Equal(Quaternion.identity, tilt.transform.rotation);
    }

    [Fact]
    public void ScrollingUVsScrollsItsOwnMaterialAndWrapsTheOffset() {
        GameObject band = Build.Obj("band");
        // The renderer starts with this shared material, which must not move because the component
        // scrolls its own material.
        Material shared = new Material("band");
        band.AddComponent<MeshRenderer>().sharedMaterial = shared;
        band.AddComponent<ScrollingUVs>().uvAnimationRate = new Vector2(0.75f, -0.75f);
        Game.Run(1);
        Assert.Equal(Vector2.zero, shared.GetTextureOffset("_MainTex"));
        // Two seconds at 0.75 per second give 1.5 and −1.5; wrapping brings these to 0.5 and −0.5,
        // keeping the sign.
        Game.Run(1);
        Vector2 offset = band.renderer.sharedMaterial.GetTextureOffset("_MainTex");
        Near(0.5f, offset.x, 0.03f);
        Near(-0.5f, offset.y, 0.03f);
    }

    [Fact]
    public void ScrollingUVsHoldsStillWhileItsRendererIsOff() {
        MeshRenderer r = Build.Add<MeshRenderer>("band");
        r.sharedMaterial = new Material("band");
        // Only the texture name is set, and the default rate brings x to 0.5 in the first half
        // second.
        r.gameObject.AddComponent<ScrollingUVs>().textureName = "_Glow";
        Game.Run(0.5f);
        // With the renderer disabled, the next half second adds nothing.
        r.enabled = false;
        Game.Run(0.5f);
        Near(0.5f, r.sharedMaterial.GetTextureOffset("_Glow").x, 0.02f);
    }

    [Fact]
    public void RestartTrailClearsTheTrailWhileOffAndDrawsAgainShortlyAfterReenabled() {
        RestartTrail restart = Build.Add<RestartTrail>("shot");
        TrailRenderer trail = restart.GetComponent<TrailRenderer>();
        restart.gameObject.SetActive(false);
        // Deactivating sets the trail time to −5.
        Assert.Equal(-5f, trail.time);
        restart.gameObject.SetActive(true);
        // Just after re-enabling, the time is still −5; within another 0.05 seconds it is back to
        // 5.
        Host.Step(0.01f);
        Assert.Equal(-5f, trail.time);
        Game.Run(0.05f);
        Assert.Equal(5f, trail.time);
    }

    [Fact]
    public void DisableAfterTimeSwitchesItsObjectOffAfterItsLifetime() {
        DisableAfterTime d = Off<DisableAfterTime>("flash");
        d.lifetime = 1;
        d.gameObject.SetActive(true);
        // Checks both sides of the one-second lifetime.
        Game.Run(0.9f);
        Assert.True(d.gameObject.activeSelf);
        Game.Run(0.2f);
        Assert.False(d.gameObject.activeSelf);
    }

    [Fact]
    public void DisableAfterTimeStartsOverOnEachEnableSoAnEarlierTimerCannotCutItShort() {
        DisableAfterTime d = Off<DisableAfterTime>("flash");
        d.lifetime = 1;
        d.gameObject.SetActive(true);
        Game.Run(0.5f);
        // Re-enabling halfway starts the timer over: 0.8 seconds later, 1.3 after the first
        // enable, the object is still on, and it goes off within 1.1 seconds of the re-enable.
        d.gameObject.SetActive(false);
        d.gameObject.SetActive(true);
        Game.Run(0.8f);
        Assert.True(d.gameObject.activeSelf);
        Game.Run(0.3f);
        Assert.False(d.gameObject.activeSelf);
    }

    [Fact]
    public void MatchParentLabelShowsItsParentLabelsTextAndFollowsIt() {
        UILabel score = Build.Label("score", null, "120");
        // Adding MatchParentLabel gives the child a UILabel, which copies the parent label's text
        // at once and again on later frames.
        UILabel shadow = Build.Obj("shadow", score.transform).AddComponent<MatchParentLabel>().GetComponent<UILabel>();
        Assert.Equal("120", shadow.text);
        score.text = "130";
        Host.Step(1 / 60f);
        Assert.Equal("130", shadow.text);

        // Under a parent without a UILabel, the label keeps whatever text it is given.
        UILabel alone = Build.Add<MatchParentLabel>("alone", Build.Obj("plain").transform).GetComponent<UILabel>();
        alone.text = "own";
        Host.Step(1 / 60f);
        Assert.Equal("own", alone.text);
    }

    [Fact]
    public void UnscaledTimeParticleRunsItsParticlesOnRealTimeOnlyWhileTheGameIsPaused() {
        UnscaledTimeParticle p = Build.Add<UnscaledTimeParticle>("sparkle");
        ParticleSystem ps = p.gameObject.AddComponent<ParticleSystem>();
        // With time stopped, the particle time advances by real time; once time runs again the
        // component leaves it, so it stays at 0.5.
        Time.timeScale = 0;
        Game.Run(0.5f);
        Near(0.5f, ps.time, 0.02f);
        Time.timeScale = 1;
        Game.Run(0.5f);
        Near(0.5f, ps.time, 0.02f);
    }

    [Fact]
    public void SimplePhysicsLaunchesUpAndOutFallsHidesAfterItsLifetimeAndRelaunchesWhenEnabled() {
        // The parent sits at y 10 while the checks use local positions, so the flight is measured
        // relative to the parent.
        Transform wreck = Build.Obj("wreck", null, new Vector3(0, 10, 0)).transform;
        SimplePhysics bit = Off<SimplePhysics>("bit", wreck);
        bit.transform.localPosition = new Vector3(1, 0, 0);
        bit.mass = 1;
        bit.gravity = new Vector3(0, -10, 0);
        bit.lifetime = 1;
        bit.hide = true;
        // The expected values match a launch at 5 units per second outward and 10 up under gravity
        // 10: x = 1 + 5 × 0.5 = 3.5, y = 10 × 0.5 − 5 × 0.5² = 3.75.
        bit.gameObject.SetActive(true);
        Game.Run(0.5f);
        Near(3.5f, bit.transform.localPosition.x, 0.1f);
        Near(3.75f, bit.transform.localPosition.y, 0.15f);
        Assert.NotEqual(Quaternion.identity, bit.transform.localRotation);
        // Past the one-second lifetime, hide switches the object off.
        Game.Run(0.6f);
        Assert.False(bit.gameObject.activeSelf);
        // Re-enabling restores the start pose and launches again, so the object rises on the first
        // frame.
        bit.gameObject.SetActive(true);
        Assert.Equal(new Vector3(1, 0, 0), bit.transform.localPosition);
        Assert.Equal(Quaternion.identity, bit.transform.localRotation);
        Host.Step(1 / 60f);
        Assert.True(bit.transform.localPosition.y > 0);
    }

    [Fact]
    public void SimplePhysicsWaitsForBeginWhenToldStopsTheAnimatorStaysAboveMinHeightAndFliesOnWithoutHide() {
        SimplePhysics bit = Off<SimplePhysics>("bit");
        Animator anim = bit.gameObject.AddComponent<Animator>();
        // With startOnEnable off, the object stays still until BeginSimulation, and
        // disableAnimator makes that call switch off the Animator.
        bit.startOnEnable = false;
        bit.disableAnimator = true;
        bit.lift = 0;
        bit.minHeight = -1;
        bit.lifetime = 0.5f;
        bit.gameObject.SetActive(true);
        Game.Run(0.5f);
        Assert.Equal(Vector3.zero, bit.transform.position);
        Assert.True(anim.enabled);
        bit.BeginSimulation();
        Assert.False(anim.enabled);
        // With no lift it falls and stops at minHeight −1, and without hide it stays active past
        // its 0.5-second lifetime.
        Game.Run(2);
        Assert.Equal(-1f, bit.transform.position.y);
        Assert.True(bit.gameObject.activeSelf);
    }

    [Fact]
    public void AnimationEffectsSpawnPooledEffectsAtOrOnTheBoundNodeForTwoSeconds() {
        // Spawned effects come from the effects pool, which must exist first.
        PoolManager.Pools.Create("effects");
        GameObject spark = Build.Prefab("spark");
        GameObject boss = Build.Obj("boss");
        AnimationEffects fx = boss.AddComponent<AnimationEffects>();
        Transform jaw = Build.Obj("jaw", boss.transform, new Vector3(0, 2, 0)).transform;
        jaw.localRotation = Quaternion.Euler(0, 0, 45);
        fx.nodes.Add(Build.Obj("tail", boss.transform).transform);
        fx.nodes.Add(jaw);

        // The messages are sent by name through SendMessage; node 1 is the jaw at y 2, rolled 45°.
        boss.SendMessage("bindNode", 1);
        boss.SendMessage("positionEffect", spark);
        boss.SendMessage("parentEffect", spark);
        // Moving the jaw after spawning tells the two effects apart: the positioned one keeps the
        // jaw's old pose and the parented one follows.
        jaw.position = new Vector3(5, 5, 5);
        Transform[] spawned = Host.Objects().Where(g => g.name == "spark(Clone)").Select(g => g.transform).ToArray();
        Assert.Equal(2, spawned.Length);
        // The two spawns are told apart by parent, so their order does not matter.
        Transform loose = spawned[0].parent == jaw ? spawned[1] : spawned[0], held = spawned[0].parent == jaw ? spawned[0] : spawned[1];
        Assert.Null(loose.parent);
        Assert.Equal(new Vector3(0, 2, 0), loose.position);
        Assert.Equal(Quaternion.Euler(0, 0, 45), loose.rotation);
        Assert.Equal(jaw.position, held.position);

        // Both effects stay active until just under two seconds and are gone by 2.1.
        Game.Run(1.9f);
        Assert.True(loose.gameObject.activeSelf && held.gameObject.activeSelf);
        Game.Run(0.2f);
        Assert.False(loose.gameObject.activeSelf || held.gameObject.activeSelf);
    }

    [Fact]
    public void AnimationEffectsSpawnNothingBeforeANodeIsBoundAndKeepTheLastNodeOnABadIndex() {
        PoolManager.Pools.Create("effects");
        GameObject spark = Build.Prefab("spark");
        AnimationEffects fx = Build.Add<AnimationEffects>("boss");
        Transform jaw = Build.Obj("jaw", fx.transform, new Vector3(0, 2, 0)).transform;
        fx.nodes.Add(jaw);
        // No node is bound yet, so nothing spawns.
        fx.positionEffect(spark);
        Assert.Null(Game.Find("spark(Clone)"));

        // Index 0 binds the jaw; 1 and −1 are out of range for a single node and leave it bound.
        fx.bindNode(0);
        fx.bindNode(1);
        fx.bindNode(-1);
        fx.positionEffect(spark);
        Assert.Equal(new Vector3(0, 2, 0), Game.Find("spark(Clone)").transform.position);
    }

    [Fact]
    public void LookAtPlayerKeepsEachEnemysEyeOnTheShip() {
        Play();
        Game.Run(3.5f);
        // Collects every active eye once enemies have had 3.5 seconds to appear, steps one frame
        // and then compares each eye with the exact look rotation toward the ship.
        Transform[] eyes = Host.Objects().Where(g => g.name == "eye" && g.activeInHierarchy).Select(g => g.transform).ToArray();
        Host.Step(1 / 60f);
        Vector3 ship = HyperspaceShip.Singleton.transform.position;
        Assert.NotEmpty(eyes);
        // The check skips eyes switched off during that extra frame.
        foreach (Transform eye in eyes.Where(e => e.gameObject.activeInHierarchy))
            Assert.Equal(Quaternion.LookRotation(ship - eye.position), eye.rotation);
    }

    [Fact]
    public void SplineLineRendererTracesTheTunnelAheadOfTheShipAtItsDepthAndAngle() {
        Play();
        Game.Run(3.5f);
        SplineLineRenderer line = HyperspaceShip.Singleton.targetLine;
        // The line is read after the game ends and two more seconds pass, so the check covers its
        // final layout.
        Until(() => GameManager.Singleton.State == GameManager.GameState.Ended);
        Game.Run(2);
        Vector3[] points = line.GetComponent<LineRenderer>().positions;
        Assert.Equal(10, points.Length);
        for (int i = 0; i < points.Length; i++) {
            Vector3 pos;
            Quaternion rot;
            // Point i sits 2 units further along the tunnel than startDistance, pushed out by
            // depth at the offset angle around the tunnel's local z axis.
            HyperspaceManager.Singleton.InterpolateByDistance(line.startDistance + 2 * i, out pos, out rot);
            float rad = line.offset * Mathf.Deg2Rad;
            Assert.True(Vector3.Distance(pos + line.depth * (rot * new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0)), points[i]) < 0.001f);
        }
    }

    [Fact]
    public void TriangleWaveRisesAndFallsOncePerUnitAndItsSmoothedFormEasesAtTheEnds() {
        // The wave rises linearly from 0 at 0 to 1 at 0.5, and it repeats, so 0.3 and 2.3 agree to
        // five places.
        Assert.Equal(0f, TriangleWave.ValueAt(0));
        Assert.Equal(0.5f, TriangleWave.ValueAt(0.25f));
        Assert.Equal(1f, TriangleWave.ValueAt(0.5f));
        Assert.Equal(TriangleWave.ValueAt(0.3f), TriangleWave.ValueAt(2.3f), 5);
        // The smoothed form applies 3t² − 2t³ to the triangle value: at 0.125 the triangle gives
        // 0.25, and 0.1875 − 0.03125 = 0.15625.
        Assert.Equal(0.15625f, TriangleWave.SmoothTriangleWave(0.125f));
        Assert.Equal(0.5f, TriangleWave.SmoothTriangleWave(0.25f));
        Assert.Equal(1f, TriangleWave.SmoothTriangleWave(0.5f));
    }
}
