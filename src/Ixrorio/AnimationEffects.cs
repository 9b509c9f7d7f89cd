using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace Ixrorio
{
	/// <summary>
	/// AnimationEffects monobehavior.  This script should be attached to a top level game object on
	/// an animation.  It will have the following features:
	///  * Provide a list of nodes you can bind effects to.  
	///  * Provide a list of effects you wish to spawn
	///  * Bind an effect to a particular node at any point in time
	///  * Spawn the bound effect positioned at the node in world space (not parented)
	///  * Spawn the bound effect positioned/rotated at the current node, but parented to it.  
	/// If you decide to stop using this as a terminology, please change it in the AnimEventHandler accordingly.
	/// </summary>
	public class AnimationEffects : MonoBehaviour
	{
		/// <summary>
		/// Stays null until bindNode succeeds. While it is null, positionEffect and parentEffect
		/// only log and spawn nothing.
		/// </summary>
		private Transform currentNode = null;
		
		
		/// <summary>
		/// List of nodes that this component monitors.  They should all be direct
		/// children of the game object hosting this monobehaviour.
		/// </summary>
		public List<Transform> nodes = new List<Transform>();
		/// <summary>
		/// The pool effects to add to the pool.  These will be positioned at 
		/// the currently bound node
		/// </summary>
		public List<GameObject> poolEffects = new List<GameObject>();
		

		void Start()
		{
			// Preloading only happens when a preloader exists. Spawning still looks up the
			// "effects" pool by name, so that pool must exist either way.
			if(ObjectPreloader.Singleton != null)
			{
				for(int effectIndex = 0; effectIndex < poolEffects.Count; ++effectIndex)
				{
					ObjectPreloader.Singleton.Preload("effects", poolEffects[effectIndex]);
				}
			}
		}
		
		/// <summary>
		/// Binds a node to the specified index within the nodes array.  This node will be the target for
		/// gameobject instantiations.
		/// </summary>
		/// <param name='index'>
		/// Index into the nodes array
		/// </param>
		public void bindNode(int index)
		{
			// An out-of-range index only logs and leaves the previously bound node in place, so
			// later effects still spawn at the old node.
			if(index >= 0 && index < nodes.Count)
			{
				currentNode = nodes[index];
			}
			else
			{
				Debug.Log("Invalid animation effect index " + index);
			}
		}
		
		/// <summary>
		/// Positions the effect at the currently bound node.
		/// </summary>
		/// <param name='effect'>
		/// Effects.  Must be registered in the poolEffects list, to avoid instantiation costs at runtime.
		/// </param>
		public void positionEffect(GameObject effect)
		{
			InstantiateEffect(effect, currentNode, false);
		}
		
		/// <summary>
		/// Parents the effect to the currently bound node.
		/// </summary>
		/// <param name='effect'>
		/// Effects.  Must be registered in the poolEffects list, to avoid instantiation costs at runtime.
		/// </param>
		public void parentEffect(GameObject effect)
		{
			InstantiateEffect(effect, currentNode, true);
		}
		
		/// <summary>
		/// Does the effect instantiation routine
		/// </summary>
		/// <param name='effect'>
		/// Effect.
		/// </param>
		/// <param name='node'>
		/// Node.
		/// </param>
		/// <param name='isParented'>
		/// If set to <c>true</c> is parented.  If false, the effect will receive the node's position and rotation.
		/// </param>
		void InstantiateEffect(GameObject effect, Transform node, bool isParented)
		{
			if(node != null)
			{
				// Every effect spawned here is sent back to the pool two seconds later, whatever
				// the length of its own animation.
				Transform e = PoolManager.Pools["effects"].Spawn(effect);
				PoolManager.Pools["effects"].Despawn(e, 2f);

				if(e == null)
				{
					return;
				}

				if(isParented)
				{
					// The parented effect follows the node from then on, starting at the node's
					// local origin.
					e.parent = node;
					e.localPosition = Vector3.zero;
				}
				else
				{
					// Detached, it keeps the node's pose from this moment and does not follow
					// later node movement.
					e.parent = null;
					e.position = node.position;
					e.rotation = node.rotation;
				}
			}
			else
			{
				Debug.Log("Undefined animation effect node");
			}
			
		}
	}
}
