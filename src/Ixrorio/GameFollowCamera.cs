/*
 * Moves this object smoothly after a target once OnPreGame sets started; nothing moves before
 * that. Each LateUpdate eases position and rotation toward the target by a factor of frame time
 * times currentSpeed. A temporary pull-back along the target's forward axis and a random shake are
 * mixed in. EventManager events drive the state: OnPreGame resets and starts following, OnShake
 * sets shake, and a health drop starts a pull-back.
 */
using UnityEngine;

namespace Ixrorio {
public class GameFollowCamera : MonoBehaviour {
    public Transform target;
    public float speed = 1;
    public bool startAtTarget;
    public float startSpeed = 0.5f;
    public float startDuration = 1;
    public float pulloutDistance = 15;
    private float currentSpeed;
    private float t;
    private float shakeDecay;
    private float shakeIntensity;
    /// <summary>
    /// Pull-back progress from 0 to 1; starting at 1 means no pull-back.
    /// </summary>
    private float lastPullout = 1;
    private TiltTransform tiltEffect;
    private Transform defaultTarget;
    private bool started;
    public Transform cachedTransform;
    /// <summary>
    /// The handlers are removed in OnDestroy, so the events do not keep calling a destroyed camera.
    /// </summary>
    void Awake() {
        cachedTransform = transform;
        EventManager.OnShake += OnShake;
        EventManager.OnPreGame += OnPreGame;
        EventManager.OnPlayerHealthChanged += OnPlayerHealthChanged;
        tiltEffect = GetComponent<TiltTransform>();
        defaultTarget = target;
    }
    void OnDestroy() {
        EventManager.OnShake -= OnShake;
        EventManager.OnPreGame -= OnPreGame;
        EventManager.OnPlayerHealthChanged -= OnPlayerHealthChanged;
    }
    void Start() {
        if (target != null && startAtTarget) {
            cachedTransform.position = target.position;
            cachedTransform.rotation = target.rotation;
        }
        currentSpeed = speed;
    }
    void LateUpdate() {
        if (target == null) {
            return;
        }
        if (!started) {
            return;
        }
        if (!startAtTarget) {
            t += Time.deltaTime;
            // Lerp clamps its factor, so speed is reached after startDuration; with defaults, 0.5
            // s in gives 0.75.
            currentSpeed = Mathf.Lerp(startSpeed,speed,t/startDuration);
        }
        Quaternion tilt = Quaternion.identity;
        if (tiltEffect != null) {
            tilt = tiltEffect.CurrentTilt;
        }
        float pullout = 0;
        if (lastPullout < 1) {
            lastPullout += Time.deltaTime;
            // Rises from 0 to a peak and back to 0 over one second; with 15, the pull-back is 15
            // units at 0.5 s.
            pullout = pulloutDistance * Mathf.Sin(lastPullout * Mathf.PI);
        }
        Vector3 vLerp = Vector3.Lerp(cachedTransform.position,target.position-pullout*target.forward,Time.deltaTime * currentSpeed);
        Quaternion qLerp = Quaternion.Slerp(cachedTransform.rotation,target.rotation*tilt,Time.deltaTime * currentSpeed);
        if (shakeIntensity > 0) {
            cachedTransform.position = vLerp + Random.insideUnitSphere * shakeIntensity;
            // Shake adds noise straight to the quaternion components. The intensity drops by
            // shakeDecay each frame, not each second.
            cachedTransform.rotation = new Quaternion(qLerp.x + Random.Range(-shakeIntensity,shakeIntensity) * .2f,
                                                      qLerp.y + Random.Range(-shakeIntensity,shakeIntensity) * .2f,
                                                      qLerp.z + Random.Range(-shakeIntensity,shakeIntensity) * .2f,
                                                      qLerp.w + Random.Range(-shakeIntensity,shakeIntensity) * .2f);
            shakeIntensity -= shakeDecay;
        } else {
            cachedTransform.position = vLerp;
            cachedTransform.rotation = qLerp;
        }
    }
    private void OnPreGame() {
        target = defaultTarget;
        shakeIntensity = 0;
        shakeDecay = 0;
        lastPullout = 0;
        started = true;
    }
    private void OnPlayerHealthChanged(int health,int startHealth) {
        if (health < startHealth) {
            lastPullout = 0;
        }
    }
    private void OnShake(float intensity,float decay) {
        // Overlapping shakes keep the strongest intensity and the slowest nonzero decay, so a weak
        // shake never cuts a strong one short; a shake that has died out leaves no decay behind.
        shakeDecay = shakeDecay > 0 && shakeIntensity > 0 ? Mathf.Min(decay,shakeDecay) : decay;
        shakeIntensity = Mathf.Max(intensity,shakeIntensity);
    }
}
}
