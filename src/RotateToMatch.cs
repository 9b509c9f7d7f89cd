using UnityEngine;

/// <summary>
/// Rolls this object about world Z to follow target's Z angle minus 90 degrees. For example, a
/// target at 120 degrees gives 30 degrees.
/// </summary>
public class RotateToMatch : MonoBehaviour {
	
	public Transform target;

	// Use this for initialization
	void Start () {
		// target must be assigned, or both Start and Update throw.
		transform.rotation = Quaternion.AngleAxis(target.rotation.eulerAngles.z - 90, Vector3.forward);
	}
	
	// Update is called once per frame
	void Update () {
		transform.rotation = Quaternion.AngleAxis(target.rotation.eulerAngles.z - 90, Vector3.forward);
	}
}
