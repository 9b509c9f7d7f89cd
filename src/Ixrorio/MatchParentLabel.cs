/*
 * Copies the parent UILabel's text into this label on enable and every frame, writing only when
 * the text differs. The parent label is looked up once in Awake, so later reparenting is not
 * followed.
 */
using UnityEngine;

namespace Ixrorio
{
    [RequireComponent(typeof(UILabel))]
    public class MatchParentLabel : MonoBehaviour
    {
        private UILabel label, parentLabel;

        void Awake()
        {
            label = GetComponent<UILabel>();
            if (transform.parent != null)
                parentLabel = transform.parent.GetComponent<UILabel>();
        }

        void OnEnable ()
        {
            MatchParent();
        }
	
        void Update ()
        {
            MatchParent();
        }

        void MatchParent()
        {
            if (label != null && parentLabel != null && 
                label.text.CompareTo(parentLabel.text) != 0)
            {
                label.text = parentLabel.text;
            }
        }
    }
}
