// Stand-in for the engine's player loop: life cycle messages, the frame loop, coroutines and scene
// switches. The host registers the scene builders and drives frames with a delta it chooses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static bool building;
        static double time;
        static double fixedTime;
        internal static int frame;
        internal static int fixedStep;
        internal static string activeScene = "";
        internal static AsyncOperation sceneRequest;

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        /// <summary>
        /// Marks a template object: it takes no part in the frame loop and is not found by
        /// FindObjectOfType, but Instantiate copies it into the scene.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        /// <summary>
        /// Destroys every object, the kept ones too, and sets game time back to zero.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                DestroyNow(go);
            }
            objects.Clear();
            routines.Clear();
            destroyQueue.Clear();
            pendingAwake.Clear();
            sceneRequest = null;
            activeScene = "";
            time = fixedTime = 0;
            frame = fixedStep = 0;
            Time.time = Time.deltaTime = 0f;
            Input.Clear();
        }

        /// <summary>
        /// One frame: Start, fixed steps, Update, animators, coroutines, layout, render, then the
        /// deferred destroys and a requested scene switch.
        /// </summary>
        public static void Frame(float delta)
        {
            frame++;
            time += delta;
            Time.time = (float)time;
            Time.deltaTime = delta;
            Input.BeginFrame();
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                if (b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // The loop runs as many fixed steps as the elapsed time covers, with no upper bound,
            // so one large delta runs FixedUpdate many times. Unity limits a frame's catch-up to
            // Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                fixedStep++;
                Time.time = (float)fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Resume(true);
            }
            Time.time = (float)time;
            Time.deltaTime = delta;
            // No LateUpdate is sent in this stub. Unity calls LateUpdate on every enabled script
            // once per frame, after Update and after the coroutines that resume following Update.
            Each("Update");
            foreach (Animator a in Live<Animator>())
            {
                a.Tick(delta);
            }
            Resume(false);
            foreach (LayoutGroup g in Live<LayoutGroup>())
            {
                g.CalculateLayoutInputHorizontal();
            }
            foreach (Camera c in Live<Camera>())
            {
                foreach (MonoBehaviour b in c.GetComponents<MonoBehaviour>())
                {
                    if (b.started && b.enabled)
                    {
                        Send(b, "OnRenderImage", c.source, c.destination);
                    }
                }
            }
            // Deferred destroys run after OnRenderImage here. Unity finishes Object.Destroy after
            // the current Update loop but before rendering.
            foreach (Object o in destroyQueue.ToList())
            {
                DestroyNow(o);
            }
            destroyQueue.Clear();
            Input.EndFrame();
            if (sceneRequest != null && sceneRequest.allowSceneActivation)
            {
                SwitchScene(sceneRequest);
            }
        }

        static void SwitchScene(AsyncOperation request)
        {
            sceneRequest = null;
            foreach (GameObject go in objects.ToList())
            {
                if (!go.transform.root.gameObject.kept)
                {
                    DestroyNow(go);
                }
            }
            activeScene = request.scene;
            building = true;
            try
            {
                scenes[request.scene]();
            }
            finally
            {
                building = false;
            }
            foreach (Component c in pendingAwake.ToList())
            {
                Wake(c);
            }
            pendingAwake.Clear();
        }

        static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.destroyed || go.isPrefab || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (T c in go.components.OfType<T>().ToList())
                {
                    if (!c.destroyed && (!(c is Behaviour b) || b.enabled))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static IEnumerable<Component> Find(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (!go.destroyed && !go.isPrefab && go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (type.IsInstanceOfType(c) && !c.destroyed)
                        {
                            yield return c;
                        }
                    }
                }
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    Send(b, message);
                }
            }
        }

        #region life cycle

        internal static void Added(Component c)
        {
            if (building)
            {
                pendingAwake.Add(c);
            }
            else
            {
                Wake(c);
            }
        }

        /// <summary>
        /// Awake for every component of the active part of the hierarchy that has not had it yet.
        /// </summary>
        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                Added(c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Awaken(child.gameObject);
            }
        }

        static void Wake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed && b.gameObject.activeInHierarchy && !b.gameObject.isPrefab)
            {
                b.awoken = true;
                // Only Awake is sent here. This stub never sends OnEnable or OnDisable, unlike
                // Unity, which calls OnEnable right after Awake and again on each re-enable or
                // activation, and calls OnDisable when a script is disabled or its object is
                // deactivated.
                Send(b, "Awake");
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Coroutine co in routines)
            {
                if (!co.done && !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyNow(c);
                }
                go.transform.SetParent(null, false);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    StopAll(b, null);
                    if (b.awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                }
                c.destroyed = true;
                if (!(c is Transform))
                {
                    c.gameObject.components.Remove(c);
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        #endregion

        #region messages

        /// <summary>
        /// Calls a message method found by name on the object's class, private ones too; an exception
        /// is printed and the loop goes on.
        /// </summary>
        internal static void Send(object target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            if (!messages.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                messages[key] = found;
            }
            return found;
        }

        #endregion

        #region coroutines

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, name = name };
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in routines)
            {
                if (co.owner == owner && (name == null || co.name == name))
                {
                    co.done = true;
                }
            }
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                return;
            }
            co.wait = co.routine.Current;
            co.frame = frame;
            co.fixedStep = fixedStep;
            if (co.wait is WaitForSeconds w)
            {
                co.resumeAt = time + w.seconds;
            }
        }

        static void Resume(bool fixedPhase)
        {
            foreach (Coroutine co in routines.ToList())
            {
                if (co.done || co.owner.destroyed)
                {
                    co.done = true;
                }
                else if (Ready(co, fixedPhase))
                {
                    Step(co);
                }
            }
            routines.RemoveAll(co => co.done);
        }

        static bool Ready(Coroutine co, bool fixedPhase)
        {
            if (co.wait is WaitForFixedUpdate)
            {
                return fixedPhase && fixedStep > co.fixedStep;
            }
            if (fixedPhase || frame <= co.frame)
            {
                return false;
            }
            switch (co.wait)
            {
                case WaitForSeconds _:
                    return time >= co.resumeAt - 1e-6;
                case WaitUntil until:
                    return until.predicate();
                case Coroutine child:
                    return child.done;
                case WWW www:
                    return www.isDone;
                default:
                    return true;
            }
        }

        #endregion
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        internal object wait;
        internal int frame;
        internal int fixedStep;
        internal double resumeAt;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            return Engine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopAll(this, methodName);
        }
    }
}
