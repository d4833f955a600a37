// Stand-in for the Unity player's frame loop (UnityEngine.Engine, the stand-in's own API) and UnityEngine.Time (engine stand-in, see DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow, levelLoadTime;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        public static float time
        {
            // This advances only by the simulated steps of Step, so it need not track real elapsed
            // time as Unity's Time.time roughly does.
            get { return (float)now; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelLoadTime); }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }
    }

    public static class Engine
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
        }

        const double Eps = 1e-6;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static string pendingScene;
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static bool inEndOfFrame;

        public static string ContentRoot = AppContext.BaseDirectory;

        public static event Action BeforeFrame;

        public static IEnumerable<GameObject> AllGameObjects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject r in roots) AddTree(r, list);
                return list;
            }
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            if (go.destroyed) return;
            list.Add(go);
            foreach (Transform c in go.transform.ChildList) AddTree(c.gameObject, list);
        }

        public static void Reset()
        {
            foreach (GameObject r in roots.ToArray()) DestroyNow(r);
            roots.Clear();
            scripts.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            pendingOps.Clear();
            SceneManager.activeName = "";
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            Time.now = Time.unscaledNow = Time.levelLoadTime = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Application.targetFrameRate = 30;
        }

        public static void LoadFirstScene(string name)
        {
            SceneManager.activeName = name;
            Layout.LoadScene(name);
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Run(float seconds)
        {
            double end = Time.unscaledNow + seconds;
            while (Time.unscaledNow < end - Eps) Step();
        }

        public static void Step()
        {
            try
            {
                if (BeforeFrame != null) BeforeFrame();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            // Frame time here is a fixed 1/targetFrameRate, scaled by timeScale, and 30 is used
            // when the rate is zero or below. Unity measures the real duration of the previous
            // frame, and a rate of -1 there means the platform default rather than 30.
            float dt = 1f / rate;
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledNow += dt;
            Time.now += Time.deltaTime;

            foreach (GameObject r in roots.ToArray()) r.RefreshActive();
            MonoBehaviour[] snap = scripts.ToArray();
            foreach (MonoBehaviour mb in snap)
            {
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    mb.Call("Start");
                }
            }
            // Only Start, Update and LateUpdate are called each frame. This loop has no
            // FixedUpdate, physics step or OnGUI pass, all of which Unity's player loop includes.
            foreach (MonoBehaviour mb in snap) if (mb.live && mb.started && !mb.destroyed) mb.Call("Update");
            ResumeCoroutines();
            RunInvokes();
            foreach (MonoBehaviour mb in scripts.ToArray()) if (mb.live && mb.started && !mb.destroyed) mb.Call("LateUpdate");
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            DestroyDue();
            inEndOfFrame = true;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.atEndOfFrame && co.readyFrame <= Time.frameCount) Advance(co);
            }
            inEndOfFrame = false;
            DestroyDue();
            if (pendingScene != null)
            {
                string name = pendingScene;
                AsyncOperation[] ops = pendingOps.ToArray();
                pendingScene = null;
                pendingOps.Clear();
                foreach (GameObject r in roots.ToArray()) if (!r.keepOnLoad) DestroyNow(r);
                SceneManager.activeName = name;
                Time.levelLoadTime = Time.now;
                Layout.LoadScene(name);
                foreach (AsyncOperation op in ops) op.Finish();
            }
            coroutines.RemoveAll(c => c.done);
            scripts.RemoveAll(s => s.destroyed);
        }

        static void DestroyDue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroy.FindAll(p => p.Value <= Time.now + Eps);
                if (due.Count == 0) break;
                pendingDestroy.RemoveAll(p => p.Value <= Time.now + Eps);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            pendingOps.Add(op);
        }

        public static void SendPause(bool paused)
        {
            foreach (MonoBehaviour mb in scripts.ToArray()) if (mb.live && !mb.destroyed) mb.Call("OnApplicationPause", paused);
        }

        public static void SendFocus(bool focused)
        {
            foreach (MonoBehaviour mb in scripts.ToArray()) if (mb.live && !mb.destroyed) mb.Call("OnApplicationFocus", focused);
        }

        // ---- objects ----

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go)) roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static void Track(MonoBehaviour mb)
        {
            if (mb.tracked) return;
            mb.tracked = true;
            scripts.Add(mb);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                var all = new List<GameObject>();
                AddTree(go, all);
                if (go.activeInHierarchy)
                {
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.ComponentList.ToArray()) Disable(c);
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.ComponentList.ToArray()) Forget(c);
                }
                Transform p = go.transform.parent;
                if (p != null) p.ChildList.Remove(go.transform);
                else roots.Remove(go);
                foreach (GameObject g in all) g.destroyed = true;
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    return;
                }
                Disable(comp);
                Forget(comp);
                comp.gameObject.RemoveComponent(comp);
            }
            else obj.destroyed = true;
        }

        static void Disable(Component c)
        {
            StopCoroutinesOf(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.live && !mb.destroyed)
            {
                mb.live = false;
                mb.Call("OnDisable");
            }
        }

        static void Forget(Component c)
        {
            if (c.destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            StopCoroutinesOf(c);
            if (mb != null)
            {
                invokes.RemoveAll(i => i.owner == mb);
                mb.live = false;
                if (mb.awoken) mb.Call("OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static void AddCoroutine(Coroutine co)
        {
            coroutines.Add(co);
            Advance(co);
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (!co.done && which(co)) Stop(co);
        }

        internal static void StopCoroutinesOf(Component c)
        {
            if (coroutines.Count > 0) StopCoroutines(co => ReferenceEquals(co.owner, c));
        }

        static void Stop(Coroutine co)
        {
            co.done = true;
            if (co.child != null && !co.child.done) Stop(co.child);
        }

        static void Advance(Coroutine co)
        {
            for (int guard = 0; guard < 10000; guard++)
            {
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    more = false;
                }
                if (!more || co.done)
                {
                    Finish(co);
                    return;
                }
                object y = co.routine.Current;
                co.wait = null;
                co.child = null;
                co.atEndOfFrame = false;
                co.readyTime = 0;
                co.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds)
                {
                    co.readyTime = Time.now + ((WaitForSeconds)y).seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.atEndOfFrame = true;
                    co.readyFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                else if (y is Coroutine)
                {
                    Coroutine other = (Coroutine)y;
                    if (other.done) continue;
                    other.waiter = co;
                    co.wait = other;
                }
                else if (y is IEnumerator)
                {
                    Coroutine sub = new Coroutine { owner = co.owner, routine = (IEnumerator)y, waiter = co };
                    co.child = sub;
                    co.wait = sub;
                    coroutines.Add(sub);
                    Advance(sub);
                    if (sub.done && !co.done) continue;
                }
                else if (y is WWW || y is AsyncOperation)
                {
                    co.wait = y;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            Coroutine w = co.waiter;
            co.waiter = null;
            if (w != null && !w.done && w.wait == co && !w.atEndOfFrame) Advance(w);
        }

        static bool Ready(Coroutine co)
        {
            if (co.done || co.atEndOfFrame || Time.frameCount < co.readyFrame) return false;
            if (co.readyTime > 0 && Time.now < co.readyTime - Eps) return false;
            object w = co.wait;
            if (w == null) return true;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) if (Ready(co)) Advance(co);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.now + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.owner == owner && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.due > Time.now + Eps || !invokes.Contains(e)) continue;
                if (e.rate > 0f) e.due += e.rate;
                else invokes.Remove(e);
                if (e.owner.destroyed) continue;
                var m = MonoBehaviour.FindMethod(e.owner.GetType(), e.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else MonoBehaviour.CallMethod(e.owner, m, null);
            }
        }
    }
}
