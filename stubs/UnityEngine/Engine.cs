// Stand-in for the Unity engine's player loop: object registry, lifecycle messages (Awake,
// OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy), coroutines,
// deferred Destroy, Instantiate as a deep copy, and scene loading. The console player drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Engine keeps the scene's objects and behaviours in static lists and drives them one frame at
    /// a time. Frame first calls pending Start methods. It then runs physics and navigation, the
    /// message passes, queued callbacks, coroutines and timed actions, and last the queued destroys
    /// and scene loads. Objects created while a scene builder or Instantiate runs collect in the
    /// building list and get Awake and OnEnable only once the whole tree exists. Prefab builders
    /// run with BuildingAsset set and building cleared. Each coroutine runs as a stack of nested
    /// enumerators.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> prefabBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, KeyValuePair<int, Action>> scenes = new Dictionary<string, KeyValuePair<int, Action>>();
        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static List<GameObject> building;
        static double lastFrameReal;

        internal static bool BuildingAsset;

        /// <summary>Exceptions thrown by scripts, logged as Unity logs them; the player goes on.</summary>
        public static readonly List<string> Errors = new List<string>();

        static List<Action> later = new List<Action>();
        static readonly List<KeyValuePair<float, Action>> timed = new List<KeyValuePair<float, Action>>();

        /// <summary>Runs an action once the given scaled seconds have passed (animation events).</summary>
        internal static void After(float delay, Action action) { timed.Add(new KeyValuePair<float, Action>(Time.time + delay, action)); }

        /// <summary>Runs an action on the next frame, after Update: how the service stand-ins
        /// deliver their callbacks, never inside the call that asked for them.</summary>
        public static void Later(Action action) { later.Add(action); }

        /// <summary>Called by Reset, for the service stand-ins to forget their state.</summary>
        public static event Action OnReset;

        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; } = string.Empty;
        internal static int ActiveSceneIndex;

        class PendingLoad { public string name; public bool additive; public AsyncOperation op; }

        /// <summary>Forgets every object, scene, prefab and setting: a fresh engine (tests).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            prefabBuilders.Clear(); prefabs.Clear(); scenes.Clear(); pendingLoads.Clear();
            Errors.Clear(); later.Clear(); timed.Clear(); Physics2D.Reset(); OnReset?.Invoke(); QuitRequested = false;
            ActiveScene = string.Empty; ActiveSceneIndex = 0;
            Time.Reset(); Input.Reset(); Application.targetFrameRate = -1;
            lastFrameReal = clock.Elapsed.TotalSeconds;
        }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed).ToList(); }

        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            go.sceneName = ActiveScene;
            objects.Add(go);
            building?.Add(go);
        }

        internal static void LogException(Exception e, string where = null)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string text = (where != null ? "[" + where + "] " : "") + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            Errors.Add(text);
            Console.Error.WriteLine(text);
        }

        // ---------- components and messages ----------

        internal static Component AddComponentNoMessages(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb && !go.isAsset) behaviours.Add(mb);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = AddComponentNoMessages(go, type);
            if (c is MonoBehaviour mb && !go.isAsset && building == null && go.activeInHierarchy) Wake(mb);
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Invoke(mb, "Awake", new object[0]);
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", new object[0]);
        }

        static void WakeTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
            foreach (var a in go.GetComponents<Animator>()) a.Enter();
            foreach (var child in go.transform.Children.ToArray()) WakeTree(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool now)
        {
            if (go.isAsset || building != null) return;
            if (now) { WakeTree(go); return; }
            SleepTree(go);
        }

        static void SleepTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed) Invoke(mb, "OnDisable", new object[0]);
                // As in Unity, deactivating the object stops its behaviours' coroutines.
                if (c is MonoBehaviour owner) StopAllCoroutines(owner);
            }
            foreach (var child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf) SleepTree(child.gameObject);
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).ToList();
                m = candidates.FirstOrDefault(x => x.GetParameters().Length == argCount) ?? candidates.FirstOrDefault(x => x.GetParameters().Length == 0);
            }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a message method (any visibility) as Unity does; exceptions are logged.</summary>
        public static object Invoke(MonoBehaviour mb, string name, object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (Exception e)
            {
                LogException(e, mb.gameObject.name + "." + name);
                return null;
            }
        }

        /// <summary>SendMessage to every behaviour on an active object of the loaded scenes.</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) Invoke(mb, name, args);
        }

        // ---------- destroy ----------

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) { DestroyTree(go, go.activeInHierarchy); go.transform.DetachFromParent(); return; }
            if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, where Unity refuses it with a
                // logged error.
                if (c is Transform) return;
                if (c is MonoBehaviour mb) DestroyBehaviour(mb, c.gameObject.activeInHierarchy);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyBehaviour(MonoBehaviour mb, bool active)
        {
            if (mb.destroyed) return;
            if (mb.awoken && mb.enabled && active) Invoke(mb, "OnDisable", new object[0]);
            if (mb.awoken) Invoke(mb, "OnDestroy", new object[0]);
            mb.destroyed = true;
            foreach (var co in coroutines) if (co.owner == mb) co.done = true;
        }

        static void DestroyTree(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) DestroyBehaviour(mb, active);
            foreach (var child in go.transform.Children.ToArray())
                DestroyTree(child.gameObject, active && child.gameObject.activeSelf);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---------- instantiate ----------

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is GameObject go) return CloneGameObject(go, parent, position, rotation, out _);
            if (original is Component comp)
            {
                CloneGameObject(comp.gameObject, parent, position, rotation, out var map);
                return (Component)map[comp];
            }
            // A plain asset is copied shallowly here, so reference fields such as a Material's
            // float table are shared with the original. Unity's Instantiate gives the copy its own
            // data.
            return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
        }

        /// <summary>The copy's root; map takes each original object and component to its copy.</summary>
        static GameObject CloneGameObject(GameObject original, Transform parent, Vector3? position, Quaternion? rotation, out Dictionary<object, object> map)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var outer = building;
            building = new List<GameObject>();
            GameObject root;
            try
            {
                root = CopyTree(original, map, pairs);
                root.name = original.name + "(Clone)";
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally
            {
                var created = building;
                building = outer;
                outer?.AddRange(created);
            }
            if (building == null && !root.isAsset) WakeTree(root);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(src.name, src.transform is RectTransform);
            copy.isAsset = BuildingAsset;
            copy.tag = src.tag;
            copy.layer = src.layer;
            copy.SetActiveSilently(src.activeSelf);
            map[src] = copy;
            map[src.transform] = copy.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, copy.transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = AddComponentNoMessages(copy, c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in src.transform.Children.ToArray())
            {
                var cc = CopyTree(child.gameObject, map, pairs);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Any struct passes here, where Unity serializes only built-in structs and those
            // marked Serializable, so Instantiate copies fields that Unity would leave at their
            // defaults.
            if (t.IsValueType) return true;
            return t == typeof(object) || t.GetCustomAttribute<SerializableAttribute>() != null || t.Namespace == "UnityEngine.Events" || (t.Namespace ?? "").StartsWith("UnityEngine.UI");
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in AllFields(src.GetType()))
            {
                if (!IsSerialized(f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null reference to a plain serializable class stays null in the copy, where Unity's
            // serializer hands the clone a new default instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsValueType) return v;
            var obj = Activator.CreateInstance(t, true);
            CopyFields(v, obj, map);
            return obj;
        }

        // ---------- prefabs and scenes ----------

        /// <summary>Registers a prefab for Resources.Load; the builder runs once, on first load.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> builder)
        {
            prefabBuilders[path] = () => prefabs[path] = builder();
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out var go)) return go;
            if (!prefabBuilders.TryGetValue(path, out var build)) return null;
            bool outer = BuildingAsset;
            var outerBuilding = building;
            BuildingAsset = true;
            building = null;
            try { build(); }
            finally { BuildingAsset = outer; building = outerBuilding; }
            return prefabs[path];
        }

        public static void RegisterScene(string name, int buildIndex, Action builder)
        {
            scenes[name] = new KeyValuePair<int, Action>(buildIndex, builder);
        }

        internal static int SceneIndex(string name) { return scenes.TryGetValue(name, out var s) ? s.Key : -1; }

        internal static string SceneName(int index) { return scenes.First(s => s.Value.Key == index).Key; }

        internal static AsyncOperation QueueLoad(string name, bool additive, bool async)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            pendingLoads.Add(new PendingLoad { name = name, additive = additive, op = op });
            if (!async) op.allowSceneActivation = true;
            return op;
        }

        internal static bool IsLoading { get { return pendingLoads.Count > 0; } }

        /// <summary>Loads a scene at once (the player's start).</summary>
        public static void LoadSceneNow(string name, bool additive = false)
        {
            if (!additive)
            {
                foreach (var go in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.dontDestroy).ToList())
                    DestroyNow(go);
                ActiveScene = name;
                ActiveSceneIndex = scenes[name].Key;
            }
            building = new List<GameObject>();
            List<GameObject> created;
            try { scenes[name].Value(); }
            catch (Exception e) { LogException(e); }
            finally { created = building; building = null; }
            foreach (var go in created.Where(g => g.transform.parent == null).ToList()) WakeTree(go);
            Broadcast("OnLevelWasLoaded", scenes[name].Key);
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines) if (c.owner == owner && ReferenceEquals(c.root, routine)) c.done = true;
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == owner) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            while (true)
            {
                if (c.done) return;
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.lastFrame == Time.frameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= c.waitUntil;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            // WaitForFixedUpdate and any other yielded object fall through to here and resume on
            // the next frame after Update, like a null yield. Unity resumes them after the next
            // FixedUpdate.
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null) { c.done = true; continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------- the frame ----------

        static void Pass(string message, Func<MonoBehaviour, bool> when)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                if (!when(mb)) continue;
                Invoke(mb, message, new object[0]);
            }
        }

        /// <summary>Calls Start on the live behaviours that have not started: at the top of each
        /// frame, and before the player hands on a command, as Unity starts every object of a
        /// loaded scene before any input reaches it.</summary>
        public static void StartPending()
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.awoken || mb.started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                if (Invoke(mb, "Start", new object[0]) is IEnumerator r) StartCoroutine(mb, r);
            }
        }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI,
        /// end-of-frame coroutines, destroys and scene loads.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float real = (float)Math.Min(now - lastFrameReal, 1.0 / 3.0);
            lastFrameReal = now;
            Time.Advance(real);

            StartPending();
            Physics2D.Step(Time.deltaTime);
            NavMeshAgent.StepAll(Time.deltaTime);
            // FixedUpdate runs exactly once per frame with that frame's variable step, as does the
            // physics step above. Unity runs it zero or more times at a fixed timestep.
            Pass("FixedUpdate", mb => mb.started);
            Input.Tick();
            Pass("Update", mb => mb.started);
            var due = later;
            later = new List<Action>();
            foreach (var a in due)
            {
                try { a(); }
                catch (Exception e) { LogException(e); }
            }
            RunCoroutines(false);
            foreach (var t in timed.Where(t => t.Key <= Time.time).ToList())
            {
                timed.Remove(t);
                try { t.Value(); }
                catch (Exception e) { LogException(e); }
            }
            Pass("LateUpdate", mb => mb.started);
            // OnGUI is called once per frame with no event, where Unity calls it once for each GUI
            // event, usually at least layout and repaint.
            Pass("OnGUI", mb => mb.started);
            RunCoroutines(true);

            foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            behaviours.RemoveAll(b => b.destroyed);

            foreach (var load in pendingLoads.ToList())
            {
                if (!load.op.allowSceneActivation) { load.op.progress = 0.9f; continue; }
                pendingLoads.Remove(load);
                LoadSceneNow(load.name, load.additive);
                load.op.progress = 1f;
                load.op.isDone = true;
            }
            Time.frameCount++;
        }

        /// <summary>Runs frames for the given real seconds, paced at Application.targetFrameRate.</summary>
        public static void Run(double seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            while (!QuitRequested)
            {
                double start = clock.Elapsed.TotalSeconds;
                if (start >= end) break;
                Frame();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double next = start + 1.0 / fps;
                double sleep = Math.Min(next, end) - clock.Elapsed.TotalSeconds;
                if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }
        }

        internal static double RealTime { get { return clock.Elapsed.TotalSeconds; } }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waitUntil;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}
