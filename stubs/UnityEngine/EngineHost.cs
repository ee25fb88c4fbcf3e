// Stand-in for the Unity engine's player loop and its host side: scenes, resources, prefabs,
// lifecycle messages, coroutines, cloning, destruction, simulated time and the input the host feeds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        internal static readonly List<Animation> s_playing = new List<Animation>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_toDestroy = new List<Object>();
        static readonly List<Action> s_deferred = new List<Action>();
        static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_building, s_sceneLoaded, s_atEndOfFrame;
        static int s_pendingScene = -1, s_cloning;
        static float s_fixedAccumulator;
        internal static int s_activeScene = -1;
        internal static int s_frame;

        public static List<string> Log { get; } = new List<string>();
        public static bool QuitRequested { get; internal set; }

        /// <summary>Prints one output line, `[tag] text`, and records it.</summary>
        public static void Print(string tag, string text) => Write(tag == null ? text : "[" + tag + "] " + text);
        internal static void Write(string line)
        {
            Log.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>A fresh engine: no objects, scenes or resources, time 0, saved prefs read again,
        /// services and the scripts' static fields back at their start (as entering play mode).</summary>
        public static void Reset()
        {
            foreach (var root in new List<GameObject>(s_roots)) DestroyNow(root);
            s_roots.Clear(); s_behaviours.Clear(); s_bodies.Clear(); s_playing.Clear(); s_coroutines.Clear();
            s_toDestroy.Clear(); s_deferred.Clear(); s_scenes.Clear(); s_resources.Clear();
            s_sceneLoaded = s_building = s_atEndOfFrame = false;
            s_pendingScene = s_activeScene = -1;
            s_frame = 0; s_fixedAccumulator = 0f;
            Time.Reset(); Input.Reset(); Application.Reset(); PlayerPrefs.Load(); Random.Reset();
            AdManager.Reset(); TelbetorPromo.Reset(); Purchasing.UnityPurchasing.Reset(); Social.Reset();
            QuitRequested = false;
            Log.Clear();
            ResetScriptStatics();
        }

        static Dictionary<FieldInfo, object> s_scriptStatics;

        /// <summary>The scripts' static fields go back to the values they had at the first reset.</summary>
        static void ResetScriptStatics()
        {
            if (s_scriptStatics != null)
            {
                foreach (var pair in s_scriptStatics) pair.Key.SetValue(null, pair.Value);
                return;
            }
            s_scriptStatics = new Dictionary<FieldInfo, object>();
            var stubs = typeof(EngineHost).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == stubs || asm.IsDynamic || !Array.Exists(asm.GetReferencedAssemblies(), a => a.Name == stubs.GetName().Name)) continue;
                foreach (var type in asm.GetTypes())
                    for (var t = type; typeof(MonoBehaviour).IsAssignableFrom(type) && !type.ContainsGenericParameters && t != typeof(MonoBehaviour); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsLiteral && !f.IsInitOnly) s_scriptStatics[f] = f.GetValue(null);
            }
        }

        public static void RegisterScene(string name, Action build) => s_scenes.Add(new KeyValuePair<string, Action>(name, build));
        public static void RegisterResource(string name, Object asset) => s_resources[name] = asset;
        internal static Object LoadResource(string name) => s_resources.TryGetValue(name, out var o) ? o : null;

        /// <summary>A GameObject kept out of play, as a prefab asset: its clones are live.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            RemoveRoot(go);
            go.m_isPrefab = true;
            return go;
        }

        internal static void RequestScene(string name)
        {
            int index = s_scenes.FindIndex(s => s.Key == name);
            if (index < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            else s_pendingScene = index;
        }
        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= s_scenes.Count) Debug.LogError("Cannot load scene: Invalid scene index " + index + ".");
            else s_pendingScene = index;
        }
        internal static string SceneName(int index) => index >= 0 && index < s_scenes.Count ? s_scenes[index].Key : "";

        static void LoadPending()
        {
            int index = s_pendingScene;
            s_pendingScene = -1;
            foreach (var root in new List<GameObject>(s_roots)) if (!root.m_keptOnLoad) DestroyNow(root);
            s_activeScene = index;
            s_sceneLoaded = true;
            Print("scene", s_scenes[index].Key);
            s_building = true;
            try { s_scenes[index].Value(); }
            finally { s_building = false; }
            foreach (var root in new List<GameObject>(s_roots)) SendEnable(root);
        }

        // ---- objects ----

        internal static bool IsLive(GameObject go)
        {
            if (go.m_destroyed) return false;
            var t = go.transform;
            while (t.m_parent != null) t = t.m_parent;
            return !t.gameObject.m_isPrefab;
        }
        static bool InPlay(GameObject go) => s_sceneLoaded && !s_building && s_cloning == 0 && IsLive(go);

        internal static void AddRoot(GameObject go) { if (!go.m_isPrefab) s_roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => s_roots.Remove(go);

        public static IEnumerable<GameObject> LiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var root in s_roots) if (!root.m_destroyed) AddTree(root.transform, list);
            return list;
        }
        static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var child in t.m_children) AddTree(child, list);
        }

        internal static IEnumerable<Component> ActiveComponents(Type type)
        {
            foreach (var go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_components)
                        if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Rigidbody rb) s_bodies.Add(rb);
            if (!(c is MonoBehaviour mb)) return;
            InitSerialized(mb);
            s_behaviours.Add(mb);
            if (InPlay(c.gameObject) && c.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_keptOnLoad = true;
        }

        // ---- messages ----

        static MethodInfo Method(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name, as the engine does; an exception is logged, not thrown.</summary>
        internal static object Send(Object target, string message)
        {
            var m = Method(target.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }
        internal static bool HasMethod(Object target, string message) => Method(target.GetType(), message) != null;

        static void Enable(MonoBehaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Send(b, "Awake");
            }
            if (b.m_enabled && !b.m_onEnableSent && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_onEnableSent = true;
                Send(b, "OnEnable");
            }
        }
        static void Disable(MonoBehaviour b, bool stopCoroutines)
        {
            if (stopCoroutines) StopCoroutines(b);
            if (!b.m_onEnableSent) return;
            b.m_onEnableSent = false;
            Send(b, "OnDisable");
        }

        static void SendEnable(GameObject go)
        {
            if (!go.activeInHierarchy || !InPlay(go)) return;
            foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour b && !b.m_destroyed) Enable(b);
            foreach (var child in go.transform.m_children.ToArray()) SendEnable(child.gameObject);
        }
        static void SendDisable(GameObject go)
        {
            foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour b) Disable(b, true);
            foreach (var child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) SendDisable(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!InPlay(go) || wasActive == go.activeInHierarchy) return;
            if (wasActive) SendDisable(go); else SendEnable(go);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !InPlay(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (b.m_enabled) Enable(mb); else Disable(mb, false);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj) { if (!s_toDestroy.Contains(obj)) s_toDestroy.Add(obj); }

        /// <summary>
        /// Destroyed scripts get OnDisable and no further message here, since OnDestroy is never
        /// sent, unlike in Unity. Destroying a Transform is silently skipped, where Unity logs an
        /// error.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && InPlay(go)) SendDisable(go);
                MarkDestroyed(go);
                var t = go.transform;
                if (t.m_parent != null) t.m_parent.m_children.Remove(t);
                else RemoveRoot(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b) Disable(b, true);
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
            }
        }
        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (var c in go.m_components)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour b) StopCoroutines(b);
            }
            foreach (var child in go.transform.m_children) MarkDestroyed(child.gameObject);
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone;
            s_cloning++;
            try
            {
                clone = CloneTree(source.transform, map).gameObject;
                clone.name = source.name + "(Clone)";
                clone.transform.position = position ?? source.transform.position;
                clone.transform.rotation = rotation ?? source.transform.rotation;
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            }
            finally { s_cloning--; }
            if (InPlay(clone)) SendEnable(clone);
            return (Object)map[original];
        }

        static Transform CloneTree(Transform source, Dictionary<object, object> map)
        {
            var src = source.gameObject;
            var types = source is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var go = new GameObject(src.name, types);
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[source] = go.transform;
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            if (source is RectTransform r)
            {
                var rc = (RectTransform)go.transform;
                rc.anchorMin = r.anchorMin; rc.anchorMax = r.anchorMax; rc.sizeDelta = r.sizeDelta;
            }
            foreach (var c in src.m_components)
                if (!(c is Transform) && !c.m_destroyed) map[c] = go.AddComponent(c.GetType());
            foreach (var child in source.m_children)
            {
                var t = CloneTree(child, map);
                RemoveRoot(t.gameObject);
                t.m_parent = go.transform;
                go.transform.m_children.Add(t);
            }
            return go.transform;
        }

        /// <summary>Scripts' public and [SerializeField] fields; the engine's own types keep all their state.</summary>
        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.DeclaringType.Assembly == typeof(EngineHost).Assembly);

        /// <summary>As the engine's serializer does, a script's serialized arrays, lists, strings and
        /// serializable classes start empty rather than null.</summary>
        static void InitSerialized(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null || f.DeclaringType.Assembly == typeof(EngineHost).Assembly) continue;
                    var type = f.FieldType;
                    if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type == typeof(string)) f.SetValue(target, "");
                    else if (!typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                        && (type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        var value = Activator.CreateInstance(type, true);
                        f.SetValue(target, value);
                        if (!type.IsGenericType) InitSerialized(value);
                    }
                }
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(target, CloneValue(f.GetValue(source), map));
            if (source is Behaviour b) ((Behaviour)target).m_enabled = b.m_enabled;
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CloneValue(item, map));
                return copy;
            }
            // A field holding an instance of a class without [Serializable] is set to null on the
            // clone. Unity's Instantiate instead leaves such a field at whatever the clone's own
            // field initializer gave it.
            if (!value.GetType().IsDefined(typeof(SerializableAttribute), false)) return null;
            var clone = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, clone, map);
            return clone;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_coroutines) if (c.m_owner == owner) c.m_done = true;
        }

        static void Resume(Coroutine c)
        {
            c.m_waitFor = null;
            c.m_atEndOfFrame = false;
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.m_done = true; return; }
            c.m_resumeFrame = s_frame + 1;
            c.m_resumeTime = 0f;
            switch (c.m_routine.Current)
            {
                case WaitForSeconds w: c.m_resumeTime = Time.time + w.m_seconds; break;
                case WaitForEndOfFrame _: c.m_atEndOfFrame = true; c.m_resumeFrame = s_atEndOfFrame ? s_frame + 1 : s_frame; break;
                case Coroutine other: c.m_waitFor = other; break;
                case IEnumerator nested: c.m_waitFor = StartCoroutine(c.m_owner, nested); break;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.m_done || c.m_atEndOfFrame != endOfFrame || s_frame < c.m_resumeFrame || Time.time < c.m_resumeTime) continue;
                if (c.m_waitFor != null && !c.m_waitFor.m_done) continue;
                Resume(c);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        /// <summary>Runs an action on the next frame, as an outside service answers.</summary>
        internal static void Defer(Action action) => s_deferred.Add(action);

        // ---- the player loop ----

        /// <summary>One frame: input, Start, FixedUpdate and physics, Update, coroutines,
        /// animations, end of frame, destruction and a pending scene load.</summary>
        public static void Step()
        {
            s_frame++;
            // Each frame advances time by exactly 1/targetFrameRate seconds, or 1/60 when no rate
            // is set, times timeScale. For example, at half speed this is 1/60 × 0.5 ≈ 0.0083 s.
            // Unity's frame time, by contrast, is measured real elapsed time.
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60) * Time.timeScale;
            Time.time += dt;
            Input.NextFrame();
            foreach (var action in s_deferred.ToArray())
            {
                s_deferred.Remove(action);
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_started && b.m_onEnableSent && !b.m_destroyed && b.isActiveAndEnabled)
                {
                    b.m_started = true;
                    if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            s_fixedAccumulator += dt;
            while (s_fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                s_bodies.RemoveAll(r => r.m_destroyed);
                foreach (var body in s_bodies.ToArray()) if (IsLive(body.gameObject)) body.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            // Only FixedUpdate and Update are sent by the frame loop; unlike Unity, no LateUpdate
            // call follows.
            Call("Update");
            RunCoroutines(false);
            foreach (var anim in s_playing.ToArray()) anim.Advance(dt);
            s_atEndOfFrame = true;
            RunCoroutines(true);
            s_atEndOfFrame = false;
            while (s_toDestroy.Count > 0)
            {
                var obj = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            if (s_pendingScene >= 0) LoadPending();
        }

        static void Call(string message)
        {
            foreach (var b in s_behaviours.ToArray())
                if (b.m_started && b.m_onEnableSent && !b.m_destroyed && HasMethod(b, message)) Send(b, message);
        }

        /// <summary>Runs frames until that much scaled game time has passed, or the game quits.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            for (int frames = 0; Time.time < end && !QuitRequested && frames < seconds * 600 + 10; frames++) Step();
        }

        public static void SetMouseButton(int button, bool down) => Input.s_mouse[button] = down;
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
        public static void SetKey(KeyCode key, bool down) { if (down) Input.s_keys.Add(key); else Input.s_keys.Remove(key); }
    }
}
