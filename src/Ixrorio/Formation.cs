/*
 * Spawns a grid of pooled entities from a text layout and moves them as a block that rides on this
 * object's own EntMovement. In the layout, a space or a known character advances the column
 * offset, a line break starts a new row further along distance, and other characters are looked up
 * in the paired keys and values lists to choose a prefab. Members are bound to the formation and
 * do not move themselves; LateUpdate sets each one to its start coordinates plus the leader's,
 * optionally adding a sine sway. When no member remains active the leader is disabled, and
 * disabling the formation despawns the members that remain.
 */
using Ixrorio;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrorio
{
	[RequireComponent(typeof(EntMovement))]
	public class Formation : MonoBehaviour
	{
	
		public float offsetSpacing = 32;
		public float distanceSpacing = 2;
		public string layout;
		/// <summary>
		/// Single-character keys pair by index with the prefabs in values.
		/// </summary>
		public List<string> keys = new List<string>();
		public List<EntMovement> values = new List<EntMovement>();
		public bool faceForward;
		public bool snaking;
		public float amplitude = 2f;
		public float frequency = 3f;
		public float curvature = 1f;

		public bool stopsPlayer = false;
	
		/// <summary>
		/// Phase of the snaking wave; Restart sets it to zero.
		/// </summary>
		private float t;
	
		private List<EntMovement> ents = new List<EntMovement>();
		EntMovement movement;
		void Awake() {
			movement = GetComponent<EntMovement>();			
			if (movement != null) {
				// The leader's move and follow transitions are passed on to EventManager as
				// formation events.
				movement.OnMoveEvent += OnMoveEvent;
				movement.OnFollowEvent += OnFollowEvent;
			}			
		}

		void OnDestroy () {
			if (movement != null) {
				movement.OnMoveEvent -= OnMoveEvent;
				movement.OnFollowEvent -= OnFollowEvent;
			}
		}

		void OnMoveEvent() {			
			// occurs when formation starts moving, to allow the client to perform actions like playing sounds, notifying the player, etc..
			EventManager.TriggerFormationMove(this);
		}

		void OnFollowEvent() {
			// occurs when formation starts following, to allow the client to perform actions like playing sounds, notifying the player, etc..
			EventManager.TriggerFormationFollow(this);
		}
		void OnDisable() {
			ClearEnts();
		}

		public int ActiveEnemiesCount {
			get {
				int count = 0;
				for (int i = 0; i < ents.Count; i++) {
					if (ents[i] != null && ents[i].gameObject.activeSelf) {
						count++;
					}
				}
				return count;
			}
		}

		void ClearEnts() {
			// if an entity never gets deactivated before formation finishes, override and destroy it
			for (int i = 0; i < ents.Count; i++) {
				if (ents[i] != null && ents[i].gameObject.activeSelf) {

					// Members are returned to the same "ents" pool that CreateFormation spawns
					// them from.
					PoolManager.Pools["ents"].Despawn(ents[i].transform);
				}
			}
			ents.Clear();
		}

		void Update() {
			if (GameManager.Singleton != null && movement != null) {
				// Retargets the leader every frame so its follow, charge and move checks track the
				// current player target.
				movement.target = GameManager.Singleton.CurrentPlayerTargetMovement;
			}
		}

		public void RemoveEnt(EntMovement ent) {
			ents.Remove(ent);
		}

		/// <summary>
		/// The leader is enabled and reset before members are placed, so their positions start from
		/// the leader's start coordinates.
		/// </summary>
		public void Restart(bool createEnts) {
			movement.enabled = true;
			movement.Reset();
			t = 0;
			if (createEnts) {
				CreateFormation();
				UpdateEntPositions();
			}
		}

		public void CreateFormation() {
			ClearEnts();
			var offset = 0f;
			var distance = 0f;
			// Example: offsetSpacing 32, distanceSpacing 2 and layout "A A\nA" put members at
			// offsets 32 and 96 in row 0, then at offset 32 with distance 2; a "\r\n" pair
			// advances two rows.
			for (int i = 0; i < layout.Length; i++) {
				var c = layout[i];			
				if (c == ' ') {
					offset += offsetSpacing;				
				}
				else 
				if (c == '\n' || c == '\r') {
					offset = 0f;
					distance += distanceSpacing;
												
				}
				else {
					var index = keys.IndexOf(c.ToString());
					// Unknown characters are skipped without advancing the offset.
					if (index >= 0 && index < values.Count) {
						var prefab = values[index];
						offset += offsetSpacing;

						var spawned = PoolManager.Pools["ents"].Spawn(prefab.gameObject);

						var ent = spawned.GetComponent<GameEnt>();
						if (ent != null)
						{							
							// preallocated is set before Restart so that Restart sees it.
							ent.preallocated = true;							
							ent.Restart();							
						}

						var entMovement = spawned.GetComponent<EntMovement>();
						entMovement.startOffset = offset;
						entMovement.startDistance = distance;
						entMovement.faceForward = faceForward;
						entMovement.SetFormation(this);
						entMovement.StopMoving();						
						ents.Add(entMovement);


					}
				} 
			}
		}

		void LateUpdate() {			
			UpdateEntPositions();
		}

		void UpdateEntPositions() {
			if (!movement.enabled) {
				return;
			}

			int activeCount = 0;
			// t advances once a frame, so every ent shares one wave whatever their number.
			if (snaking) {
				t += frequency * Time.deltaTime;
			}
			for (int i = 0; i < ents.Count; i++) {
				if (ents[i] == null)
				{
					continue;
				}

				if (!ents[i].isActiveAndEnabled) {
					continue;
				}

				ents[i].Offset = ents[i].startOffset + movement.Offset;
				if (snaking) {
					// Example: with curvature 1, a row at distance 2 trails row 0 by 2 radians, so
					// rows sway out of step with each other.
					ents[i].Offset += amplitude * Mathf.Sin(t - (ents[i].startDistance * curvature));
				}


				ents[i].Distance = ents[i].startDistance + movement.Distance;
				ents[i].Depth = ents[i].startDepth + movement.Depth;
				
				activeCount++;
			}
			
			// Disabling the leader stops its movement and makes later calls return early; Restart
			// enables it again.
			if (activeCount <= 0)  {
				movement.enabled = false;
			}
		}

	}

}
