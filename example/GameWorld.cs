// The GameMenu scene's game: tunnels whose zones spawn every kind of ent, the player ship, the follow camera, the HUD and the pre-game screen.
using System.Collections.Generic;
using Ixrorio;
using UnityEngine;
using ValroVio;
using Zone = Ixrorio.HyperspaceGenerator.Zone;

public static class GameWorld
{
    // This scene's prefabs: kept inactive in the scene (as the tunnels are), so they may refer to the ship.
    static Transform templates;
    /// <summary>
    /// Ship sets this field and Shot reads it, so the ship must exist before Ents builds the enemy
    /// shots.
    /// </summary>
    static HyperspaceMovement shipMovement;
    static Material hurt;
    /// <summary>
    /// The effect and HUD templates are filled by Effects, except killCoin, which Ents makes first
    /// because Enemy hands it out as each enemy's collection prefab.
    /// </summary>
    static GameObject spark, boom, boomSide, muzzle, tell, hudText, sparkle, icon, killCoin, zoneStart, endRing;
    static GameObject enemyShot, homingShot, coin;
    /// <summary>
    /// Ents fills this before its first Enemy call, because Enemy reads loot[0] to loot[3].
    /// </summary>
    static Transform[] loot;
    static Transform drone, heavy, asteroid, barrel, rock, wave, wall, snake, octopus, boss, gates, hoop;

    /// <summary>
    /// The order of steps here matters. Effects comes before Ship because Gun and Ent read muzzle,
    /// spark, boom and hudText. Ship comes before FollowCamera and before the enemy shots.
    /// FollowCamera comes before Hud, which needs the camera. Ents comes before Tunnels, which
    /// place the ent templates in zones.
    /// </summary>
    public static void BuildScene() {
        Roster.ShipManagerPrefab();
        templates = Build.Obj("templates").transform;
        templates.gameObject.SetActive(false);
        hurt = Roster.Mat("hurt");

        GameObject settings = Build.Obj("settings");
        settings.AddComponent<TargetFrameRate>();
        LoadRenderSettings rs = settings.AddComponent<LoadRenderSettings>();
        rs.fog = true;
        rs.fogColor = new Color(0.1f, 0f, 0.2f);
        rs.fogMode = FogMode.Linear;
        rs.fogStartDistance = 50;
        rs.fogEndDistance = 250;
        rs.ambientLight = Color.white;
        rs.skybox = Roster.Mat("stars");
        Build.Add<ObjectPreloader>("ObjectPreloader");

        Effects();
        HyperspaceShip ship = Ship();
        Camera main = FollowCamera(ship);
        Hud(main);
        PreGame();
        Ents();
        Tunnels();
        // The templates' ents live in pools: GameEnt.RestartAll leaves them to their pools.
        foreach (GameEnt e in templates.GetComponentsInChildren<GameEnt>(true)) e.preallocated = true;
    }

    /// <summary>
    /// Each template is parented under the inactive templates root, so it stays out of the active
    /// scene.
    /// </summary>
    static GameObject Template(string name) { return Build.Obj(name, templates); }

    /// <summary>
    /// The clip carries only a name.
    /// </summary>
    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    static GameObject EffectTemplate(string name, float lifetime) {
        GameObject go = Roster.Effect(Template(name));
        // A lifetime of 0 adds no DisableAfterTime, as for the "tell" effect.
        if (lifetime > 0) go.AddComponent<DisableAfterTime>().lifetime = lifetime;
        return go;
    }

    // A tween the HUD plays itself: a slide in (TweenPosition) or a pulse (TweenScale).
    static W Tween<W>(W w, bool slide) where W : Component {
        UITweener tw;
        if (slide) {
            TweenPosition tp = w.gameObject.AddComponent<TweenPosition>();
            // The slide ends at the widget's current local position, so the widget must already be
            // placed when Tween is called.
            tp.to = w.transform.localPosition;
            // The slide starts 400 units above that end point. The objects here are created at
            // local position zero, so they slide from y 400 down to 0.
            tp.from = tp.to + new Vector3(0, 400, 0);
            tw = tp;
        } else {
            TweenScale ts = w.gameObject.AddComponent<TweenScale>();
            // The pulse starts at 1.5 times the normal size.
            ts.from = 1.5f * Vector3.one;
            tw = ts;
        }
        tw.duration = 0.25f;
        // The tween is left disabled, so nothing moves until it is enabled.
        tw.enabled = false;
        return w;
    }

    static void Effects() {
        spark = EffectTemplate("spark", 0.5f);
        boom = EffectTemplate("boom", 1.5f);
        for (int i = 0; i < 3; i++) {
            // Three debris pieces sit on the unit circle at 0, 120 and 240 degrees about z. For
            // example, i = 1 turns up into about (-0.87, -0.5, 0).
            SimplePhysics debris = Build.Obj("debris" + i, boom.transform, Quaternion.Euler(0, 0, 120 * i) * Vector3.up).AddComponent<SimplePhysics>();
            debris.lift = 2;
            debris.mass = 1;
            debris.lifetime = 1.5f;
            debris.velocityRandRange = Vector3.one;
        }
        boomSide = EffectTemplate("boomSide", 1.5f);
        muzzle = EffectTemplate("muzzle", 0.2f);
        tell = EffectTemplate("tell", 0);
        sparkle = EffectTemplate("sparkle", 0.5f);
        hudText = Template("hudText");
        hudText.AddComponent<HUDText>();
        hudText.AddComponent<UIFollowTarget>();
        // Tween returns the renderer it was given, so the icon template carries a MeshRenderer and
        // a pulse TweenScale.
        icon = Tween(Template("icon").AddComponent<MeshRenderer>(), false).gameObject;
        zoneStart = Template("zoneStart");
        zoneStart.AddComponent<ZoneStart>();
        endRing = Template("endRing");
        endRing.AddComponent<MeshRenderer>().sharedMaterial = Roster.Mat("ring");
    }

    static Weapon Gun(GameObject owner, string name, GameObject shot, float delay) {
        Weapon w = Roster.MakeWeapon(Build.Obj(name, owner.transform), shot);
        w.fireDelay = delay;
        // The owner's collider must exist before Gun is called. Ship adds its SphereCollider
        // first, and Enemy and the octopus arms get theirs from Body.
        w.owner = owner.GetComponent<Collider>();
        w.spawnEffect = muzzle;
        w.spawnClip = Clip("shoot");
        return w;
    }

    // A shot fired at the player: it flies back down the tunnel and dies once left behind the ship.
    static GameObject Shot(string name, Projectile.Movement kind, float speed, int damage) {
        // Negative speeds send these shots toward the player, for example -40 for enemyShot.
        Projectile p = Roster.MakeShot(Template(name), kind, speed);
        p.damage = damage;
        // The shots aim at the ship's movement, which is null if Ship has not run yet.
        p.GetComponent<HyperspaceMovement>().target = shipMovement;
        return p.gameObject;
    }

    static void Ent(GameEnt e) {
        e.damageMaterial = hurt;
        e.damagePrefab = spark;
        e.destroyedPrefab = boom.transform;
        e.sideDestroyedPrefab = boomSide.transform;
        e.deathClip = Clip("death");
        e.damageClip = Clip("hit");
        e.collisionClip = Clip("bump");
        e.emotePrefab = hudText;
    }

    /// <summary>
    /// Every ent body gets a sphere collider, optionally as a trigger, and a HyperspaceMovement set
    /// from the depth, speed and range given.
    /// </summary>
    static HyperspaceMovement Body(GameObject go, float radius, bool trigger, float depth, float speed, float moveRange) {
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.radius = radius;
        c.isTrigger = trigger;
        // A renderer is added only when neither the object nor its children have one. Its material
        // is named after the object, so "drone" gets Roster.Mat("drone"). A pickup already has a
        // renderer on its "model" child, so it gets none here.
        if (go.GetComponentInChildren<Renderer>() == null)
            go.AddComponent<MeshRenderer>().sharedMaterial = Roster.Mat(go.name);
        HyperspaceMovement m = go.AddComponent<HyperspaceMovement>();
        m.startDepth = depth;
        m.speed = speed;
        m.moveRange = moveRange;
        return m;
    }

    static TE Enemy<TE>(GameObject go, WarpShip.Subtype subtype, int health, int points, float speed, float depth, float radius) where TE : WarpShip {
        // Every enemy gets a solid (non-trigger) body with a move range of 45 that follows its
        // target for 2 seconds. Callers then change follow settings as needed.
        HyperspaceMovement m = Body(go, radius, false, depth, speed, 45);
        m.followTarget = true;
        m.followDuration = 2;
        TE e = go.AddComponent<TE>();
        Ent(e);
        e.subtype = subtype;
        e.health = health;
        e.points = points;
        e.anim = go.AddComponent<Animator>();
        e.damageHudTextPrefab = hudText;
        e.scoreHudTextPrefab = hudText;
        e.shootTellPrefab = tell;
        e.collectionPrefab = killCoin;
        e.stunnedEffect = Build.Obj("stunned", go.transform).transform;
        e.shieldEffect = Build.Obj("shield", go.transform).transform;
        e.crosshair = Build.Obj("crosshair", go.transform).transform;
        e.crosshair.gameObject.SetActive(false);
        // The loot entries pair with dropRates by index: coin 4, energy 4, powerup 1, weapon 1,
        // and the null entry 2, for a total of 12.
        e.lootDrops = new[] { loot[0], loot[1], loot[2], loot[3], null };
        e.dropRates = new[] { 4f, 4f, 1f, 1f, 2f };
        Build.Obj("eye", go.transform, Vector3.up).AddComponent<LookAtPlayer>();
        return e;
    }

    static T2 Pickup<T2>(string name) where T2 : Collection {
        GameObject go = Template(name);
        GameObject model = Build.Obj("model", go.transform);
        model.AddComponent<MeshRenderer>().sharedMaterial = Roster.Mat(name);
        model.AddComponent<RotatableObject>().angleY = 180;
        // Pickups are stationary trigger bodies with radius 1.2, depth 8, speed 0 and move range
        // 0.
        Body(go, 1.2f, true, 8, 0, 0);
        T2 p = go.AddComponent<T2>();
        p.damageOnImpact = false;
        p.nextDamageDelay = float.MaxValue; // shots pass pickups by without destroying them
        p.emotePrefab = hudText;
        p.collectEffectPrefab = sparkle;
        p.collectedPrefab = icon;
        p.collectionClip = Clip("collect");
        return p;
    }

    /// <summary>
    /// Each loot template is named after its pickup, for example "loot_coin". It does not move, and
    /// it holds the pickup template and an amount.
    /// </summary>
    static Transform Loot(Collection pickup, int amount) {
        GameObject go = Template("loot_" + pickup.name);
        HyperspaceMovement m = go.AddComponent<HyperspaceMovement>();
        m.moveRange = 0;
        m.speed = 0;
        LootDrop l = go.AddComponent<LootDrop>();
        l.prefab = pickup.transform;
        l.amount = amount;
        return go.transform;
    }

    static HyperspaceShip Ship() {
        GameObject go = Build.Obj("ship");
        go.AddComponent<SphereCollider>().radius = 1.5f;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        HyperspaceMovement m = go.AddComponent<HyperspaceMovement>();
        m.speed = 25;
        m.moveRange = 1; // waits for the start of the game
        m.faceForward = true;
        m.startDepth = 8;
        shipMovement = m;
        HyperspaceShip s = go.AddComponent<HyperspaceShip>();
        Ent(s);
        s.health = 12;
        s.nextDamageDelay = 1; // a moment of mercy after each hit
        s.anim = go.AddComponent<Animator>();
        s.shipAnchor = Build.Obj("shipAnchor", go.transform).transform;
        // The main gun fires straight shots at speed 80, at most once every 0.25 s.
        s.weapon = Gun(go, "gun", Roster.MakeShot(Template("shot"), Projectile.Movement.Straight, 80).gameObject, 0.25f);
        GameObject big = Roster.MakeShot(Template("superShot"), Projectile.Movement.Straight, 60).gameObject;
        // The super weapon has no fire delay and needs no energy per shot. It fires 12 shots at
        // once across a 330-degree shotsAngle, each doing 3 damage for 1.5 s.
        s.superWeapon = Gun(go, "superWeapon", big, 0);
        s.superWeapon.shotsPerFire = 12;
        s.superWeapon.shotsAngle = 330;
        s.superWeapon.shotEnergyRequired = 0;
        s.superWeapon.damage = 3;
        s.superWeapon.lifetime = 1.5f;
        s.shieldEffect = Build.Obj("shieldEffect", go.transform);

        GameObject mg = Build.Obj("magnet", go.transform);
        SphereCollider mc = mg.AddComponent<SphereCollider>();
        mc.radius = 8;
        mc.isTrigger = true;
        Rigidbody mrb = mg.AddComponent<Rigidbody>(); // its own body, so the ship doesn't get the magnet's touches
        mrb.isKinematic = true;
        mrb.useGravity = false;
        s.magnet = mg.AddComponent<Magnet>();

        GameObject sk = Build.Obj("sidekick");
        sk.AddComponent<MeshRenderer>().sharedMaterial = Roster.Mat("sidekick");
        Sidekick side = sk.AddComponent<Sidekick>();
        // The sidekick is not a child of the ship. It follows an anchor that is, placed 3 right, 1
        // up and 1 back in the ship's local space.
        side.followAnchor = Build.Obj("sidekickAnchor", go.transform, new Vector3(3, 1, -1)).transform;
        side.followMovement = m;
        side.attackTrail = sk.AddComponent<LineRenderer>();
        side.attackEffectPrefab = EffectTemplate("zap", 0.3f).transform;
        side.impactEffectPrefab = spark.transform;
        s.sidekick = side;

        GameObject line = Build.Obj("targetLine");
        line.AddComponent<LineRenderer>();
        SplineLineRenderer sl = line.AddComponent<SplineLineRenderer>();
        sl.stepDistance = 2;
        sl.totalDistance = 20;
        s.targetLine = sl;

        AnimationEffects fx = go.AddComponent<AnimationEffects>();
        // The effect nodes are the ship's anchor and the gun, so Ship must build the weapon before
        // this point.
        fx.nodes = new List<Transform> { s.shipAnchor, s.weapon.transform };
        fx.poolEffects = new List<GameObject> { Roster.Splash.gameObject, muzzle, spark };
        return s;
    }

    static Camera FollowCamera(HyperspaceShip ship) {
        GameObject go = Build.Obj("mainCamera", null, new Vector3(-12, 0, -4));
        go.tag = "MainCamera";
        // The camera starts at (-12, 0, -4), looking along +x with +z as up. That is the axis
        // along which the start tunnel's control points run.
        go.transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.forward);
        Camera c = go.AddComponent<Camera>();
        go.AddComponent<ScreenAspectRatioFOV>();
        go.AddComponent<TiltTransform>().applyDirectly = false; // the follow camera applies the tilt
        GameFollowCamera f = go.AddComponent<GameFollowCamera>();
        // The camera follows an anchor held 4 up and 12 behind in the ship's local frame.
        f.target = Build.Obj("cameraAnchor", ship.transform, new Vector3(0, 4, -12)).transform;
        f.speed = 8;
        f.startSpeed = 1;
        f.pulloutDistance = 6;
        return c;
    }

    static void Hud(Camera main) {
        // The HUD root is placed at x 10000 and the pre-game menu at x 20000, apart from each
        // other and from the tunnel.
        GameObject root = Build.Obj("_GameInterface", null, new Vector3(10000, 0, 0));
        Transform t = root.transform;
        GameInterface gi = root.AddComponent<GameInterface>();
        gi.uiCamera = Build.Add<Camera>("uiCamera", t);
        gi.hyperspaceComboBar = Build.Add<EnergyBarToolkitNGUIAnchor>("hyperspaceComboBar", t);
        gi.hyperspaceComboBar.energyBar = Build.Add<EnergyBar>("comboEnergy", gi.hyperspaceComboBar.transform);
        gi.upgradeSound = Clip("upgrade");
        gi.energyCollectSound = Clip("energy");
        gi.multiKill = Tween(Build.Obj("multiKill", t).transform, true).gameObject;
        gi.multiKillLabel = Tween(Build.Label("multiKillLabel", gi.multiKill.transform), false);
        gi.achievement = Tween(Build.Obj("achievement", t).transform, true).gameObject;
        gi.achievementTitle = Build.Label("achievementTitle", gi.achievement.transform);
        gi.achievementPoints = Tween(Build.Label("achievementPoints", gi.achievement.transform), false);
        gi.energyContainer = Tween(Build.Obj("energyContainer", t).transform, true).gameObject;
        gi.energyProgress = Build.Add<UIProgressBar>("energyProgress", gi.energyContainer.transform);
        gi.energyIcon = Tween(Build.Add<UISprite>("energyIcon", gi.energyContainer.transform), false).gameObject;
        gi.readyLabel = Tween(Build.Label("readyLabel", t, "Ready"), false);
        gi.goLabel = Tween(Build.Label("goLabel", t, "Go"), false);
        gi.scoreLabel = Tween(Build.Label("scoreLabel", t, "0"), false);
        // The shadow label is a child of the score label.
        Build.Label("scoreShadow", gi.scoreLabel.transform, "0").gameObject.AddComponent<MatchParentLabel>();
        gi.scoreBuffer = Tween(Build.Label("scoreBuffer", t), false);
        gi.comboCounter = Tween(Build.Label("comboCounter", t), true);
        gi.comboTitle = Tween(Build.Label("comboTitle", t, "Combo"), true);
        gi.superWeaponTitle = Tween(Build.Label("superWeaponTitle", t, "Super weapon"), true);
        gi.upgradeLabel = Tween(Build.Label("upgradeLabel", t), false);
        GameObject ready = Build.Obj("hyperspaceShotReadyEffect", t);
        ready.AddComponent<Animator>();
        JiggleItem jiggle = ready.AddComponent<JiggleItem>();
        jiggle.autoStart = jiggle.loop = true;
        // Tween returns the sprite it was given, so GetComponent<UITweener> finds the TweenScale
        // it just added. The jiggle then keeps time with the glow's pulse.
        jiggle.tweenSync = Tween(Build.Add<UISprite>("glow", ready.transform), false).GetComponent<UITweener>();
        gi.hyperspaceShotReadyEffect = ready.transform;
        Build.Obj("horizon", t).AddComponent<RotateToMatch>().target = main.transform;
        // Fill runs last and fills only public fields that are still unset, so everything assigned
        // above is kept.
        Build.Fill(gi);
    }

    static void PreGame() {
        GameMenu menu = Build.Add<GameMenu>("GameMenu");
        menu.transform.position = new Vector3(20000, 0, 0);
        Build.Fill(menu);
        // This runs after Fill, which creates any unset widget fields the menu has. An alpha of 0
        // starts the background fully transparent.
        menu.fadeBg.alpha = 0;
    }

    static void Ents() {
        killCoin = Template("killCoin");
        killCoin.AddComponent<SphereCollider>().isTrigger = true;
        CoinPickup kc = killCoin.AddComponent<CoinPickup>();
        kc.emotePrefab = hudText;
        kc.collectEffectPrefab = sparkle;
        kc.damageOnImpact = false;
        // Like the pickups, a killed enemy's coin never takes damage from shots.
        kc.nextDamageDelay = float.MaxValue;
        CoinPickup c = Pickup<CoinPickup>("coin");
        coin = c.gameObject;
        WeaponPickup wp = Pickup<WeaponPickup>("weaponPickup");
        GameObject heavyShot = Roster.MakeShot(Template("heavyShot"), Projectile.Movement.Straight, 70).gameObject;
        Weapon pg = Roster.MakeWeapon(Template("pickupGun"), heavyShot);
        pg.fireDelay = 0.2f;
        pg.shotsPerFire = 2;
        pg.shotsAngle = 10;
        pg.damage = 2;
        pg.splashRange = 3;
        pg.stunDuration = 1;
        pg.spawnEffect = muzzle;
        wp.weaponPrefab = pg;
        // The order here fixes the indices Enemy uses: 0 is coins (3 each), 1 is energy (2), 2 is
        // a powerup (1) and 3 is the weapon pickup (1).
        loot = new[] { Loot(c, 3), Loot(Pickup<EnergyPickup>("energy"), 2), Loot(Pickup<PowerupPickup>("powerup"), 1), Loot(wp, 1) };

        enemyShot = Shot("enemyShot", Projectile.Movement.Straight, -40, 1);
        homingShot = Shot("homingShot", Projectile.Movement.Homing, -30, 1);

        // The Enemy arguments are health, points, speed, depth and radius. A drone has 2 health,
        // is worth 10 points, moves at -8 from depth 8 with radius 1.5, and fires every 1.5 s.
        WarpShip d = Enemy<WarpShip>(Template("drone"), WarpShip.Subtype.Drone, 2, 10, -8, 8, 1.5f);
        d.weapon = Gun(d.gameObject, "gun", enemyShot, 1.5f);
        drone = d.transform;

        WarpShip h = Enemy<WarpShip>(Template("heavyDrone"), WarpShip.Subtype.HeavyDrone, 4, 25, -6, 8, 1.8f);
        h.weapon = Gun(h.gameObject, "gun", enemyShot, 1f);
        h.enableShield = true;
        h.shieldAttackDuration = 0.75f; // up again before its gun is
        h.tweenDeath = true;
        heavy = h.transform;

        WarpShip a = Enemy<WarpShip>(Template("asteroid"), WarpShip.Subtype.Asteroid, 3, 5, -15, 8, 2f);
        // Asteroids ignore the player and spin instead.
        a.GetComponent<HyperspaceMovement>().followTarget = false;
        a.GetComponent<HyperspaceMovement>().torque = 15;
        a.avoidShips = false;
        GameObject bits = Template("asteroidBits");
        for (int i = 0; i < 2; i++) {
            WarpShip bit = Enemy<WarpShip>(Build.Obj("bit" + i, bits.transform), WarpShip.Subtype.Asteroid, 1, 2, -15, 8, 1f);
            HyperspaceMovement am = bit.GetComponent<HyperspaceMovement>();
            am.followTarget = false;
            // The two bits spin in opposite directions, -60 and 60.
            am.torque = i == 0 ? -60 : 60;
            // The bits stay pooled and stay parented under the asteroidBits group, which spawns
            // when an asteroid dies.
            bit.preallocated = bit.stayParented = true;
        }
        a.childrenOnDeath = bits.transform;
        asteroid = a.transform;

        GameObject blast = Template("blast");
        Explosion ex = blast.AddComponent<Explosion>();
        ex.radius = 6;
        ex.damageHeightTolerance = 50;
        ex.applyForce = true;
        ex.powerMin = 1;
        ex.powerMax = 3;
        ex.lift = 1;
        Roster.Effect(blast);
        WarpShip br = Enemy<WarpShip>(Template("barrel"), WarpShip.Subtype.Barrel, 1, 5, 0, 8, 1.5f);
        br.GetComponent<HyperspaceMovement>().followTarget = false;
        br.destroyedPrefab = br.sideDestroyedPrefab = blast.transform; // shots from behind kill "from the side" (world left)
        br.avoidShips = false;
        barrel = br.transform;

        GameObject r = Template("rock");
        // A rock has no HyperspaceMovement. Its collider and renderer are added directly, with a
        // larger radius of 2.5.
        r.AddComponent<SphereCollider>().radius = 2.5f;
        r.AddComponent<MeshRenderer>().sharedMaterial = Roster.Mat("rock");
        Obstacle ob = r.AddComponent<Obstacle>();
        Ent(ob);
        ob.health = 3;
        rock = r.transform;

        // Fodder has speed 0 and depth 0 of its own. The formation's movement carries it.
        WarpShip fodder = Enemy<WarpShip>(Template("fodder"), WarpShip.Subtype.Fodder, 1, 5, 0, 0, 1.5f);
        fodder.weapon = Gun(fodder.gameObject, "gun", enemyShot, 2f);
        // In the layout, each "f" maps to fodder through keys and values, and the spaces shift the
        // second row. The result is a row of 4 over a row of 3, with spacing 32. A formation that
        // does not stop snakes from side to side.
        wave = MakeFormation("wave", fodder, "f f f f\n f f f", 32, -6, false);
        wall = MakeFormation("wall", fodder, "fffff", 25, -4, true); // spaced so that their shots miss each other

        Snake sn = Enemy<Snake>(Template("snake"), WarpShip.Subtype.Snake, 6, 40, -6, 8, 1.5f);
        sn.amplitude = 10;
        sn.curvature = 0.8f;
        sn.segmentLength = 2.5f;
        // The snake has six segments, each a solid Obstacle with 2 health that stays parented. The
        // LineRenderer's vertex count matches the number of segments.
        sn.segments = new EntMovement[6];
        for (int i = 0; i < sn.segments.Length; i++) {
            GameObject seg = Build.Obj("segment" + i, sn.transform);
            sn.segments[i] = Body(seg, 1.2f, false, 8, 0, 0);
            Obstacle so = seg.AddComponent<Obstacle>();
            Ent(so);
            so.health = 2;
            so.stayParented = true;
        }
        sn.gameObject.AddComponent<LineRenderer>().SetVertexCount(sn.segments.Length);
        snake = sn.transform;

        Octopus oc = Enemy<Octopus>(Template("octopus"), WarpShip.Subtype.Octopus, 10, 100, -5, 0, 2f);
        HyperspaceMovement om = oc.GetComponent<HyperspaceMovement>();
        om.followRange = 25;
        om.followDuration = 6;
        oc.avoidShips = false;
        oc.fireRate = 0.6f;
        oc.shootRange = 30;
        oc.limbs = new OctopusArm[4];
        // The octopus has four arms. Each is an OctopusArm with 2 health and a gun that fires
        // every 0.3 s, and each points back at its octopus.
        for (int i = 0; i < oc.limbs.Length; i++) {
            GameObject arm = Build.Obj("arm" + i, oc.transform);
            Body(arm, 1.5f, false, 8, 0, 0);
            arm.AddComponent<LineRenderer>().SetVertexCount(10);
            OctopusArm oa = arm.AddComponent<OctopusArm>();
            Ent(oa);
            oa.octopus = oc;
            oa.health = 2;
            oa.stayParented = true;
            oa.weapon = Gun(arm, "gun", enemyShot, 0.3f);
            oc.limbs[i] = oa;
        }
        octopus = oc.transform;

        // The boss has two guns, left and right, and both fire homing shots.
        HyperspaceBoss bo = Enemy<HyperspaceBoss>(Template("boss"), WarpShip.Subtype.SpacePig, 15, 200, 0, 4, 3.5f);
        HyperspaceMovement bm = bo.GetComponent<HyperspaceMovement>();
        bm.followRange = 25;
        bm.followDuration = 8;
        bo.avoidShips = false;
        bo.fireDelay = 1.5f;
        bo.shootRange = 30;
        bo.maxShootOffset = 360;
        bo.weaponLeft = Gun(bo.gameObject, "leftGun", homingShot, 0.5f);
        bo.weaponRight = Gun(bo.gameObject, "rightGun", homingShot, 0.5f);
        boss = bo.transform;

        GateFoundation gf = Enemy<GateFoundation>(Template("gates"), WarpShip.Subtype.Wall, 1, 0, 0, 0, 0.5f);
        gf.GetComponent<HyperspaceMovement>().followTarget = false;
        gf.avoidShips = false;
        gf.gates = new Gate[2];
        // The two gates start at offsets -30 and 30 at depth 14, and both hang from the
        // foundation's movement.
        for (int i = 0; i < 2; i++) {
            GameObject g = Build.Obj("gate" + i, gf.transform);
            HyperspaceMovement gm = Body(g, 3.5f, false, 14, 0, 0);
            gm.startOffset = i == 0 ? -30 : 30;
            Gate gate = g.AddComponent<Gate>();
            Ent(gate);
            gate.health = 3;
            gate.stayParented = true;
            gate.proximity = 25;
            gate.speed = 6;
            gate.parentMovement = gf.GetComponent<HyperspaceMovement>();
            gate.completedClip = Clip("gateClosed");
            gf.gates[i] = gate;
        }
        // Each gate is linked to the other only after both exist.
        gf.gates[0].otherGate = gf.gates[1];
        gf.gates[1].otherGate = gf.gates[0];
        gates = gf.transform;

        GameObject ho = Template("hoop");
        Body(ho, 2.5f, true, 8, 0, 0);
        Hoop hp = ho.AddComponent<Hoop>();
        hp.damageOnImpact = false;
        hp.nextDamageDelay = float.MaxValue;
        // A hoop uses the coin pickup template as its reward, 5 coins at a time.
        hp.rewardPrefab = coin.transform;
        hp.rewardCount = 5;
        hoop = ho.transform;
    }

    static Transform MakeFormation(string name, WarpShip member, string layout, float spacing, float speed, bool stops) {
        GameObject go = Template(name);
        HyperspaceMovement m = go.AddComponent<HyperspaceMovement>();
        m.startDepth = 8;
        m.speed = speed;
        m.moveRange = 45;
        // One flag, "stops", sets three things: following the target, stopping the player, and not
        // snaking.
        m.followTarget = stops;
        m.followRange = 20;
        Formation f = go.AddComponent<Formation>();
        f.layout = layout;
        f.offsetSpacing = spacing;
        f.keys = new List<string> { "f" };
        f.values = new List<EntMovement> { member.GetComponent<EntMovement>() };
        f.snaking = !stops;
        f.amplitude = 10;
        f.stopsPlayer = stops;
        return go.transform;
    }

    static Zone.ZoneEnt ZoneEntry(Transform prefab, float p, float difficulty = 0, bool random = true) {
        // By default an entry has difficulty 0 and a random offset.
        return new Zone.ZoneEnt { prefab = prefab, p = p, difficulty = difficulty, randomizeOffset = random };
    }

    static Zone MakeZone(float spacing, float total, params Zone.ZoneEnt[] ents) {
        return new Zone { spacing = spacing, totalDistance = total, ents = ents };
    }

    /// <summary>
    /// A tunnel is built as a Tunnel root with a generator child that holds the zones, the
    /// zone-start and end templates, an optional end gate and a scrolling mesh.
    /// </summary>
    static Transform MakeTunnel(string name, float minDifficulty, float liklihood, Transform endGate, params Zone[] zones) {
        GameObject root = Build.Obj(name);
        Tunnel tn = root.AddComponent<Tunnel>();
        tn.minDifficulty = minDifficulty;
        tn.liklihood = liklihood;
        GameObject g = Build.Obj("generator", root.transform);
        HyperspaceGenerator gen = g.AddComponent<HyperspaceGenerator>();
        g.AddComponent<SplinePathMeshBuilder>();
        gen.zones = zones;
        gen.zoneStartPrefab = zoneStart.GetComponent<ZoneStart>();
        gen.endPrefab = endRing.transform;
        gen.endGate = endGate;
        GameObject mesh = Build.Obj("mesh", g.transform);
        mesh.AddComponent<MeshRenderer>().sharedMaterial = Roster.Mat("tunnel");
        mesh.AddComponent<ScrollingUVs>().uvAnimationRate = new Vector2(0, 2);
        gen.primaryMesh = mesh.transform;
        return root.transform;
    }

    static Zone Mix() {
        // The mix zone has spacing 16 over a distance of 100. Drone and heavy each appear twice,
        // once at a fixed offset and once at a random offset. Heavies carry difficulty 4 and gates
        // difficulty 3.
        return MakeZone(16, 100, ZoneEntry(drone, 2, 0, false), ZoneEntry(drone, 2), ZoneEntry(heavy, 1, 4, false), ZoneEntry(heavy, 1, 4),
            ZoneEntry(asteroid, 1), ZoneEntry(barrel, 1), ZoneEntry(rock, 1), ZoneEntry(gates, 0.5f, 3));
    }

    static void Tunnels() {
        // The start tunnel has minDifficulty 0 and likelihood 0. Its first zone spans 60 with no
        // ents, and the second spans 140 with spacing 25.
        Transform start = MakeTunnel("startTunnel", 0, 0, null, MakeZone(0, 60),
            MakeZone(25, 140, ZoneEntry(drone, 3, 0, false), ZoneEntry(heavy, 1, 3, false), ZoneEntry(barrel, 1), ZoneEntry(asteroid, 1)));
        HyperspaceGenerator sg = start.GetComponentInChildren<HyperspaceGenerator>();
        sg.isPregeneratedSpline = true;
        // The pregenerated spline has 21 control points, CP0 to CP20, at x 0 to 200 in steps of
        // 10.
        for (int i = 0; i <= 20; i++)
            Build.Obj("CP" + i, sg.transform, new Vector3(10 * i, 0, 0)).AddComponent<CurvySplineSegment>();
        var tunnels = new List<Transform> {
            MakeTunnel("dronesA", 0, 3, null, Mix(), MakeZone(50, 110, ZoneEntry(wave, 2, 2), ZoneEntry(snake, 1, 4))),
            MakeTunnel("dronesB", 0, 3, null, Mix(), MakeZone(50, 110, ZoneEntry(wave, 2, 2), ZoneEntry(snake, 1, 4))),
            MakeTunnel("hoops", 1, 2, gates, MakeZone(12, 80, ZoneEntry(hoop, 1, 0, false)),
                MakeZone(20, 120, ZoneEntry(drone, 2), ZoneEntry(heavy, 1))),
            MakeTunnel("bosses", 5, 2, null, MakeZone(40, 50, ZoneEntry(wall, 1, 0, false)),
                MakeZone(50, 160, ZoneEntry(octopus, 1, 5), ZoneEntry(boss, 1, 7))),
        };
        // Index 3 is "bosses" and its zone 1 is the octopus and boss zone, so this line must
        // change if the list order changes.
        tunnels[3].GetComponent<Tunnel>().GetComponentInChildren<HyperspaceGenerator>().zones[1].type = Zone.Type.BossFight;
        HyperspaceManager hm = Build.Add<HyperspaceManager>("HyperspaceManager");
        hm.tunnelThemes = new[] { Roster.Mat("nebula"), Roster.Mat("inferno"), Roster.Mat("ice") };
        hm.startTunnel = start;
        hm.tunnelPrefabs = tunnels;
    }
}
