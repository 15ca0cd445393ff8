// Stand-in for the Unity engine's player loop (not a Unity API): it keeps the objects, sends the
// messages by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnMouseOver,
// OnCollisionEnter, OnApplicationPause, OnApplicationFocus), runs coroutines and invokes, destroys
// at the end of the frame and switches scenes. The host drives it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
    public static class Engine
    {
        public const int PrefabScene = -1, DontDestroyScene = -2;
        /// <summary>The player prefs file; null keeps them in memory only.</summary>
        public static string PrefsPath;
        /// <summary>What Debug.Log was given, and every exception a message threw.</summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>The object under the pointer: it gets OnMouseOver while the pointer is on it.</summary>
        public static GameObject PointerTarget;
        public static readonly List<string> SceneNames = new List<string>();

        internal static int ActiveSceneId;
        static string activeSceneName;
        static int lastSceneId, suspended, prefabDepth;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(UnityEngine.Object obj, float at)> destroys = new List<(UnityEngine.Object, float)>();
        static readonly HashSet<(int, int)> touching = new HashSet<(int, int)>();
        static AsyncOperation pendingLoad;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static int SceneForNewObjects { get { return prefabDepth > 0 ? PrefabScene : ActiveSceneId; } }
        internal static void Suspend(bool on) { suspended += on ? 1 : -1; }
        internal static void WakeNew(GameObject go) { if (suspended == 0) WakeTree(go); }
        public static string ActiveScene { get { return activeSceneName; } }

        /// <summary>Forgets every object, scene, listener and pending call: a fresh start of the app.</summary>
        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); touching.Clear();
            builders.Clear(); SceneNames.Clear(); Log.Clear(); Errors.Clear();
            SceneManager.ClearListeners();
            pendingLoad = null; PointerTarget = null;
            activeSceneName = null; ActiveSceneId = 0; suspended = prefabDepth = 0;
            Time.timeScale = 1f; Time.time = Time.unscaledTime = 0f; Time.frameCount = 0;
            Input.keys.Clear(); Input.lastKeys.Clear(); Input.mouse = Input.lastMouse = false; Input.touchArray = new Touch[0];
            AudioSource.Played.Clear(); WWW.Requests.Clear(); PlayerPrefs.Reload();
        }

        public static void RegisterScene(string name, Action build) { builders[name] = build; SceneNames.Add(name); }

        /// <summary>Builds a prefab: objects made inside live outside every scene and get no messages.</summary>
        public static GameObject Prefab(Func<GameObject> make)
        {
            prefabDepth++;
            try { return make(); } finally { prefabDepth--; }
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        public static List<GameObject> LiveObjects() { return objects.FindAll(o => o.IsLive); }
        internal static Scene SceneOf(int id)
        {
            if (id == ActiveSceneId) return new Scene { name = activeSceneName, buildIndex = SceneNames.IndexOf(activeSceneName) };
            return new Scene { name = id == DontDestroyScene ? "DontDestroyOnLoad" : null, buildIndex = -1 };
        }
        public static bool PathMatches(GameObject go, string path)
        {
            var parts = path.Split('/');
            var t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        // ---- messages ----
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Runs a call as the engine runs a message: an exception is written and the frame goes on.</summary>
        public static void Call(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Console.Error.WriteLine(e);
            }
        }

        public static void Send(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            var m = Method(c.GetType(), name);
            if (m == null) return;
            Call(() =>
            {
                var result = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            });
        }

        /// <summary>Sends a message to every live, active and enabled behaviour, as the app's pause or focus.</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (var b in Behaviours()) if (b.isActiveAndEnabled && !b.destroyed) Send(b, name, args);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in LiveObjects()) foreach (var c in go.components) if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        internal static void Wake(Component c)
        {
            if (suspended != 0 || c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && c.go.activeInHierarchy && !c.destroyed) Send(c, "OnEnable");
        }

        static void WakeTree(GameObject go)
        {
            if (!go.IsLive || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform) WakeTree(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive) { WakeTree(go); return; }
            Disable(go, true);
        }

        static void Disable(GameObject go, bool top)
        {
            if (!top && !go.m_Active) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    if (b.enabled && b.awoken) Send(b, "OnDisable");
                    coroutines.RemoveAll(co => co.owner == b);
                }
            }
            foreach (Transform child in go.transform) Disable(child.gameObject, false);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (!b.awoken) { Wake(b); return; }
            // A behaviour that has woken gets OnEnable or OnDisable here whether or not its object
            // is active in the hierarchy; Unity sends neither while the object is inactive. A
            // behaviour never woken is woken by this change, Awake included, even on an inactive
            // object, where Unity waits until the object becomes active.
            Send(b, value ? "OnEnable" : "OnDisable");
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(UnityEngine.Object obj, float t) { destroys.Add((obj, Time.time + t)); }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.IsLive && go.activeInHierarchy) Disable(go, true);
                DestroyTree(go);
                if (go.transform.m_Parent != null) go.transform.m_Parent.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b && c.go.IsLive)
                {
                    if (b.isActiveAndEnabled && b.awoken) Send(b, "OnDisable");
                    if (b.awoken) Send(b, "OnDestroy");
                    coroutines.RemoveAll(co => co.owner == b);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken && go.IsLive) Send(b, "OnDestroy");
                coroutines.RemoveAll(co => co.owner == c);
                invokes.RemoveAll(i => i.owner == c);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            if (PointerTarget == go) PointerTarget = null;
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, Routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var co in coroutines.FindAll(c => c.owner == owner && which(c))) co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek();
                bool moved = false;
                Call(() => moved = top.MoveNext());
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
                    continue;
                }
                object y = top.Current;
                co.ready = null; co.endOfFrame = false; co.resumeFrame = Time.frameCount + 1;
                switch (y)
                {
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        co.ready = () => Time.time >= until;
                        return;
                    case WaitForEndOfFrame _:
                        co.endOfFrame = true; co.resumeFrame = Time.frameCount;
                        return;
                    case IEnumerator e:
                        co.stack.Push(e);
                        continue;
                    case Coroutine other:
                        co.ready = () => other.done;
                        return;
                    case AsyncOperation op:
                        co.ready = () => op.isDone;
                        return;
                    default:
                        return;
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.endOfFrame != endOfFrame || co.resumeFrame > Time.frameCount) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if (co.ready != null && !co.ready()) continue;
                Step(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add((owner, method, Time.time + time, repeat));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Remove(i)) continue;
                if (i.repeat > 0f) invokes.Add((i.owner, i.method, i.at + i.repeat, i.repeat));
                if (!i.owner.destroyed) Send(i.owner, i.method);
            }
        }

        // ---- scenes ----
        internal static AsyncOperation RequestLoad(string name, bool async)
        {
            if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            pendingLoad = new AsyncOperation { sceneName = name, allowSceneActivation = true, progress = async ? 0f : 0.9f };
            return pendingLoad;
        }

        /// <summary>Loads a scene at once, as the app's first scene is loaded.</summary>
        public static void LoadFirstScene(string name) { RequestLoad(name, false); SwitchScene(); }

        static void SwitchScene()
        {
            var op = pendingLoad;
            pendingLoad = null;
            foreach (var go in objects.Where(o => o.sceneId == ActiveSceneId && o.transform.parent == null).ToList()) DestroyNow(go);
            ActiveSceneId = ++lastSceneId;
            activeSceneName = op.sceneName;
            suspended++;
            int first = objects.Count;
            try { builders[op.sceneName](); } finally { suspended--; }
            foreach (var go in objects.Skip(first).Where(o => o.sceneId == ActiveSceneId && o.transform.parent == null).ToList()) WakeTree(go);
            op.progress = 1f;
            op.isDone = true;
            SceneManager.RaiseLoaded(SceneOf(ActiveSceneId));
        }

        // ---- physics ----
        static void DetectCollisions()
        {
            // Unlike Unity, collisions here need no Rigidbody and no physics step. Once a frame,
            // every pair of live colliders on different objects whose shapes overlap gets
            // OnCollisionEnter on the frame they start to touch. No OnCollisionStay or
            // OnCollisionExit is ever sent, and nothing is pushed apart.
            var colliders = LiveObjects().SelectMany(g => g.components).OfType<Collider>().Where(c => c.Live).ToList();
            var boxes = colliders.Select(c => { var p = c.Corners(); return (min: Min(p), max: Max(p)); }).ToList();
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].go == colliders[j].go) continue;
                    if (!BoxesTouch(boxes[i], boxes[j]) || !colliders[i].Overlaps(colliders[j])) continue;
                    var key = (Math.Min(colliders[i].id, colliders[j].id), Math.Max(colliders[i].id, colliders[j].id));
                    now.Add(key);
                    if (touching.Contains(key)) continue;
                    Collide(colliders[i], colliders[j]);
                    Collide(colliders[j], colliders[i]);
                }
            touching.Clear();
            touching.UnionWith(now);
        }
        static Vector3 Min(Vector3[] p) { return new Vector3(p.Min(v => v.x), p.Min(v => v.y), p.Min(v => v.z)); }
        static Vector3 Max(Vector3[] p) { return new Vector3(p.Max(v => v.x), p.Max(v => v.y), p.Max(v => v.z)); }
        static bool BoxesTouch((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
        }
        static void Collide(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed || !self.go.IsLive) return;
            var collision = new Collision { collider = other };
            foreach (var c in self.go.components.ToArray()) if (c is MonoBehaviour b && b.isActiveAndEnabled) Send(b, "OnCollisionEnter", collision);
        }

        // ---- the frame ----
        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in Behaviours())
                {
                    if (b.started || !b.awoken || b.destroyed || !b.isActiveAndEnabled) continue;
                    b.started = true; any = true;
                    Send(b, "Start");
                }
            }
        }

        static void RunPass(string message)
        {
            foreach (var b in Behaviours())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, message);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            // Every frame lasts exactly Time.FrameTime, so deltaTime never varies. In Unity it is
            // the measured time of the last frame.
            Time.unscaledDeltaTime = Time.FrameTime;
            Time.deltaTime = Time.FrameTime * Time.timeScale;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.time += Time.deltaTime;

            RunStarts();
            if (Time.timeScale > 0f) DetectCollisions();
            // Unity finds the object under the mouse by a raycast and also sends OnMouseEnter,
            // OnMouseExit, OnMouseDown and OnMouseUp. Here the object is whatever PointerTarget
            // names, it needs an enabled collider, and only OnMouseOver is sent.
            if (PointerTarget != null && PointerTarget.activeInHierarchy && PointerTarget.GetComponents<Collider>().Any(c => c.enabled))
                foreach (var c in PointerTarget.components.ToArray()) if (c is MonoBehaviour b && b.isActiveAndEnabled) Send(b, "OnMouseOver");
            RunPass("Update");
            RunInvokes();
            RunCoroutines(false);
            // Loading is paced by frames here, not by the work of loading, as it is in Unity.
            // Progress climbs 0.3 a frame up to 0.9. So a LoadSceneAsync called in Update reads
            // 0.3, 0.6, then 0.9, and the scene switches at the end of the third frame. LoadScene
            // starts at 0.9 and switches at the end of the same frame.
            if (pendingLoad != null && pendingLoad.progress < 0.9f) pendingLoad.progress = pendingLoad.progress + 0.3f >= 0.9f ? 0.9f : pendingLoad.progress + 0.3f;
            RunPass("LateUpdate");
            RunCoroutines(true);

            foreach (var d in destroys.ToArray())
                if (d.at <= Time.time && destroys.Remove(d) && !d.obj.destroyed) DestroyNow(d.obj);
            if (pendingLoad != null && pendingLoad.progress >= 0.9f && pendingLoad.allowSceneActivation) SwitchScene();

            Input.lastKeys.Clear();
            Input.lastKeys.UnionWith(Input.keys);
            Input.lastMouse = Input.mouse;
        }
    }
}
