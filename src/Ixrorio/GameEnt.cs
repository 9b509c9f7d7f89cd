/*
 * Turns a scene object into a game entity with health, contact damage, death effects and a
 * collectable reward. Each instance adds itself to the static list sEnts in Awake and leaves it in
 * OnDestroy, and the static queries and RestartAll walk that list. A hit flows from
 * OnCollisionEnter or OnTriggerEnter through CollidedWith and DamagesEnt to the other entity's
 * TakeDamage. TakeDamage drops hits that come too soon after the last one and passes the rest to
 * OnDamage, which plays sound, effects and a material flash. When health reaches zero, OnDeath
 * runs at once or after a scale tween, then Despawn returns the object to the "ents" pool. Restart
 * puts back the state cached in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;
using DarkTonic.MasterAudio;

namespace Ixrorio {

public class GameEnt : MonoBehaviour
{
    /// <summary>
    /// Each type is a single bit, so a mask can hold several types and the queries test it with
    /// bitwise AND; Enemy|Boss is 4|64 = 68.
    /// </summary>
    public enum EntType {
        Player      = 1 << 0,
        Sidekick    = 1 << 1,
        Enemy       = 1 << 2,
        Obstacle    = 1 << 3,
        Projectile  = 1 << 4,
        Collectable = 1 << 5,
        Boss        = 1 << 6,
        Hoop        = 1 << 7,
    }
    //
    // ENT INFO & DAMAGE
    //
    [Tooltip("entity health  -- damage it can take")]
    public int health = 1;
    /// <summary>
    /// Awake tells physics to ignore collisions with this collider, and CountsTowardsCombo checks
    /// whether a projectile's owner is the hyperspace ship.
    /// </summary>
    [Tooltip("Collider of object owning this weapon (to ignore projectile collisions with this collider)")]
    public Collider owner;
    [Tooltip("damages other ents when they collide?")]
    public bool damageOnImpact = true;
    [Tooltip("can other ents attack this?")]
    public bool canAttack = true;
    [Tooltip("Amount of damage to dealt to other entity when they collide")]
    public int damage = 1;
    /// <summary>
    /// Zero means contact damage from any direction; otherwise DamagesEnt needs a contact normal
    /// whose dot product with this vector is above 0.9.
    /// </summary>
    [Tooltip("orientation that damages other ents")]
    public Vector3 damageOrientation = Vector3.zero;
    /// <summary>
    /// When true, OnDeath spawns destroyedPrefab from the "effects" pool; when false,
    /// PrepareEffects keeps one inactive instance ready instead.
    /// </summary>
    [Tooltip("use object pooling. otherwise preallocate on during restart")]
    public bool poolDestroyedPrefab = true;
    [Tooltip("destroy this game object when killed?")]
    public bool destroyOnDeath = true;
    /// <summary>
    /// Compared with lastDamage, which counts seconds since the last accepted hit; with 0.1, a
    /// second hit 0.05 s after the first is dropped, not queued.
    /// </summary>
    [Tooltip("ignore attacks occuring too quickly after the last attack")]
    public float nextDamageDelay = 0.1f;
    [Tooltip("Auto-spawned collection rewarded when this entity is killed")]
    public GameObject collectionPrefab;
    [Tooltip("Trigger multiplier on death")]
    public bool triggerMultiplier;
    //
    // PREFABS & EFFECTS
    //
    [Tooltip("Reference to renderer for damage material effect. Leave blank to find automatically")]
    public Renderer mainRenderer;
    [Tooltip("Effect when player is damaged")]
    public GameObject damagePrefab;
    [Tooltip("Material briefly swapped to when this entity is damaged")]
    public Material damageMaterial;
    [Tooltip("sound played when this entity is killed")]
    public AudioClip deathClip;
    [Tooltip("sound played when this entity is damaged")]
    public AudioClip damageClip;
    [Tooltip("sound played when this entity collides with another entity")]
    public AudioClip collisionClip;
    [Tooltip("prefab instantiated when entity is killed e.g., for vfx")]
    public Transform destroyedPrefab;
    [Tooltip("prefab instantiated when entity is killed from the side")]
    public Transform sideDestroyedPrefab;
    [Tooltip("immediately die when colliding with another ent?")]
    public bool deathOnImpact;
    [Tooltip("must entity stay parented to another object?")]
    public bool stayParented;
    [Tooltip("allow player to breakthrough entity without bouncing after jump")]
    public bool breakthrough;
    [Tooltip("was ent procedurally spawned at runtime?")]
    public bool spawnedDuringRuntime;
    [Tooltip("is preallocated for later use")]
    public bool preallocated;
    [Tooltip("Plays cartoon scale animation before triggering death effect")]
    public bool tweenDeath;
    /// <summary>
    /// -1 means no countdown; StartDestroyCountdown sets it and DestroyCountdown spends it.
    /// </summary>
    protected float detonationTime = -1;
    /// <summary>
    /// When true, PrepareEffects destroys the previous unpooled death effect before making a new
    /// one; it is protected, so subclasses can change it.
    /// </summary>
    protected bool destroyDestroyedEffect = true;

    /// <summary>
    /// Toggled by ShowCrosshair; null is allowed.
    /// </summary>
    public Transform crosshair;
    public GameObject emotePrefab;

    /// <summary>
    /// Only FindNearestHyperspace checks this; FindNearest and TypeCount ignore it.
    /// </summary>
    public bool canTarget = true;

    //
    // VARIABLES
    //
    protected EntType entType;
    /// <summary>
    /// Taken from mainRenderer in Awake; DamageEnd, DestroyCountdown and Restart switch back to it.
    /// </summary>
    protected Material baseMaterial;
    /// <summary>
    /// Elapsed time, not a timestamp: Update adds frame time and an accepted hit or Restart sets it
    /// back to 0.
    /// </summary>
    protected float lastDamage;
    protected bool isDead;
    protected Vector3 startPos;
    protected Quaternion startRot;
    protected Vector3 startScale;
    protected int startHealth;
    protected bool startUseGravity;
    protected bool born;

    /// <summary>
    /// FindNearestHyperspace skips any entity whose movement is null.
    /// </summary>
    [System.NonSerialized] public EntMovement movement;

    public Transform cachedTransform;
    public Rigidbody cachedRigidbody;

    /// <summary>
    /// Holds every entity from Awake to OnDestroy, including despawned and inactive ones, so
    /// callers filter on activeInHierarchy.
    /// </summary>
    public static List<GameEnt> sEnts = new List<GameEnt>();

    //
    // ACCESS FUNCTIONS
    //
    public EntType Type {
        get { return entType; }
    }
    public Vector3 StartPos {
        get { return startPos; }
        set { startPos = value; }
    }
    public Quaternion StartRot {
        get { return startRot; }
        set { startRot = value; }
    }
    public int Health {
        get { return health; }
    }
    /// <summary>
    /// startHealth is the health value captured in Awake.
    /// </summary>
    public int MaxHealth {
        get { return startHealth; }
    }
    //
    // DYNAMIC RESTART ON ALL ENTS
    //
    public static void RestartAll() {
        for (int i=sEnts.Count,j=0;j<i;j++) {
            GameEnt ent = sEnts[j];
            if (ent.spawnedDuringRuntime) {
                // only destroy ents created during runtime
                Object.Destroy(ent.gameObject);
                continue;
            }
            ent.Restart();

            // some ents use persistent pooling from parent objects
            if (!ent.preallocated) {
                ent.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Sums Star amounts. An entity with a collectionPrefab counts that prefab's amount even though
    /// the prefab is not in the hierarchy; an entity carrying its own Collection counts only while
    /// active. An enemy whose reward prefab is a Star of amount 3 adds 3.
    /// </summary>
    public static int GetTotalStars() {
        GameEnt[] ents = FindObjectsOfType(typeof(GameEnt)) as GameEnt[];
        int stars = 0;
        for (int i=0;i<ents.Length;i++) {
            GameEnt ent = ents[i];
            Collection c = null;
            bool monster = false;
            if (ent.collectionPrefab != null) {
                c = ent.collectionPrefab.GetComponent<Collection>();
                monster = true;
            } else {
                c = ent.GetComponent<Collection>();
            }
            if (c!=null && c.rarity == Collection.Rarity.Star) {
                if (c.gameObject.activeInHierarchy || monster) {
                    stars += c.amount;
                }
            }
        }
        return stars;
    }
    /// <summary>
    /// Only the sign of the dot product matters, so dir need not be normalized. An offset
    /// perpendicular to dir passes, and a zero dir lets every direction pass. min starts at
    /// maxDistance, so entities at or beyond it are never picked. The result is null when nothing
    /// is inside [minDistance, maxDistance).
    /// </summary>
    public static GameEnt FindNearest(EntType allowedTypes,
                                      Vector3 pos,
                                      Vector3 dir,
                                      float minDistance=0,
                                      float maxDistance=Mathf.Infinity) {
        float min = maxDistance;
        GameEnt nearest = null;
        for (int i=sEnts.Count,j=0;j<i;j++) {
            GameEnt ent = sEnts[j];
            if (0 != (allowedTypes & ent.Type)) {
                if (ent.gameObject.activeInHierarchy) {
                    Vector3 offset = ent.cachedTransform.position - pos;
                    if (Vector3.Dot(dir,offset) >= 0) {
                        float distance = offset.magnitude;
                        if (distance < min && distance >= minDistance) {
                            min = distance;
                            nearest = ent;
                        }
                    }
                }
            }
        }
        return nearest;
    }
    // find closest ent in spline space
    public static GameEnt FindNearestHyperspace(EntType allowedTypes,
                                                float d,
                                                float angle,
                                                bool isForward,
                                                float minSplineOffset=0,
                                                float maxSplineOffset=10,
                                                float minDistance=0,
                                                float maxDistance=50,
                                                float maxAngle=10) {
        GameEnt nearest = null;
        float min = maxDistance;
        for (int i=sEnts.Count,j=0;j<i;j++) {
            GameEnt ent = sEnts[j];
            if ((allowedTypes & ent.Type) != 0) {
                if (ent.movement != null && ent.gameObject.activeInHierarchy && ent.canTarget) {
                    float diff = ent.movement.Distance - d;
                    if (!isForward) diff = -diff;
                    float angleOff = Mathf.Abs(ent.movement.OffsetFrom(angle));
                    if (diff >= minDistance && diff < min
                        && angleOff <= maxAngle
                        && ent.movement.Depth >= minSplineOffset
                        && ent.movement.Depth < maxSplineOffset) {
                        min = diff;
                        nearest = ent;
                    }
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Counts active entities matching the mask, whether or not they can be targeted.
    /// </summary>
    public static int TypeCount(EntType allowedTypes) {
        int count = 0;
        for (int i=0;i<sEnts.Count;i++) {
            GameEnt ent = sEnts[i];
            if (0 != (allowedTypes & ent.Type)) {
                if (ent.gameObject.activeInHierarchy) {
                    count++;
                }
            }
        }
        return count;
    }
    /// <summary>
    /// Cancels pending DamageEnd and DestroyCountdown calls. A flash cut off here can leave the
    /// damage material on until Restart sets baseMaterial again.
    /// </summary>
    protected virtual void OnDisable() {
        CancelInvoke();
    }
    /// <summary>
    /// The renderer is chosen in this order: the assigned one, this object's own, then the first
    /// found in children. The position, rotation, scale, health and gravity captured here are what
    /// Restart returns to, though the StartPos and StartRot setters can change them later.
    /// </summary>
    protected virtual void Awake() {
        cachedTransform = transform;
        cachedRigidbody = rigidbody;

        // find main renderer for damage
        if (mainRenderer == null) {
            if (renderer == null) { // no renderer on this object? check children..
                mainRenderer = GetComponentInChildren(typeof(Renderer)) as Renderer;
            } else { // just use this renderer
                mainRenderer = renderer;
            }
        }
        // cache starting material
        if (mainRenderer != null) {
            baseMaterial = mainRenderer.material;
        }
        // cache starting variables
        startPos = cachedTransform.position;
        startRot = cachedTransform.rotation;
        startScale = cachedTransform.localScale;
        startHealth = health;
        if (cachedRigidbody != null) {
            startUseGravity = cachedRigidbody.useGravity;
        }
        // avoid collision with owner
        if (collider != null && collider.enabled && owner != null) {
            // Applies only if this collider is enabled when Awake runs; later-enabled colliders
            // are not paired with owner.
            Physics.IgnoreCollision(collider,owner);
        }
        sEnts.Add(this);
        PrepareEffects();
    }
    /// <summary>
    /// Warms the "effects" pool. destroyedPrefab is preloaded only when pooled, because otherwise
    /// PrepareEffects instantiates it directly.
    /// </summary>
    protected virtual void Start() {
        if (ObjectPreloader.Singleton != null) {
            ObjectPreloader.Singleton.Preload("effects",damagePrefab);
            ObjectPreloader.Singleton.Preload("effects",collectionPrefab);
            ObjectPreloader.Singleton.Preload("effects",sideDestroyedPrefab);
            if (poolDestroyedPrefab) {
                ObjectPreloader.Singleton.Preload("effects",destroyedPrefab);
            }
            ObjectPreloader.Singleton.Preload("effects",collectionPrefab);
            ObjectPreloader.Singleton.Preload("effects",emotePrefab);
        }
    }
    protected virtual void Update() {
        // Update does not run while the object is inactive, so time spent despawned does not add
        // to lastDamage.
        lastDamage += Time.deltaTime;
    }
    /// <summary>
    /// Component-wise product: (2,1,3) with (1,4,2) gives (2,4,6).
    /// </summary>
    private Vector3 ScaleVectorFields(Vector3 scale,Vector3 v) {
        return new Vector3(scale.x * v.x, scale.y * v.y, scale.z * v.z);
    }
    /// <summary>
    /// Only an unpooled death effect is owned by this entity; a pooled one belongs to the "effects"
    /// pool. Leaving sEnts keeps the static queries from reaching destroyed objects.
    /// </summary>
    protected virtual void OnDestroy() {
        if (destroyEffectInstance != null && !poolDestroyedPrefab) {
            // destroy instantiated prefab
            Destroy(destroyEffectInstance.gameObject);
            destroyEffectInstance = null;
        }
        sEnts.Remove(this);
    }
    //
    // COLLISION / AGRO
    //
    protected virtual void OnCollisionEnter(Collision col) {
        CollidedWith(col.gameObject,col);
    }
    protected virtual void OnTriggerEnter(Collider collider) {
        CollidedWith(collider.gameObject);
    }
    /// <summary>
    /// Each side of a contact gets its own callback, so this entity deals its damage value to the
    /// other one. Triggers pass no Collision, so with a nonzero damageOrientation a trigger never
    /// deals damage. deathOnImpact kills this entity even when no damage was dealt, but only if
    /// damageOnImpact is set and the other object has a GameEnt.
    /// </summary>
    public void CollidedWith(GameObject obj, Collision col = null) {
        GameEnt otherEnt = obj.GetComponent<GameEnt>();
        if (otherEnt != null && damageOnImpact) {
            // play collision clip if available
            if (collisionClip != null) {
                MasterAudio.PlaySound3DFollowTransformAndForget(collisionClip.name,cachedTransform,1);
            }
            // take damage from other ent
            if (DamagesEnt(col)) {
                otherEnt.TakeDamage(damage,this);
            }
            // die?
            if (deathOnImpact) OnDeath(otherEnt,true,triggerMultiplier);
        }
    }
    /// <summary>
    /// For this entity's own collision the normal is negated before the test. With
    /// damageOrientation (0,1,0) and a contact normal of (0,-1,0), the flipped normal gives dot 1
    /// &gt; 0.9, so it damages. A normal tilted 30 degrees from (0,-1,0) gives about 0.87 and does
    /// not.
    /// </summary>
    public bool DamagesEnt(Collision col,bool isThisEntsCollision=true) {
        if (damageOnImpact) {
            if (damageOrientation == Vector3.zero) {
                return true;
            }
            if (col != null) {
                for (int i=0;i<col.contacts.Length;i++) {
                    if (Vector3.Dot(damageOrientation,(isThisEntsCollision ? -1 : 1)*col.contacts[i].normal) > 0.9f) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Zero or negative damage is ignored. The delay test is strict, so a hit arriving exactly
    /// nextDamageDelay after the last one is dropped.
    /// </summary>
    public virtual void TakeDamage(int damage, GameEnt attacker) {
        if (damage <= 0) return;
        if (lastDamage > nextDamageDelay) {
            lastDamage = 0;
            OnDamage(damage, attacker);
        }
    }
    /// <summary>
    /// True only when an Enemy or Boss is hit by a Player, or by a Projectile whose owner collider
    /// sits on the HyperspaceShip singleton's own transform.
    /// </summary>
    public bool CountsTowardsCombo(GameEnt attacker) {
        if (0 != (Type & (EntType.Enemy|EntType.Boss))) { // can only damage enemy or boss
            if (attacker != null) {
                if (0 != (attacker.Type & EntType.Player)) {
                    return true;
                } else if (0 != (attacker.Type & EntType.Projectile)) {
                    if (HyperspaceShip.Singleton != null && attacker.owner != null) {
                        if (attacker.owner.transform == HyperspaceShip.Singleton.transform) {
                            return true;   
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Inactive entities take no damage at all. A combo hit raises the pitch by 0.05 per combo step
    /// from 0.5, capped at 1.5: combo 4 gives 0.7, and combo 20 or more gives 1.5. Non-combo hits
    /// play at 1.
    /// </summary>
    protected virtual void OnDamage(int damage,GameEnt attacker) {
        if (!gameObject.activeInHierarchy) return;
        if (damageClip != null) {
            float pitch = 1;
            if (CountsTowardsCombo(attacker)) {
                if (GameManager.Singleton != null) {
                    pitch = Mathf.Min(1.5f,0.5f + GameManager.Singleton.Combo * 0.05f);
                }
            }
            MasterAudio.PlaySound3DFollowTransformAndForget(damageClip.name,cachedTransform,1,pitch);
        }
        // Health can go below zero; the death test uses <= 0.
        health -= damage;
        EventManager.TriggerEntDamaged(this,attacker);
        TweenScale tween = GetComponent<TweenScale>();
        if (tween != null) {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        // damage effect
        if (damagePrefab != null) {
            Transform effect = PoolManager.Pools["effects"].Spawn(damagePrefab,
                                                                  cachedTransform.position,
                                                                  cachedTransform.rotation);
            // The effect returns to the pool after 2 seconds.
            PoolManager.Pools["effects"].Despawn(effect,2);
        }
        // swap material effect
        if (damageMaterial != null) {
            DamageStart();
        }
        // dead?
        if (health <= 0) {
            // The collider is disabled before any tween so nothing more collides during the death
            // animation.
            isDead = true;
            collider.enabled = false;

            // play side death effect
            if (sideDestroyedPrefab != null && attacker!=null) {
                Vector3 dir = attacker.cachedTransform.position - cachedTransform.position;
                sideDeath = Vector3.Dot(Vector3.left,dir.normalized) > 0.5f;
                if (sideDeath) {
                    OnDeath(attacker);
                    return;
                }
            }

            // play cartoon scale tween first?
            if (tweenDeath) {
                // Grows to 1.5 times the start scale over 0.125 s; DeathDelayed waits the same
                // 0.125 s so death follows the tween.
                Vector3 magnified = 1.5f * startScale;
                TweenScale.Begin(gameObject,0.125f,magnified).method = UITweener.Method.EaseIn;
                StartCoroutine("DeathDelayed",attacker);
            } else{ //if not tween immediately
                OnDeath(attacker);
            }
        }
    }
    private IEnumerator DeathDelayed(GameEnt attacker) {
        yield return new WaitForSeconds(0.125f);
        OnDeath(attacker);
        
    }
    /// <summary>
    /// bonusMultiplier is passed to Collection.Collect. With showEffect false no death visuals
    /// spawn, but sound, events, reward and despawn still happen.
    /// </summary>
    protected virtual void OnDeath(GameEnt attacker, bool showEffect=true, bool bonusMultiplier = false) {
        isDead = true;
        EventManager.TriggerEntKilled(this,attacker);
        // death clip
        if (deathClip != null) {
            MasterAudio.PlaySound3DFollowTransformAndForget(deathClip.name,cachedTransform,1);
        }
        // death effect
        if (showEffect) {
            if (sideDeath && sideDestroyedPrefab != null) {
                // A side death always spawns from the pool, whatever poolDestroyedPrefab says, and
                // leaves an unpooled death effect ready for the next death.
                Transform sideEffect = PoolManager.Pools["effects"].Spawn(sideDestroyedPrefab,
                                                                      cachedTransform.position,
                                                                      cachedTransform.rotation);
                PoolManager.Pools["effects"].Despawn(sideEffect,2);
            } else if (poolDestroyedPrefab && destroyedPrefab != null) {
                // use object pooling
                destroyEffectInstance = PoolManager.Pools["effects"].Spawn(destroyedPrefab);
                PoolManager.Pools["effects"].Despawn(destroyEffectInstance,2);
            }
            // Places and shows either the pooled effect just spawned or the hidden instance made
            // by PrepareEffects.
            if (destroyEffectInstance != null && !sideDeath) {
                destroyEffectInstance.position = cachedTransform.position;
                destroyEffectInstance.rotation = cachedTransform.rotation;
                destroyEffectInstance.gameObject.SetActive(true);
            }
        }
        // collection after death
        if (attacker != null && collectionPrefab != null) {
            Transform collection = PoolManager.Pools["effects"].Spawn(collectionPrefab,
                                                                  cachedTransform.position,
                                                                  cachedTransform.rotation);
            PoolManager.Pools["effects"].Despawn(collection,2);
            if (collection != null) {
                Collection c = collection.GetComponent<Collection>();
                if (c != null) {
                    c.Collect(bonusMultiplier);
                }
            }
        }
        // With destroyOnDeath false the entity stays active where it died.
        if (destroyOnDeath) {
            Despawn();
        }
    }
    /// <summary>
    /// The activeSelf check stops a second despawn. The entity stays in sEnts, so RestartAll can
    /// restart and reactivate it.
    /// </summary>
    protected virtual void Despawn() {
        if (gameObject.activeSelf) {
            isDead = true;
            PoolManager.Pools["ents"].Despawn(transform,false);
            gameObject.SetActive(false); 
        }
    }
    public void ShowCrosshair(bool show) {
        if (crosshair != null) {
            crosshair.gameObject.SetActive(show);
        }
    }
    /// <summary>
    /// Returns early if Awake never ran. It does not reactivate the object; RestartAll does that.
    /// Setting lastDamage to 0 means hits within nextDamageDelay of a restart are ignored.
    /// </summary>
    public virtual void Restart() {
        if (cachedTransform == null) return;
        if (cachedRigidbody != null && !cachedRigidbody.isKinematic) {
            cachedRigidbody.velocity =  Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;
            cachedRigidbody.useGravity = startUseGravity;
        }
        if (!stayParented) {
            cachedTransform.parent = null;
        }
        // Disabling leftover scale tweens keeps an unfinished death tween from overriding the
        // restored scale.
        if (tweenDeath) {
            cachedTransform.localScale = startScale;
            TweenScale[] scaleTweens = GetComponents<TweenScale>();
            for (int i=0;i<scaleTweens.Length;i++) {
                scaleTweens[i].enabled = false;
            }
        }
        lastDamage = 0;
        isDead = false;
        health = startHealth;
        sideDeath = false;
        born = false;
        detonationTime = -1;
        if (collider != null) {
            collider.enabled = true;
        }
        cachedTransform.position = startPos;
        cachedTransform.rotation = startRot;
        SetMaterial(baseMaterial);
        PrepareEffects();
    }
    //
    // DAMAGE EFFECTS
    //
    private void DamageStart() {
        SetMaterial(damageMaterial);
        CancelInvoke("DamageEnd");
        Invoke("DamageEnd",0.1f);
    }
    private void DamageEnd() {
        SetMaterial(baseMaterial);
    }
    //
    // DESTRUCTION EFFECT
    //
    private bool sideDeath;
    protected Transform destroyEffectInstance;
    /// <summary>
    /// Only alternates materials; nothing here despawns the entity. With 2 seconds, the first step
    /// spends 0.2 and shows damageMaterial for 0.1 s. The next spends 0.1 and shows baseMaterial
    /// for 0.18 s, leaving 1.7. Each gap is 0.1 of the time left, so the flashes speed up and stop
    /// once 0.1 s or less remains.
    /// </summary>
    public void StartDestroyCountdown(float seconds) {
        detonationTime = seconds;
        DestroyCountdown();
    }
    private void DestroyCountdown() {
        if (mainRenderer != null && detonationTime > 0.1f) {
            float flashTime = 0.1f;
            float gapTime = 0.1f * detonationTime;
            if (mainRenderer.material == baseMaterial) {
                detonationTime -= gapTime;
                SetMaterial(damageMaterial);
                Invoke("DestroyCountdown",flashTime);
            } else {
                detonationTime -= flashTime;
                SetMaterial(baseMaterial);
                Invoke("DestroyCountdown",gapTime);
            }
        }
    }
    //
    // AUTO-SUICIDE
    //
    void TakeMaxDamage() {
        TakeDamage(health,GameManager.Singleton.CurrentPlayer);
    }
    //
    // EFFECTS
    //
    protected void PlayTween(UITweener tween) {
        // Enabling first lets a tween that was switched off restart from its beginning.
        if (tween != null) {
            tween.enabled = true;
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
    protected HUDText ShowEmote(object display,Transform target=null,float waitSeconds=0) {
        return ShowEmote(emotePrefab,display,target,waitSeconds);
    }
    /// <summary>
    /// Spawns HUD text from the "effects" pool, due back in 2 seconds, and detaches it. It follows
    /// target, or this entity when target is null, on screen. Returns null if there is no prefab,
    /// the spawn fails or there is no GameInterface.
    /// </summary>
    protected HUDText ShowEmote(GameObject hudTextPrefab,object display,Transform target=null,float waitSeconds=0) {
        if (hudTextPrefab != null) {
            Transform effect = PoolManager.Pools["effects"].Spawn(hudTextPrefab);
            PoolManager.Pools["effects"].Despawn(effect,2);
            if (effect != null && GameInterface.Singleton != null) {
                effect.parent = null;
                UIFollowTarget ft = effect.GetComponent<UIFollowTarget>();
                ft.gameCamera = Camera.main;
                ft.uiCamera = GameInterface.Singleton.uiCamera;
                ft.target = target != null ? target : cachedTransform;
                ft.enabled = true;
                HUDText text = effect.GetComponent<HUDText>();
                text.Add(display,Color.white,waitSeconds);
                return text;
            }
        }
        return null;
    }
    protected virtual void Show(bool flag) {
        // Returns early when already in the requested state. With no renderer, the last state
        // asked for stands in for the renderer's.
        if (IsVisible == flag) return;
        shown = flag;
        if (mainRenderer != null) mainRenderer.enabled = flag;
        // Hiding also turns the collider off, so a hidden entity neither collides nor triggers.
        if (collider != null) collider.enabled = flag;
    }
    /// <summary>
    /// Visibility used by IsVisible when there is no renderer.
    /// </summary>
    private bool shown = true;
    protected bool IsVisible {
        get {
            if (mainRenderer == null) {
                return shown;
            }
            return mainRenderer.enabled;
        }
    }
    protected void SetMaterial(Material mat) {
        // A null material is ignored, so without a damageMaterial the flash and countdown leave
        // the base material on.
        if (mainRenderer != null && mat != null) {
            mainRenderer.material = mat;
        }
    }
    /// <summary>
    /// Used only for an unpooled destroyedPrefab. Called from Awake and each Restart, it replaces
    /// any previous instance with a fresh inactive copy, so OnDeath only has to move and show it.
    /// </summary>
    protected virtual void PrepareEffects() {
        if (destroyedPrefab != null && !poolDestroyedPrefab) {
            if (destroyEffectInstance != null && destroyDestroyedEffect) {
                Destroy(destroyEffectInstance.gameObject);
                destroyEffectInstance = null;
            }
            destroyEffectInstance = Instantiate(destroyedPrefab) as Transform;
            destroyEffectInstance.gameObject.SetActive(false);
        }
    }
}
}
