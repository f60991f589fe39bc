// Stand-in for the Unity engine: the host's side. Runs frames (lifecycle, coroutines, destroys),
// loads scenes through registered builders, and records what the phone and services were asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>Scene builders by scene name: what a scene would hold, created when the game loads it.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Every AndroidJavaClass.CallStatic: class, method and arguments.</summary>
        public static readonly List<(string className, string method, object[] args)> JavaCalls = new List<(string, string, object[])>();
        /// <summary>What the phone answers for a method name; unset methods answer the default of their type.</summary>
        public static readonly Dictionary<string, object> JavaReturns = new Dictionary<string, object>();
        /// <summary>Every analytics event: name and values.</summary>
        public static readonly List<(string name, IDictionary<string, object> values)> AnalyticsEvents = new List<(string, IDictionary<string, object>)>();
        /// <summary>Every address given to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>Every Camera.Render: the camera, its target texture (null: the screen) and where it stood.</summary>
        public static readonly List<(Camera camera, RenderTexture target, Vector3 position)> Renders = new List<(Camera, RenderTexture, Vector3)>();
        /// <summary>Exceptions thrown by game code inside engine callbacks (logged and skipped, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Unity's script execution order, a project setting: among objects woken together, lower values wake first; unlisted scripts are 0.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();
        /// <summary>The build settings' scene list, a project setting: scene paths by build index.</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(UnityEngine.Object obj, float time)> delayedDestroys = new List<(UnityEngine.Object, float)>();
        static readonly List<UnityEngine.Object> pendingDestroys = new List<UnityEngine.Object>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData activeScene;
        internal static SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");
        static SceneData buildTarget;
        static int suppressAwake;

        static Engine()
        {
            Reset();
        }

        #region Frames

        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Step(float dt = 1f / 30f)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            // Objects made since the last frame had their Start before its end, as in Unity (so before a load).
            RunStarts();
            ProcessSceneLoads();
            RunStarts();
            // FixedUpdate is sent once per frame whenever time moves, whatever dt is; Unity sends
            // it zero or more times per frame, as many as fixed timesteps fit into the elapsed
            // time.
            if (Time.deltaTime > 0f)
            {
                Broadcast("FixedUpdate");
            }
            PhysicsWorld.Step();
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                {
                    c.EngineFrame();
                }
            }
            Broadcast("Update");
            RunCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame here; Unity calls it at least twice per frame (layout
            // and repaint) and again for each input event.
            Broadcast("OnGUI");
            RunCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Steps frames until Application.Quit or the frame count is reached.</summary>
        public static void Run(int frames, float dt = 1f / 30f)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step(dt);
            }
        }

        /// <summary>Steps frames covering the given seconds (unscaled).</summary>
        public static void Advance(float seconds, float dt = 1f / 30f)
        {
            int frames = Mathf.CeilToInt(seconds / dt - 0.0001f);
            Run(frames, dt);
        }

        /// <summary>The phone gives or takes the app's focus: OnApplicationFocus reaches every active script.</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Messages.Send(c, "OnApplicationFocus", hasFocus, true);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b is MonoBehaviour && b.enabledState && b.started && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Messages.Send(b, message, null, false);
                }
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && !b.started && b.enabledState && !b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        b.started = true;
                        any = true;
                        Messages.Send(b, "Start", null, false);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        #endregion

        #region Objects and lifecycle

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            go.MoveToScene(buildTarget ?? activeScene);
        }

        internal static void Register(Component c)
        {
            components.Add(c);
        }

        internal static void Unregister(GameObject go)
        {
            gameObjects.Remove(go);
        }

        internal static void Unregister(Component c)
        {
            components.Remove(c);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return gameObjects.Where(g => !g.destroyed).ToArray();
        }

        internal static IEnumerable<GameObject> ActiveRoots()
        {
            return loadedScenes.Concat(new[] { DontDestroyScene }).SelectMany(s => s.roots).Where(g => g.activeInHierarchy).ToArray();
        }

        internal static IEnumerable<UnityEngine.Object> FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                return AllGameObjects().Where(g => g.activeInHierarchy).Cast<UnityEngine.Object>();
            }
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToArray();
        }

        internal static void Activate(GameObject go)
        {
            if (suppressAwake > 0 || !go.activeInHierarchy)
            {
                return;
            }
            // Parent before child, stably sorted by the script execution order.
            foreach (Component c in go.ComponentsInChildren(typeof(Component), false).OrderBy(c => ExecutionOrder.TryGetValue(c.GetType(), out int order) ? order : 0).ToArray())
            {
                if (c.gameObject.activeInHierarchy)
                {
                    Activate(c);
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (suppressAwake > 0 || c.destroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
                if (c is MonoBehaviour)
                {
                    Messages.Send(c, "Awake", null, false);
                }
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b.enabledState && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledState = true;
                if (b is MonoBehaviour)
                {
                    Messages.Send(b, "OnEnable", null, false);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enabledState)
                {
                    b.enabledState = false;
                    if (b is MonoBehaviour)
                    {
                        Messages.Send(b, "OnDisable", null, false);
                    }
                }
                if (c is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void ScheduleDestroy(UnityEngine.Object obj, float t)
        {
            if (t > 0f)
            {
                delayedDestroys.Add((obj, Time.time + t));
            }
            else if (!pendingDestroys.Contains(obj))
            {
                pendingDestroys.Add(obj);
            }
        }

        static void ProcessDestroys()
        {
            foreach (var d in delayedDestroys.ToArray())
            {
                if (Time.time >= d.time)
                {
                    delayedDestroys.Remove(d);
                    pendingDestroys.Add(d.obj);
                }
            }
            while (pendingDestroys.Count > 0)
            {
                UnityEngine.Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (UnityEngine.Object o in batch)
                {
                    if (o)
                    {
                        o.DestroyNow();
                    }
                }
            }
        }

        /// <summary>Creates objects with their Awake and OnEnable held until the build returns, as a scene's objects are.</summary>
        public static void Build(Action build)
        {
            SceneData target = buildTarget ?? activeScene;
            List<GameObject> before = target.roots.ToList();
            suppressAwake++;
            try
            {
                build();
            }
            finally
            {
                suppressAwake--;
            }
            if (suppressAwake == 0)
            {
                foreach (GameObject root in target.roots.ToArray())
                {
                    if (!before.Contains(root))
                    {
                        Activate(root);
                    }
                }
            }
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            co.lastStepFrame = Time.frameCount;
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                co.waitingOn = current;
                if (current is WaitForSeconds)
                {
                    co.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
                    return;
                }
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    co.stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is Coroutine && ((Coroutine)current).done)
                {
                    continue;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || co.lastStepFrame >= Time.frameCount)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.resumeTime;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).done;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            if (w is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)w).keepWaiting;
            }
            // Any other yielded value resumes at the next frame's coroutine pass after Update,
            // WaitForFixedUpdate included; Unity resumes WaitForFixedUpdate after the physics step
            // instead.
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    co.lastStepFrame = Time.frameCount;
                    co.waitingOn = null;
                    Advance(co);
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && c.routine == routine).ToArray())
            {
                Finish(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == (object)owner)
            {
                Finish(routine);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && c.methodName == methodName).ToArray())
            {
                Finish(co);
            }
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToArray())
            {
                Finish(co);
            }
            invokes.RemoveAll(i => i.owner == (object)owner);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add((owner, method, Time.time + time));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (Time.time < i.time || !invokes.Contains(i))
                {
                    continue;
                }
                invokes.Remove(i);
                if (i.owner.destroyed)
                {
                    continue;
                }
                // A method the script lacks is skipped silently, since Send only returns false;
                // Unity logs an error that the invoked method couldn't be called.
                Messages.Send(i.owner, i.method, null, false);
            }
        }

        #endregion

        #region Scenes

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            pendingLoads.Add((name, mode, op));
            return op;
        }

        static void ProcessSceneLoads()
        {
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var load in loads)
            {
                // A held load is set aside while later queued loads still complete; in Unity, a
                // load waiting on allowSceneActivation blocks the loads queued after it.
                if (!load.op.allowSceneActivation)
                {
                    // As in Unity, a load held back from activation does not complete until it is allowed.
                    pendingLoads.Add(load);
                    continue;
                }
                LoadNow(load.name, load.mode);
                load.op.Complete();
                // As in Unity, a coroutine waiting on the load resumes as it completes, before the scene's Start.
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (co.waitingOn == load.op && !co.done && co.owner && co.owner.gameObject.activeInHierarchy)
                    {
                        co.lastStepFrame = Time.frameCount;
                        co.waitingOn = null;
                        Advance(co);
                    }
                }
            }
        }

        /// <summary>Loads a scene at once, running its builder (the engine's part of a scene load).</summary>
        public static Scene LoadNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loadedScenes.ToArray())
                {
                    Unload(s);
                }
            }
            // Any name loads, as an empty scene when it has no registered builder, and BuildScenes
            // is never consulted; Unity refuses, with an error, a scene missing from the build
            // settings.
            SceneData scene = new SceneData(name);
            loadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null)
            {
                activeScene = scene;
            }
            Console.WriteLine("[scene] loaded " + name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            Action builder;
            if (Scenes.TryGetValue(name, out builder))
            {
                SceneData previous = buildTarget;
                buildTarget = scene;
                try
                {
                    Build(builder);
                }
                finally
                {
                    buildTarget = previous;
                }
            }
            return new Scene(scene);
        }

        internal static void Unload(SceneData scene)
        {
            // Objects made by OnDestroy while the scene closes go with it, as Unity cleans them up.
            while (scene.roots.Count > 0)
            {
                foreach (GameObject root in scene.roots.ToArray())
                {
                    root.DestroyNow();
                }
            }
            scene.isLoaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene)
            {
                activeScene = loadedScenes.FirstOrDefault();
            }
            if (scene.name != "")
            {
                Console.WriteLine("[scene] unloaded " + scene.name);
            }
        }

        #endregion

        /// <summary>Clears every object, scene, timer and record, as at a fresh start of the engine.</summary>
        public static void Reset()
        {
            pendingLoads.Clear();
            foreach (SceneData s in loadedScenes.ToArray())
            {
                Unload(s);
            }
            foreach (GameObject root in DontDestroyScene.roots.ToArray())
            {
                root.DestroyNow();
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                go.DestroyNow();
            }
            gameObjects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            delayedDestroys.Clear();
            pendingDestroys.Clear();
            Scenes.Clear();
            JavaCalls.Clear();
            JavaReturns.Clear();
            AnalyticsEvents.Clear();
            OpenedUrls.Clear();
            Renders.Clear();
            Exceptions.Clear();
            ExecutionOrder.Clear();
            BuildScenes.Clear();
            QuitRequested = false;
            suppressAwake = 0;
            buildTarget = null;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            AudioListener.Reset();
            PhysicsWorld.Reset();
            TouchScreenKeyboard.Reset();
            DontDestroyScene = new SceneData("DontDestroyOnLoad");
            activeScene = new SceneData("");
            loadedScenes.Add(activeScene);
        }
    }
}
