// Stand-in for NGUI's EventDelegate: a list entry wrapping a callback, added once and executed in order.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate d in list) {
            if (d.mCallback == callback) return d;
        }
        EventDelegate e = new EventDelegate(callback);
        list.Add(e);
        return e;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        // by index: a callback may add to the list
        for (int i = 0; i < list.Count; i++) {
            if (list[i] != null && list[i].mCallback != null) list[i].mCallback();
        }
    }
}
