using UnityEngine;

namespace Ixrorio {
[RequireComponent(typeof(HyperspaceMovement))]
public class OctopusArm : Obstacle {
	public Octopus octopus;
	public Weapon weapon;
	public float amplitude = 2f;
	public float frequency = 3f;
	public float curvature = 1f;
	public int segments = 10;
	public float centerDistance = 2f;
	
	private LineRenderer lineRenderer;
	private float t;
	
	protected override void Awake() {
		base.Awake();
		movement = GetComponent<HyperspaceMovement>();
		lineRenderer = GetComponent<LineRenderer>();
	}
	
	/// <summary>
	/// Draws the arm as a swaying line from the body out to this arm's depth and moves the weapon
	/// to its tip.
	/// </summary>
	protected void LateUpdate() {
		if (octopus == null) {
			return;
		}
		
		t += frequency * Time.deltaTime;
		for (int i = 0; i < segments; i++) {
			float x = amplitude * Mathf.Sin(t - i * curvature);
			
			// Direction from octopus to this arm.
			Vector3 norm = (cachedTransform.position - octopus.cachedTransform.position).normalized;
			Vector3 dir = Vector3.Cross(norm, octopus.cachedTransform.up);
			
			// Base position of arm plus swaying from frequency.
			Vector3 localPos = norm * (movement.Depth-centerDistance) * i/(segments-1f) + dir * x;
			
			// Position this arm looks like it's in (for 
			// rendering using the same effects as rest of game).
			Vector3 worldPos = octopus.cachedTransform.position + localPos + centerDistance * norm;
			lineRenderer.SetPosition(i, worldPos);
			
			// If this can fire, move the weapon there.
			if (weapon != null && i == segments-1) {
				weapon.cachedTransform.position = worldPos;
			}
		}
	}
	
	protected override void OnDeath(GameEnt attacker, bool showEffect = true, bool bonusMultiplier = false) {
		base.OnDeath(attacker, showEffect, bonusMultiplier);
		if (octopus != null) {
			// Informs the body so it can die when no arms remain.
			octopus.OnLostLimb(this, attacker);
		}
	}
}

}
