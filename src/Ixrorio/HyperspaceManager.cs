/*
 * Strings tunnel prefabs end to end into one path measured by a single distance along it. Awake
 * creates the entity pools, picks the material theme that generators read through ThemedMaterial,
 * and appends the start tunnel. Update appends a weighted random tunnel whenever the ship is in
 * the last active one, and deactivates the oldest once the ship has reached the third. Every query
 * maps a global distance to one tunnel, then to that tunnel's spline by subtracting its
 * startDistance.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

namespace Ixrorio
{
	public class HyperspaceManager : MonoBehaviour {
		public List<Transform> tunnelPrefabs = new List<Transform>();
		public Transform startTunnel;
		/// <summary>
		/// Kept in append order, so each tunnel's startDistance equals the previous tunnel's end.
		/// </summary>
		private List<HyperspaceGenerator> activeTunnels = new List<HyperspaceGenerator>();
		private static HyperspaceManager singleton;
		
		// Themes
		public Material[] tunnelThemes;
		Material currentTheme;

		public static HyperspaceManager Singleton
		{
			get { return singleton; }
		}
		
		// The theme that was selected
		public Material ThemedMaterial
		{
			get { return currentTheme; }
		}
		
		// Use this for initialization
		void Awake () {
			PoolManager.Pools.Create("ents");
			PoolManager.Pools.Create("effects");
			
			singleton = this;
			
			// Choose 1 theme
			int tunnelThemeIndex = Random.Range(0, tunnelThemes.Length);
			currentTheme = tunnelThemes[tunnelThemeIndex];
			
			// Append the start tunnel
			AppendTunnel(startTunnel);
		}
		
		// Update is called once per frame
		void Update () {
			if ((HyperspaceShip.Singleton != null) && IsLastTunnel(HyperspaceShip.Singleton.Distance))
			{
				// Clean out the tunnels behind us
				int currentTunnelIndex = GetTunnelIndexAt(HyperspaceShip.Singleton.Distance);
				// An index above 1 means two tunnels lie behind the ship; only the oldest is
				// dropped per frame.
				if (currentTunnelIndex > 1)
				{
					Debug.Log("removing tunnel");
					HyperspaceGenerator eaten = activeTunnels[0];
					RemoveActiveTunnel(eaten);
				}
				
				// Make sure we have enough tunnels
				if (tunnelPrefabs.Count <= 0)
				{
					Debug.Log("no remaining tunnels");
					return;
				}
				
				// Create a new tunnel
				Transform randomTunnel = RandomTunnel();
				// When no eligible prefab exists nothing is appended, so the check repeats every
				// frame while the ship stays in the last tunnel.
				if (randomTunnel != null)
					AppendTunnel(randomTunnel);
			}
		}
		
		void OnDestroy()
		{
			singleton = null;
		}
		
		Transform RandomTunnel()
		{
			NormalizeTunnelLiklihoods();
			
			// Choose a tunnel
			float randomValue = Random.value;
			float total = 0;
			for (int i = 0; i < tunnelPrefabs.Count; i++)
			{
				Transform tunnelPrefab = tunnelPrefabs[i];
				Tunnel tunnel = tunnelPrefab.GetComponent<Tunnel>();
				// Prefabs without a Tunnel component or not at the current difficulty are never
				// chosen and add nothing to the running total.
				if ((tunnel == null) || !tunnel.IsCurrentDifficulty)
					continue;
				
				// Cumulative walk: with normalized weights 0.25 and 0.75, a random value of 0.5
				// skips the first (0.5 > 0.25) and picks the second (0.5 <= 1.0).
				if (randomValue <= (total + tunnel.NormalizedLiklihood))
				{
					return tunnelPrefab;
				}
				total += tunnel.NormalizedLiklihood;
			}
			return null;
		}
		
		void NormalizeTunnelLiklihoods()
		{
			float total = 0;
			for (int i = 0; i < tunnelPrefabs.Count; i++)
			{
				Transform tunnelPrefab = tunnelPrefabs[i];
				Tunnel tunnel = tunnelPrefab.GetComponent<Tunnel>();
				if ((tunnel != null) && tunnel.IsCurrentDifficulty)
				{
					total += tunnel.liklihood;
				}
			}
			
			// With a zero total the previous normalized values stay as they were.
			if (total > 0)
			{
				for (int i = 0; i < tunnelPrefabs.Count; i++)
				{
					Transform tunnelPrefab = tunnelPrefabs[i];
					Tunnel tunnel = tunnelPrefab.GetComponent<Tunnel>();
					if ((tunnel != null) && tunnel.IsCurrentDifficulty)
					{
						tunnel.NormalizedLiklihood = tunnel.liklihood / total;
					}
				}
			}
		}

		
		void RemoveActiveTunnel(HyperspaceGenerator tunnel)
		{
			Transform tunnelTransform = tunnel.transform.parent;
			if (tunnelTransform == null)
				Debug.Log("parent is null");
			else
			{
				tunnelTransform.gameObject.SetActive(false);
				
				// Add back to the pool unless its the start tunnel
				if (tunnelTransform != startTunnel)
					tunnelPrefabs.Add(tunnelTransform);
			}
			
			// Remove the tunnel
			activeTunnels.Remove(tunnel);
		}
		
		bool IsLastTunnel(float distance)
		{
			if (activeTunnels.Count <= 0)
				return true;
			return GetTunnelAt(distance) == activeTunnels[activeTunnels.Count - 1];
		}
		
		void AppendTunnel(Transform tunnel)
		{
			// Taking the prefab out of the pool keeps an active tunnel from being picked again
			// until it is removed.
			if (tunnelPrefabs.Contains(tunnel))
				tunnelPrefabs.Remove(tunnel);
			
			// Passing true also finds generators on inactive objects, which removed tunnels are.
			HyperspaceGenerator[] gens = tunnel.GetComponentsInChildren<HyperspaceGenerator>(true);
			if (gens.Length <= 0)
				return;
			
			HyperspaceGenerator gen = gens[0];
			tunnel.gameObject.SetActive(true);
			
			float distance = 0;
			Vector3 lastDestination = Vector3.zero;
			// Start distance and position are read before the new generator is added; afterwards
			// TotalDistance would resolve to the new tunnel itself.
			if (activeTunnels.Count > 0)
			{
				distance = TotalDistance;
				lastDestination = InterpolateByDistance(distance);
			}
			gen.startDistance = distance;
			tunnel.position = lastDestination;
			
			activeTunnels.Add(gen);
			
			float difficulty = (GameManager.Singleton != null) ? GameManager.Singleton.CurrentDifficulty : 0;
			// Zones are spawned only after startDistance is set, because SpawnEnt adds it to each
			// ent's distance.
			gen.CreateZones(difficulty);
		}
		
		int GetTunnelIndexAt(float distance)
		{
			for (int i = 0; i < activeTunnels.Count; i++)
			{
			    if (activeTunnels[i] != null)
                {
    				HyperspaceGenerator tunnel = activeTunnels[i];
    				// With tunnels covering 0–200 and 200–350: 200 gives 0 since ends are
    				// inclusive, 250 gives 1, 400 falls through to the last index 1, and -5 gives
    				// -1.
    				if (distance < tunnel.startDistance)
    					return -1;
    				if (distance <= (tunnel.startDistance + tunnel.TotalDistance))
    					return i;
                }
			}
			return activeTunnels.Count - 1;
		}
		
		public HyperspaceGenerator GetTunnelAt(float distance)
		{
			int index = GetTunnelIndexAt(distance);
			if ((index >= 0) && (activeTunnels.Count > 0))
			{
			    if ((index < activeTunnels.Count) && (activeTunnels[index] != null))
    				return activeTunnels[index];
				else if (activeTunnels[activeTunnels.Count - 1] != null)
					return activeTunnels[activeTunnels.Count - 1];
			}
			return null;
		}
		
		public float TotalDistance
		{
			get {
				if (activeTunnels.Count <= 0)
						return 0;
				
				HyperspaceGenerator tunnel = activeTunnels[activeTunnels.Count - 1];
				return tunnel.startDistance + tunnel.TotalDistance;
			}
		}

		public Vector3 InterpolateByDistance(float distance)
		{
			HyperspaceGenerator tunnel = GetTunnelAt(distance);
	        // An uninitialized spline yields the origin rather than a spline lookup.
	        if ((tunnel != null) && (tunnel.Spline.IsInitialized))
                return tunnel.Spline.InterpolateByDistance(distance - tunnel.startDistance);
            return Vector3.zero;
		}

		public Quaternion GetOrientationFast(float distance)
		{
			HyperspaceGenerator tunnel = GetTunnelAt(distance);
	        if ((tunnel != null) && (tunnel.Spline.IsInitialized))
                return tunnel.Spline.GetOrientationFast(tunnel.Spline.DistanceToTF(distance - tunnel.startDistance));
            return Quaternion.identity;
		}
		
		public void InterpolateByDistance(float distance, out Vector3 pos, out Quaternion rot)
		{
		    HyperspaceGenerator tunnel = GetTunnelAt(distance);
            if ((tunnel != null) && (tunnel.Spline.IsInitialized))
            {
                // The TF value is computed once and shared by position and orientation.
                float percentage = tunnel.Spline.DistanceToTF(distance - tunnel.startDistance);
                pos = tunnel.Spline.Interpolate(percentage);
                rot = tunnel.Spline.GetOrientationFast(percentage);
            }
            else
            {
                pos = Vector3.zero;
                rot = Quaternion.identity;
            }
		}
	}
}
