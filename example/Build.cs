// What the scene builders share: objects, prefabs and the widgets a screen reads.
using System;
using System.Reflection;
using UnityEngine;

public static class Build
{
    public static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default(Vector3)) {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component {
        return Obj(name, parent).AddComponent<T>();
    }

    // A prefab: kept out of the scene, inactive; Instantiate makes active clones of it.
    public static GameObject Prefab(string name) { return Host.Prefab(name); }

    public static UIButton Button(string name, Transform parent) {
        GameObject go = Obj(name, parent);
        go.AddComponent<SphereCollider>().isTrigger = true;
        return go.AddComponent<UIButton>();
    }

    public static UILabel Label(string name, Transform parent, string text = "") {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    // Gives every unset widget or object field of the screen a child named after the field.
    public static T Fill<T>(T screen) where T : Component {
        foreach (FieldInfo f in screen.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
            if (f.GetValue(screen) as UnityEngine.Object != null) continue;
            Type t = f.FieldType;
            object value = null;
            if (t == typeof(UIButton)) value = Button(f.Name, screen.transform);
            else if (t == typeof(GameObject)) value = Obj(f.Name, screen.transform);
            else if (t == typeof(Transform)) value = Obj(f.Name, screen.transform).transform;
            else if (typeof(UIWidget).IsAssignableFrom(t) || t == typeof(UISlider) || t == typeof(UIToggle) || t == typeof(UIProgressBar))
                value = Obj(f.Name, screen.transform).AddComponent(t);
            if (value != null) f.SetValue(screen, value);
        }
        return screen;
    }
}
