// Small working replacement for Energy Bar Toolkit's EnergyBar and its NGUI anchor: a fill value kept in 0..1.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    [SerializeField] float valueF = 1f;

    public float ValueF {
        get { return valueF; }
        set { valueF = Mathf.Clamp01(value); }
    }
}

public class EnergyBarToolkitNGUIAnchor : MonoBehaviour
{
    public EnergyBar energyBar;
}
