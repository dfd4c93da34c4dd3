// Stand-in for the Unity engine (not on this machine): the frame loop, scene loading, coroutines and
// object life cycle. Engine is the one host-facing part that is not Unity's own API: the host
// registers a builder for each scene, loads one and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator root;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal void Stop() { done = true; owner.coroutines.Remove(this); Engine.coroutines.Remove(this); }
        internal bool Ready(Type phase)
        {
            if (wait == null) return phase == null && Time.frameCount > frame;
            if (wait is WaitForSeconds) return phase == null && Time.frameCount > frame && Time.time >= until - 1e-5f;
            if (wait is Coroutine c) return phase == null && c.done;
            if (wait is AsyncOperation op) return phase == null && op.isDone;
            // Any other yielded value, such as a number, matches no phase, so the coroutine never
            // resumes; Unity resumes it on the next frame, as it does for null.
            return wait.GetType() == phase;
        }
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = top.Current;
                frame = Time.frameCount;
                if (wait is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal int frame;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public static class Time
    {
        /// <summary>
        /// Always a fixed 1/60 second, whatever the real time, unlike Unity, which reports the
        /// measured length of the last frame; Time.time grows by this amount each frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, unlike Unity, which reports the actual screen or
        /// window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Settable here and starts as LinuxEditor, unlike Unity, where platform is read-only and
        /// reports the running platform.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxEditor;
        public static int targetFrameRate { get; set; }
        public static bool isQuit { get; internal set; }
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// Only sets isQuit, which makes Engine.Step stop stepping; Unity's Quit closes the running
        /// player.
        /// </summary>
        public static void Quit() { isQuit = true; }
        public static void LoadLevel(string name) { Engine.pendingScene = name; }
        public static void LoadLevel(int index) { Engine.pendingScene = Engine.SceneName(index); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { scene = name, frame = Time.frameCount };
            Engine.asyncOps.Add(op);
            return op;
        }
    }

    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        internal static List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        internal static List<Action> nextFrame = new List<Action>();
        internal static string pendingScene;
        internal static bool building, buildingAsset;
        static List<Component> built = new List<Component>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<string> sceneOrder = new List<string>();

        /// <summary>Builds the scenes whose name has no builder of its own (null: none).</summary>
        public static Func<string, Action> SceneFallback;

        /// <summary>Registers the builder of a scene; index is its build index, or -1.</summary>
        public static void RegisterScene(string name, int index, Action build)
        {
            scenes[name] = build;
            if (index < 0) return;
            while (sceneOrder.Count <= index) sceneOrder.Add(null);
            sceneOrder[index] = name;
        }
        internal static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }

        /// <summary>Builds an asset (a prefab): objects made inside are kept out of the scene.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            buildingAsset = true;
            try { return build(); } finally { buildingAsset = false; }
        }

        /// <summary>Destroys every object and clears the engine's state, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); asyncOps.Clear(); nextFrame.Clear();
            pendingScene = null;
            Time.time = 0; Time.frameCount = 0;
            Application.isQuit = false; Application.loadedLevel = -1; Application.loadedLevelName = "";
            Input.ResetAll();
            Physics2D.ResetTriggers();
            AudioListener.volume = 1;
        }

        /// <summary>Loads a scene at once (the host's start).</summary>
        public static void LoadScene(string name) { Load(name); }
        public static void LoadScene(int index) { Load(SceneName(index)); }

        static void Load(string name)
        {
            Action build = null;
            if (name == null || !scenes.TryGetValue(name, out build)) build = SceneFallback?.Invoke(name);
            // An unknown scene throws here and ends the current Step with the exception, unlike
            // Unity, which logs an error and keeps the current scene.
            if (build == null) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not registered");
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
            Application.loadedLevelName = name;
            if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
            Application.loadedLevel = sceneOrder.IndexOf(name);
            building = true;
            built.Clear();
            try { build(); } finally { building = false; }
            foreach (Component c in built.ToList())
                if (!c.destroyed && c.gameObject.activeInHierarchy && !(c is Behaviour b && b.awoken)) Wake(c);
            built.Clear();
        }

        /// <summary>Steps the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Application.isQuit; i++) Frame();
        }

        static IEnumerable<T> Live<T>() where T : Behaviour
        {
            return objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>().ToList());
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            var calls = nextFrame.ToList();
            nextFrame.Clear();
            foreach (Action a in calls) a();
            foreach (Rigidbody2D body in objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody2D>()))
                body.Simulate();
            List<MonoBehaviour> toStart;
            while ((toStart = Live<MonoBehaviour>().Where(b => b.enabled && b.awoken && !b.started).ToList()).Count > 0)
                foreach (MonoBehaviour b in toStart)
                {
                    b.started = true;
                    if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, "Start");
                }
            Send("Update");
            RunCoroutines(null);
            foreach (Animator a in Live<Animator>().ToList()) a.FireEvents();
            RunCoroutines(typeof(WaitForFixedUpdate));
            Physics2D.UpdateTriggers();
            Send("LateUpdate");
            Renderer.UpdateVisibility();
            Camera.RenderImage();
            RunCoroutines(typeof(WaitForEndOfFrame));
            foreach (var d in pendingDestroy.Where(d => d.time <= Time.time + 1e-5f).ToList())
            {
                pendingDestroy.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
            foreach (AsyncOperation op in asyncOps.ToList())
            {
                // The operation reaches 0.9 on the frame after the call and, with activation
                // allowed, the scene switches at the end of that frame; Unity loads in the
                // background over as many frames as the load takes.
                if (op.frame < Time.frameCount) op.progress = Math.Max(op.progress, 0.9f);
                if (op.progress >= 0.9f && op.allowSceneActivation) { asyncOps.Remove(op); pendingScene = op.scene; op.isDone = true; op.progress = 1; }
            }
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                Load(s);
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.enabled && b.started && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, message);
        }

        static void RunCoroutines(Type phase)
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.Ready(phase)) c.Advance();
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, methodName = name, root = routine };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = found;
        }

        /// <summary>Sends a message: the method takes no parameters, or exactly the args given.</summary>
        internal static void Call(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            int n = m == null ? -1 : m.GetParameters().Length;
            if (n != 0 && n != args.Length) return;
            object result;
            try { result = m.Invoke(b, n == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return; }
            if (result is IEnumerator routine && b is MonoBehaviour mb) Run(mb, routine, null);
        }

        internal static Component Attach(GameObject go, Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = go;
            go.components.Add(c);
            if (building) built.Add(c);
            return c;
        }

        internal static Component MakeRect(GameObject go)
        {
            var rect = new RectTransform { gameObject = go };
            rect.CopyFrom(go.transform);
            go.components[go.components.IndexOf(go.transform)] = rect;
            go.transform = rect;
            return rect;
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.awoken) return;
            b.awoken = true;
            if (b is MonoBehaviour) Call(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) EnableNow(b);
        }
        internal static void EnableNow(Behaviour b) { b.OnEnabledInternal(); Call(b, "OnEnable"); }
        internal static void DisableNow(Behaviour b) { Call(b, "OnDisable"); }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset || building) return;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (!go.activeInHierarchy && nowActive) return;
                if (nowActive) { if (!b.awoken) Wake(b); else if (b.enabled) EnableNow(b); }
                else
                {
                    if (b.awoken && b.enabled) DisableNow(b);
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToList()) EndComponent(c, active);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                EndComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void EndComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabled) DisableNow(b);
                Call(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            c.destroyed = true;
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            bool wasBuilding = building, wasAsset = buildingAsset;
            building = true; buildingAsset = false;
            List<Component> made = new List<Component>();
            GameObject copy;
            try { copy = CopyTree(source, null, map, made); }
            finally { building = wasBuilding; buildingAsset = wasAsset; }
            foreach (Component c in made) Remap(c, map);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (!building)
            {
                built.RemoveAll(made.Contains);
                foreach (Component c in made) if (c.gameObject.activeInHierarchy) Wake(c);
            }
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> made)
        {
            // The copy keeps the source's name, unlike Unity's Instantiate, which appends
            // "(Clone)" to the name of the root object.
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelfField = src.activeSelfField };
            go.components.Clear();
            map[src] = go;
            foreach (Component c in src.components)
            {
                // Every field is copied, private and non-serialized ones included, whereas Unity's
                // Instantiate copies only serialized fields and leaves the rest at their initial
                // values.
                var copy = (Component)MemberwiseCopy(c);
                copy.NewId();
                copy.gameObject = go;
                if (copy is Behaviour b) { b.awoken = false; b.started = false; }
                if (copy is MonoBehaviour mb) mb.coroutines = new List<Coroutine>();
                if (copy is Transform t) { t.children = new List<Transform>(); go.transform = t; }
                go.components.Add(copy);
                map[c] = copy;
                made.Add(copy);
            }
            if (parent != null) { typeof(Transform).GetField("_parent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go.transform, parent); parent.children.Add(go.transform); }
            else typeof(Transform).GetField("_parent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go.transform, null);
            foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map, made);
            return go;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCopy(object o) { return memberwise.Invoke(o, null); }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "_parent" || f.Name == "children" || f.Name == "coroutines") continue;
                    object v = f.GetValue(c);
                    if (v == null) continue;
                    if (map.TryGetValue(v, out object mapped)) f.SetValue(c, mapped);
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            object e = copy.GetValue(i);
                            if (e != null && map.TryGetValue(e, out object m)) copy.SetValue(m, i);
                        }
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && !(v is Array))
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) copy.Add(e != null && map.TryGetValue(e, out object m) ? m : e);
                        f.SetValue(c, copy);
                    }
                }
        }
    }
}
