using UnityEngine;
using PathologicalGames;

namespace Ixrorio
{
	[RequireComponent (typeof (CurvySpline))]
	public class HyperspaceGenerator : MonoBehaviour {
		public float splineLength = 200;
		public float distanceBetweenSegments = 10;
		public float controlPointRandomDistance = 5;
		public Transform endPrefab;
		public Transform endGate;
		public ZoneStart zoneStartPrefab;
		public bool isPregeneratedSpline = false;
		public float maxSplineOffset = 7;
		public Zone[] zones;
		public float startDistance;
		public Transform primaryMesh;
		public bool useThemedMaterial = true;
		private CurvySpline spline;
		private Material startMaterial;

		public CurvySpline Spline
		{
			get {
				// Falls back to GetComponent so callers that run before Awake still get the
				// spline.
				return (spline != null) ? spline : GetComponent<CurvySpline>();
			}
		}
		
		public float TotalDistance
		{
			get {
				CurvySpline curSpline = Spline;
				return (curSpline != null) ? curSpline.Length : 0;
			}
		}
		
		void Awake()
		{
			spline = Spline;
		}
		
		// Use this for initialization
		void Start ()
		{
			EventManager.OnGameStart += OnGameStart;
			if (!isPregeneratedSpline)
				CreateSpline();
			spline.RefreshImmediately();
			
			// Apply themed material
			if (primaryMesh != null)
			{
				if (useThemedMaterial && HyperspaceManager.Singleton != null)
					primaryMesh.renderer.material = HyperspaceManager.Singleton.ThemedMaterial;
				
				// Read back after the themed assignment so OnGameStart restores the themed
				// material, not the prefab's.
				startMaterial = primaryMesh.renderer.material;
			}
		}

		void OnDestroy()
		{
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void OnGameStart()
		{
			if (primaryMesh != null)
				primaryMesh.renderer.material = startMaterial;
		}
		
		public void CreateSpline()
		{
			spline = GetComponent<CurvySpline>();
			spline.Segments.Clear();
			spline.Clear();
			spline.RefreshImmediately();
			
			// Segment count is floored then incremented, so 200 / 10 gives 21 control points; the
			// first two and the final one skip the random sideways jitter.
			int numSplineSegments = (int)(splineLength / distanceBetweenSegments) + 1;
			for (int i = 0; i < numSplineSegments; i++)
			    AppendSegment(i >= (numSplineSegments - 1));

			// update the mesh
			SplinePathMeshBuilder mesher = GetComponent<SplinePathMeshBuilder>();
			if (mesher != null)
				mesher.Refresh();
		}
		
		public void CreateZones(float gameDifficulty)
		{
			Spline.RefreshImmediately();
			float start = 0;
			float length = Spline.Length;
			for (int i = 0; i < zones.Length; i++)
			{
				Zone zone = zones[i];
				zone.NormalizeLiklihoods(gameDifficulty);
				
				// Zones past the spline's length are skipped, but their likelihoods were already
				// normalized above.
				if (start >= length)
					break;
				
				// Create a zone start
				if (zoneStartPrefab != null)
				{
					ZoneStart zoneStart = Instantiate(zoneStartPrefab) as ZoneStart;
					zoneStart.transform.position = spline.InterpolateByDistance(start);
					zoneStart.transform.rotation = spline.GetOrientationFast(spline.DistanceToTF(start));
					zoneStart.zone = zone;
				}
				
				float dist = 0;
				if ((zone.spacing > 0) && (zone.ents.Length > 0))
				{
					// Strict comparison means no ent lands exactly on the zone's end; with spacing
					// 10 and totalDistance 30, ents sit at 10 and 20 only.
					while (dist + zone.spacing < zone.totalDistance)
					{
						dist += zone.spacing;
						if ((start + dist) >= length)
							break;

						bool centered;
						bool randomizeOffset;
						Transform ent = zone.RandomEnt(out centered, out randomizeOffset);
						if (ent != null)
						{
							// A centered ent gets a negative angle, which keeps a non-moving ent on the
							// spline centre. An angle of 0 is used when offset randomization is off,
							// which still pushes non-moving ents maxSplineOffset along the up direction.
							SpawnEnt(ent, start + dist, centered ? -1 : (randomizeOffset ? Random.Range(0, 2 * Mathf.PI) : 0));
						}
					}
					
					start += zone.totalDistance;
				}
				else
				{
					start += zone.totalDistance;
				}
			}
			
			// Spawn the end prefab
			if (endPrefab != null)
			{
				Transform endMesh = Spline.LastVisibleControlPoint.Transform;
				Instantiate(endPrefab, endMesh.position, spline.GetOrientationFast(1));
			}
			
			// Spawn the end gate
			if (endGate != null)
			{
				// Placed 5 units before the spline's end, in local distance; SpawnEnt adds
				// startDistance for moving ents.
				SpawnEnt(endGate, Spline.TFToDistance(1) - 5, 0);
			}
		}
		
		void AppendSegment(bool lastSegment)
		{ 
		    CurvySplineSegment segment = spline.Add();
			// The first point stays where Add puts it, at the spline's origin, where the tunnel
			// before this one ends.
			if (spline.Count > 1)
			{
			    Vector3 offset = Vector3.right * distanceBetweenSegments;
			    // The second point and the last point stay level so the tunnel begins and ends
			    // along the x axis.
			    if ((spline.Count > 2) && !lastSegment)
			    {
			        offset += Vector3.up * Random.Range(-controlPointRandomDistance, controlPointRandomDistance);
			        offset += Vector3.forward * Random.Range(-controlPointRandomDistance, controlPointRandomDistance);
			    }
				
			    // The offset is applied to the previous point.
			    CurvySplineSegment last = spline.ControlPoints[spline.Count - 2];
				segment.Position = last.Transform.position + offset;
			}
			spline.RefreshImmediately();
		}
		
		void SpawnEnt(Transform prefab, float distance, float angle)
		{
			Transform ent = PoolManager.Pools["ents"].Spawn(prefab);
			
			// Get the game ent and restart
			GameEnt myEnt = ent.GetComponent<GameEnt>();
			if (myEnt != null)
				myEnt.Restart();
			
			// Get the hyperspace movement script
			HyperspaceMovement hyperMovement = ent.GetComponentInChildren<HyperspaceMovement>();
			if (hyperMovement != null)
			{
				if (HyperspaceShip.Singleton != null)
					hyperMovement.target = HyperspaceShip.Singleton.movement;
				hyperMovement.Offset = Mathf.Rad2Deg * angle;
				// Moving ents use world distance across all tunnels, so this tunnel's
				// startDistance is added here.
				hyperMovement.Distance = distance + startDistance;
				hyperMovement.Initialize();
			}
			else
			{
			    float tf = spline.DistanceToTF(distance);
				Vector3 extraOffset = Vector3.zero;
				// A negative angle disables the sideways offset and keeps a static ent on the
				// spline centre.
				if (angle >= 0)
				{
					Vector3 tangent = spline.GetTangent(tf);
					Vector3 side = Vector3.Cross(Vector3.up, tangent);
				    Vector3 up = Vector3.Cross(side, tangent);
					
					extraOffset = maxSplineOffset * (Mathf.Cos(angle) * up + Mathf.Sin(angle) * side);
				}
				
				ent.position = spline.Interpolate(tf) + extraOffset;
				ent.rotation = spline.GetOrientationFast(tf);
			}
			
			// Move enemies
			Formation formation = ent.GetComponent<Formation>();
			if (formation != null)
				formation.Restart(true);
		}
		
		[System.Serializable]
		public class Zone
		{
			[System.Serializable]
			public class ZoneEnt
			{
				public Transform prefab;
				public float p; // base liklihood to choose it, does not have to total 1
				public float difficulty;
				public bool isCentered;
				public float normalizedLiklihood;
				public bool randomizeOffset = true;
				
				public float Liklihood(float gameDifficulty)
				{
					// Zero or negative difficulty means the ent is equally likely at any game
					// difficulty.
					if (difficulty <= 0)
						return p;
					// The divisor is at least 1, so weight drops as difficulty strays from the
					// game's, for example p 2, difficulty 3, game 1 gives 2 / 3.
					float divisor = Mathf.Abs(difficulty - gameDifficulty) + 1;
					return p / divisor;
				}
			}
			
			public enum Type
			{
				Normal,
				BossFight
			}
			
			public ZoneEnt[] ents;
			public float spacing;
			public float totalDistance;
			public Type type;
			
			public void NormalizeLiklihoods(float gameDifficulty)
			{
				if (ents == null)
					return;
				
				float total = 0;
				for (int i = 0; i < ents.Length; i++)
				{
					ZoneEnt ent = ents[i];
					ent.normalizedLiklihood = ent.Liklihood(gameDifficulty);
					total += ent.normalizedLiklihood;
				}
				
				// With an all-zero total the weights stay unnormalized and RandomEnt may return
				// null.
				if (total > 0)
				{
					for (int i = 0; i < ents.Length; i++)
						ents[i].normalizedLiklihood /= total;
				}
			}
			
			// Returns a randomized prefab
			// Out:
			// bool: true if this enemy bloc is to be centered
			// bool: true if this enemy bloc should be randomized
			public Transform RandomEnt(out bool centered, out bool randomizedOffset)
			{
				float randomValue = Random.value;
				float total = 0;
				for (int i = 0; i < ents.Length; i++)
				{
					ZoneEnt ent = ents[i];
					// Cumulative pick over normalized weights; rounding can leave a sliver above
					// the sum that falls through to null.
					if (randomValue <= (total + ent.normalizedLiklihood))
					{
						centered = ent.isCentered;
						randomizedOffset = ent.randomizeOffset;
						return ent.prefab;
					}
					total += ent.normalizedLiklihood;
				}
				
				// Reached only when no ent covered the random value; callers must skip a null
				// prefab.
				centered = false;
				randomizedOffset = false;
				return null;
			}
		}
	}
}
