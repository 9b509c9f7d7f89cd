// Stand-in for the Unity engine's player loop: messages by reflection, frames, Instantiate, Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> sceneOrder = new List<string>();
        internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        internal static AsyncOperation syncLoad;
        static List<Component> deferred;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static IEnumerable<GameObject> SceneObjects() {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.transform.root.gameObject.asset) yield return go;
        }

        // ---- messages ----

        internal static MethodInfo Find(Type type, string name, bool withArg) {
            string key = type.FullName + "." + name + (withArg ? "(1)" : "");
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType) {
                MethodInfo other = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name || m.GetParameters().Length > 1) continue;
                    if ((m.GetParameters().Length == 1) == withArg) { found = m; break; }
                    other = m;
                }
                if (found == null) found = other;
            }
            methods[key] = found;
            return found;
        }

        // Calls a message on target if it has one; a coroutine-returning message is started as a coroutine.
        internal static bool Call(object target, string name, object arg = null, bool withArg = false) {
            MethodInfo m = Find(target.GetType(), name, withArg || arg != null);
            if (m == null) return false;
            object result = Invoke(target, m, arg);
            if (result is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
            return true;
        }

        internal static object Invoke(object target, MethodInfo m, object arg) {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try {
                return m.Invoke(target, args);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            } catch (ArgumentException e) {
                Debug.LogException(e);
            }
            return null;
        }

        // ---- lifecycle ----

        internal static Component Attach(GameObject go, Component c) {
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
            if (c is Collider) Physics.colliders.Add((Collider)c);
            if (c is Rigidbody) Physics.bodies.Add((Rigidbody)c);
            return c;
        }

        internal static void Added(Component c) {
            if (deferred != null) deferred.Add(c);
            else if (c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c) {
            if (c.destroyed) return;
            if (!c.awoken) {
                c.awoken = true;
                if (c is MonoBehaviour && !((MonoBehaviour)c).started) starting.Add((MonoBehaviour)c);
                Call(c, "Awake");
            }
            if (c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go) {
            bool now = go.activeInHierarchy;
            if (now && deferred != null) return;
            Propagate(go, now, true);
        }

        static void Propagate(GameObject go, bool now, bool top) {
            if (!top && !go.activeSelf) return;
            foreach (Component c in go.components.ToArray()) {
                if (go.activeInHierarchy != now) return;
                if (now) Wake(c);
                else if (c.awoken) {
                    if (c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable");
                    if (c is MonoBehaviour) MonoBehaviour.StopAll((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Propagate(child.gameObject, now, false);
        }

        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) {
                var tree = new List<GameObject>();
                Gather(go, tree);
                foreach (GameObject g in tree) {
                    if (!g.activeInHierarchy) continue;
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken && c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable");
                }
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) {
                        if (c.awoken) Call(c, "OnDestroy");
                        c.destroyed = true;
                        if (c is MonoBehaviour) MonoBehaviour.StopAll((MonoBehaviour)c, true);
                    }
                foreach (GameObject g in tree) g.destroyed = true;
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            } else if (obj is Component) {
                var c = (Component)obj;
                if (c is Transform) { Debug.LogError("Can't destroy Transform component"); return; }
                if (c.awoken && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                if (c is MonoBehaviour) MonoBehaviour.StopAll((MonoBehaviour)c, true);
                c.gameObject.components.Remove(c);
            } else {
                obj.destroyed = true;
            }
        }

        static void Gather(GameObject go, List<GameObject> into) {
            into.Add(go);
            foreach (Transform child in go.transform.children) Gather(child.gameObject, into);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Action<Transform> place) {
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null) {
                Object copy = original is Material ? new Material((Material)original) : (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) Call(copy, "Awake");
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            GameObject root = CloneTree(src, null, map, pairs);
            for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
            root.name = src.name + "(Clone)";
            root.transform.localPos = src.transform.position;
            root.transform.localRot = src.transform.rotation;
            // A prefab is kept inactive, yet its clone is always made active here; in Unity a
            // clone keeps its original's active state.
            if (src.asset) root.SetActiveFlag(true);
            if (place != null) place(root.transform);
            var tree = new List<GameObject>();
            Gather(root, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray()) Added(c);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs) {
            var go = new GameObject(src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            go.SetActiveFlag(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            Transform t = go.transform, st = src.transform;
            t.localPos = st.localPos; t.localRot = st.localRot; t.localScl = st.localScl;
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            foreach (Component c in src.components) {
                if (c is Transform) continue;
                Component copy = Attach(go, (Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = copy;
                pairs.Add(c); pairs.Add(copy);
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, t, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    object value;
                    if (CopyValue(f.GetValue(src), map, out value)) f.SetValue(dst, value);
                }
        }

        static bool CopyValue(object v, Dictionary<Object, Object> map, out object copy) {
            copy = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object) {
                Object mapped;
                if (map.TryGetValue((Object)v, out mapped)) copy = mapped;
                return true;
            }
            Type t = v.GetType();
            if (v is Array) {
                var a = (Array)v;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e; CopyValue(a.GetValue(i), map, out e); na.SetValue(e, i); }
                copy = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) { object e; CopyValue(item, map, out e); list.Add(e); }
                copy = list;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")) {
                copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, map);
                return true;
            }
            return false;
        }

        // ---- scenes ----

        internal static void Load(string name, bool additive) {
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
            if (!additive) {
                foreach (GameObject go in SceneObjects())
                    if (go.transform.parentTransform == null && !go.dontDestroy) DestroyNow(go);
            }
            deferred = new List<Component>();
            try {
                build();
            } finally {
                List<Component> woken = deferred;
                deferred = null;
                foreach (Component c in woken) if (c.gameObject.activeInHierarchy) Wake(c);
            }
            if (!additive)
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (!b.destroyed && b.isActiveAndEnabled) Call(b, "OnLevelWasLoaded", sceneOrder.IndexOf(name), true);
        }

        // ---- the frame ----

        static float fixedTime;

        internal static void Frame(float dt) {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;
            Time.unscaledTime += dt;
            // Unlike Unity, deltaTime is not capped by Time.maximumDeltaTime, so one long Step
            // runs every fixed step it covers: a one-second Step at a fixed step of 0.02 s runs
            // about fifty FixedUpdates before Update.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NewFrame();
            GL.vertices.Clear();

            foreach (AsyncOperation op in asyncLoads.ToArray())
                if (op.frame < Time.frameCount) { asyncLoads.Remove(op); Load(op.level, op.additive); op.done = true; }

            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= Time.time) {
                fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                RunStarts();
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            RunStarts();
            Each("Update");
            MonoBehaviour.RunInvokes();
            MonoBehaviour.RunCoroutines(false);
            RunStarts();
            Each("LateUpdate");
            foreach (GameObject go in SceneObjects()) {
                Camera cam = go.GetComponent<Camera>();
                if (cam != null && cam.isActiveAndEnabled)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).started && ((MonoBehaviour)c).enabled) Call(c, "OnPostRender");
            }
            MonoBehaviour.RunCoroutines(true);

            foreach (var entry in destroyQueue.ToArray())
                if (entry.Value <= Time.time) { destroyQueue.Remove(entry); DestroyNow(entry.Key); }
            if (syncLoad != null) { AsyncOperation op = syncLoad; syncLoad = null; Load(op.level, op.additive); }

            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Physics.colliders.RemoveAll(c => c.destroyed);
            Physics.bodies.RemoveAll(b => b.destroyed);
        }

        static void RunStarts() {
            foreach (MonoBehaviour b in starting.ToArray()) {
                if (b.destroyed) { starting.Remove(b); continue; }
                if (!b.isActiveAndEnabled) continue;
                starting.Remove(b);
                b.started = true;
                Call(b, "Start");
            }
        }

        static void Each(string message) {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, message);
        }

        internal static void Reset() {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); starting.Clear(); destroyQueue.Clear(); asyncLoads.Clear();
            syncLoad = null;
            MonoBehaviour.ResetAll();
            Physics.colliders.Clear();
            Physics.bodies.Clear();
            Physics.Reset();
            Time.Reset();
            fixedTime = 0;
        }
    }

    // The host's entry: what the example and the tests call to do the engine's part.
    public static class Host
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void RegisterScene(string name, Action build) {
            if (!Engine.scenes.ContainsKey(name)) Engine.sceneOrder.Add(name);
            Engine.scenes[name] = build;
        }
        public static void LoadScene(string name) { Engine.Load(name, false); }
        public static void Step(float seconds) { Engine.Frame(seconds); }
        public static void Reset() { Engine.Reset(); Exceptions.Clear(); Input.Clear(); }

        // A prefab: an inactive GameObject kept out of the scenes; Instantiate makes active clones of it.
        public static GameObject Prefab(string name) {
            var go = new GameObject(name);
            go.asset = true;
            go.SetActiveFlag(false);
            return go;
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetButton(string name, bool down) { if (down) Input.pending.Add(name); else Input.pending.Remove(name); }
        public static void SetMouse(bool down, Vector3 position) { Input.pendingMouse = down; Input.mousePosition = position; }
        public static void SetAcceleration(Vector3 acceleration) { Input.acceleration = acceleration; }
        public static int Seed { set { Random.seed = value; } }
        public static string PersistentDataPath { set { Application.persistentDataPath = value; PlayerPrefs.Reload(); } }
        public static void RegisterResource(string path, Object obj) { Resources.registry[path] = obj; }
        public static IEnumerable<GameObject> Objects() { return Engine.SceneObjects(); }
    }
}
