// Stand-in for NGUI's UICamera and UIFollowTarget: the hovered object (set by the host) and the follow fields; nothing is drawn.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
}

public class UIFollowTarget : MonoBehaviour
{
    public Camera gameCamera;
    public Camera uiCamera;
    public Transform target;
}
