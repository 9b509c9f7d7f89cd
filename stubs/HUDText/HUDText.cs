// Small working replacement for NGUI HUD Text's HUDText: keeps the entries it shows (text, color, time) and drops them when their time runs out.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    public class Entry
    {
        public string text;
        public Color color;
        public float time;
        public float stay;
    }

    // how long an entry lasts after its stay, in unscaled seconds
    const float Fade = 1f;

    public List<Entry> list = new List<Entry>();

    public void Add(object obj, Color c, float stayDuration)
    {
        list.Add(new Entry { text = obj.ToString(), color = c, time = Time.unscaledTime, stay = stayDuration });
    }

    public void Add(object obj, Color c)
    {
        Add(obj, c, 0f);
    }

    void Update()
    {
        list.RemoveAll(e => Time.unscaledTime > e.time + e.stay + Fade);
    }
}
