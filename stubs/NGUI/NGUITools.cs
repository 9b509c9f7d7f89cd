// Stand-in for NGUI's NGUITools: activation, child destruction and the sound volume kept in PlayerPrefs.
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume {
        get { return PlayerPrefs.GetFloat("Sound", 1f); }
        set { PlayerPrefs.SetFloat("Sound", value); }
    }

    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
    }

    public static void DestroyChildren(Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; i--) Object.Destroy(t.GetChild(i).gameObject);
    }
}
