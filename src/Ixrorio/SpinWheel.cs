/*
 * Runs a physics prize wheel. Pressing the button starts a warmup with a small torque capped at 10
 * rad/s until the mouse is released, and Spin then applies a random torque. Trigger contacts with
 * SpinWheelReward colliders set currentReward and highlight it. While spinning, drag rises toward
 * 2, and below 10 rad/s magnetic torque pulls between the current slot and its nearer neighbor.
 * Once the current slot is within 0.25 and the wheel is slow, BeginStop pulls the winner in for a
 * second, and StopSpin raises OnSpinEnd with that reward.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrorio
{
	[RequireComponent(typeof(Rigidbody))]
	public class SpinWheel : MonoBehaviour {
		public Rigidbody wheelBody;
		public PressDownButton spinButton;
		public Transform wheelRender;

		public float spinTorqueMin = 125;
		public float spinTorqueMax = 200;
		public float magneticForce = 20;

		public delegate void SpinEnd(SpinWheelReward reward);
		public event SpinEnd OnSpinEnd;

		public List<SpinWheelReward> slots = new List<SpinWheelReward>();

		private bool startedSpin;
		private bool beginStop;
		private bool isWarmup;
		private float lastSpin;

		private SpinWheelReward currentReward;
		private Transform cachedTransform;

		void Start ()
		{
			cachedTransform = transform;
			spinButton.OnButtonDown += SpinWarmup;
		}

		void Update ()
		{
			if (startedSpin && !beginStop) {
				lastSpin += Time.deltaTime;
				// The half-second grace after Spin keeps the wheel from stopping right away on the
				// slot it starts beside.
				if (lastSpin > 0.5f && currentReward != null) {
					float dist = Vector3.Distance(currentReward.transform.position, transform.position);
					if (dist < 0.25f) {
						// A sqrMagnitude below 0.25 means an angular speed under 0.5 rad/s.
						if (wheelBody.angularVelocity.sqrMagnitude < 0.25f) BeginStop();
					}
				}
				// Drag climbs from the 0 set in Spin toward 2.
				wheelBody.angularDrag = Mathf.Lerp(wheelBody.angularDrag, 2, Time.deltaTime);
			}

			// Releasing the mouse anywhere ends the warmup and spins.
			if (isWarmup && Input.GetMouseButtonUp(0)) {
				Spin();
			}

			if (wheelRender != null && wheelBody != null) {
				wheelRender.transform.rotation = wheelBody.rotation * Quaternion.AngleAxis(90, Vector3.left);
			}
		}

		void FixedUpdate ()
		{
			if (isWarmup) {
				// The same warmup torque is applied every physics step; maxAngularVelocity 10 caps
				// the resulting speed.
				wheelBody.AddRelativeTorque(10 * Vector3.up);
				return;
			}

			if (currentReward != null&& startedSpin) {
				float dist = Vector3.Distance(currentReward.transform.position, cachedTransform.position);
				float forceTowardsWinner = Mathf.Sign(currentReward.transform.position.x - cachedTransform.position.x);
				if (beginStop) {
					// During the stop phase the velocity is zeroed every step, and a torque
					// growing with distance, signed by the x side, draws the winner to the center.
					wheelBody.angularVelocity = Vector3.zero;
					wheelBody.AddRelativeTorque(Vector3.up * 100 * dist * forceTowardsWinner);
				} else {
					// Magnetism acts only below 10 rad/s (sqrMagnitude 100).
					if (wheelBody.angularVelocity.sqrMagnitude < 100) {
						int index = slots.IndexOf(currentReward);
						if (index >= 0) {
							int l = index + 1;
							int r = index - 1;
							// Neighbors wrap around the list: with 8 slots, index 0 gives r = -1,
							// which maps to slot 7, and index 7 gives l = 8, which maps to slot 0.
							SpinWheelReward slotL = slots[l>=0 ? l % slots.Count : slots.Count+l];
							SpinWheelReward slotR = slots[r>=0 ? r % slots.Count : slots.Count+r];
							float distL = Vector3.Distance(slotL.transform.position, cachedTransform.position);
							float distR = Vector3.Distance(slotR.transform.position, cachedTransform.position);
							SpinWheelReward neighborSlot = distL < distR ? slotL : slotR;
							float neighborDist = distL < distR ? distL : distR;
							if (dist > 0 && neighborDist > 0) {
								float forceTowardsNeighbor = Mathf.Sign(neighborSlot.transform.position.x - cachedTransform.position.x);
								// Each pull scales with inverse distance, so the closer slot
								// dominates the combined torque.
								float magnetForce = forceTowardsWinner / dist + forceTowardsNeighbor / neighborDist;
								wheelBody.AddRelativeTorque(Vector3.up * magneticForce * magnetForce);
							}
						}
					}
				}
			}
		}

		private void BeginStop ()
		{
			beginStop = true;
			Invoke("StopSpin", 1.0f);
		}

		private void StopSpin ()
		{
			// Listeners receive currentReward, which is null if no slot has been touched.
			if (OnSpinEnd != null) OnSpinEnd(currentReward);
			wheelBody.angularVelocity = Vector3.zero;
			startedSpin = false;
			beginStop = false;
		}

		public void SpinWarmup ()
		{
			// A warmup request during a spin is ignored.
			if (!startedSpin) {
				wheelBody.maxAngularVelocity = 10;
				isWarmup = true;
			}
		}

		public void Spin ()
		{
			if (startedSpin) return;

			if (wheelBody != null) {
				float torque = Random.Range(spinTorqueMin, spinTorqueMax);
				wheelBody.angularDrag = 0;
				// The cap rises from the warmup limit of 10 to 2000 so the spin torque is not
				// clipped.
				wheelBody.maxAngularVelocity = 2000;
				wheelBody.angularVelocity = Vector3.zero;
				wheelBody.AddRelativeTorque(Vector3.down * torque);
			}
			startedSpin = true;
			lastSpin = 0;
			isWarmup = false;

			// The button stays hidden until EnableSpin(true) is called.
			spinButton.gameObject.SetActive(false);
		}

		public void EnableSpin (bool flag)
		{
			spinButton.gameObject.SetActive(flag);
		}

		void OnTriggerEnter (Collider other)
		{
			if (other.GetComponent<SpinWheelReward>() != null) {
				// Only the latest slot touched stays highlighted.
				if (currentReward != null) currentReward.Activate(false);
				currentReward = other.GetComponent<SpinWheelReward>();
				currentReward.Activate(true);
			}
		}
	}
}
