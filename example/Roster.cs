// The ship roster: the ShipManager prefab with one free ship and one ship per store good, their models and weapons.
using Ixrorio;
using Soomla.Store;
using UnityEngine;

public static class Roster
{
    static ShipManager shipManager;
    // the splash explosion the shots spawn (Projectile.splashEffectPrefab)
    public static Transform Splash;

    public static ShipManager ShipManagerPrefab() {
        if (shipManager != null) return shipManager;
        GameObject splash = Build.Prefab("splash");
        Explosion e = splash.AddComponent<Explosion>();
        e.target = Explosion.Target.NotPlayer;
        e.damageHeightTolerance = 50;
        e.shakeIntensity = 0.1f;
        Effect(splash);
        Splash = splash.transform;

        GameObject root = Build.Prefab("ShipManager");
        shipManager = root.AddComponent<ShipManager>();
        shipManager.attributes = Build.Obj("attributes", root.transform);
        var kinds = new[] { Projectile.Movement.Straight, Projectile.Movement.Homing, Projectile.Movement.Spiral, Projectile.Movement.Straight };
        Transform[] weapons = new Transform[kinds.Length];
        for (int k = 0; k < kinds.Length; k++) {
            Projectile shot = MakeShot(Build.Prefab("shot" + k), kinds[k], 80);
            Weapon w = MakeWeapon(Build.Prefab("weapon" + k), shot.gameObject);
            if (k == 3) { w.shotsPerFire = 3; w.shotsAngle = 30; w.shotRadius = 5; }
            weapons[k] = w.transform;
        }
        VirtualGood[] goods = new StorePackages().GetGoods();
        for (int i = 0; i <= goods.Length; i++) {
            string id = i == 0 ? "default" : goods[i - 1].ItemId;
            ShipAttributes a = shipManager.attributes.AddComponent<ShipAttributes>();
            a.id = id;
            a.store_id = i == 0 ? "" : id;
            a.displayName = "ShipName_" + id;
            a.modelPrefab = MakeModel(Build.Prefab("model_" + id)).transform;
            a.weaponPrefab = weapons[i % weapons.Length];
            a.attackDamage = 1 + i % 3;
            a.attackRange = 1 + (i / 3) % 2;
            a.attackRate = 2 + (i / 2) % 2;
            a.speed = 1 + (i / 4) % 2;
            a.prizeChance = i == 0 ? 0 : 1 + i % 3;
        }
        return shipManager;
    }

    public static Material Mat(string name) {
        return new Material("") { name = name };
    }

    // A model: a mesh, an animator for its triggers and an engine flame.
    public static GameObject MakeModel(GameObject go) {
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(go.name);
        go.AddComponent<Animator>();
        Effect(Build.Obj("flame", go.transform));
        return go;
    }

    // A particle effect that goes on while the game is paused.
    public static GameObject Effect(GameObject go) {
        go.AddComponent<ParticleSystem>();
        go.AddComponent<UnscaledTimeParticle>();
        return go;
    }

    // A shot that flies the tunnel (HyperspaceMovement) and hits what it touches.
    public static Projectile MakeShot(GameObject go, Projectile.Movement kind, float speed) {
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.radius = 1.2f;
        c.isTrigger = true;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        if (speed > 0) go.layer = 8; // the player's shots: their layer ignores itself, so a volley's shots don't hit each other
        Physics.IgnoreLayerCollision(8, 8);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(go.name);
        go.AddComponent<TrailRenderer>().time = 0.2f;
        go.AddComponent<RestartTrail>();
        HyperspaceMovement m = go.AddComponent<HyperspaceMovement>();
        m.moveRange = 0;
        m.faceForward = speed > 0;
        m.speed = speed;
        m.startDepth = m.targetDepth = 8; // the ship's depth, which the shot keeps
        Projectile p = go.AddComponent<Projectile>();
        p.movementTrajectory = kind;
        p.splashEffectPrefab = Splash;
        p.targetForce = 2;
        p.targetLag = 0.25f;
        p.nextDamageDelay = float.MaxValue; // not worn down by what it hits: it dies by its own impact, crediting its owner
        p.preallocated = true; // a pool's shot: GameEnt.RestartAll leaves it to its pool
        return p;
    }

    public static Weapon MakeWeapon(GameObject go, GameObject projectile) {
        Weapon w = go.AddComponent<Weapon>();
        w.projectilePrefab = projectile;
        w.iconName = go.name;
        return w;
    }
}
