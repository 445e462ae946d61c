// Stand-in for the Unity player's loop (not a Unity API): scenes, frames, messages, coroutines, Invoke, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>Stands in for the Unity player's loop: the scene table (build index = order of AddScene),
	/// scene loads, and frames of Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines and
	/// destroys.</summary>
	public static class PlayerHost
	{
		sealed class Invocation { public MonoBehaviour owner; public string method; public float at; public bool cancelled; }
		sealed class SceneLoad : AsyncOperation { public int index; }

		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<SceneLoad> asyncLoads = new List<SceneLoad>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double skew, lastFrameAt;
		static int pendingLoad = -1;
		internal static int loadedLevel = -1;
		internal static float levelLoadTime;

		internal static bool QuitRequested { get; set; }

		public static void AddScene(string name, Action build) { scenes.Add((name, build)); }
		public static void LoadFirstScene() { LoadNow(0, false); lastFrameAt = Clock(); }

		public static void RunFrame() { Frame(Clock() - lastFrameAt); }
		// One frame as if unscaledDeltaTime seconds had passed since the last one (at least the real time).
		public static void RunFrame(float unscaledDeltaTime)
		{
			skew += Math.Max(0, lastFrameAt + unscaledDeltaTime - Clock());
			RunFrame();
		}

		// Frames paced at 30 per second until Application.Quit or until the time is up.
		public static void Run(double seconds)
		{
			var watch = Stopwatch.StartNew();
			double next = 0;
			while (!QuitRequested && watch.Elapsed.TotalSeconds < seconds)
			{
				RunFrame();
				next += 1.0 / 30;
				double wait = next - watch.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				else if (wait < -0.25) next = watch.Elapsed.TotalSeconds;
			}
		}

		// For tests: destroys every object at once and clears scenes, loaded assets, coroutines, invokes, the quit flag and Time.
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
			sceneObjects.Clear(); scenes.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); asyncLoads.Clear();
			Resources.Clear();
			pendingLoad = loadedLevel = -1;
			QuitRequested = false;
			skew = 0; clock.Restart(); lastFrameAt = 0; levelLoadTime = 0;
			Time.ResetClock();
		}

		internal static double Clock() { return clock.Elapsed.TotalSeconds + skew; }

		static void Frame(double unscaled)
		{
			lastFrameAt += unscaled;
			Time.Advance((float)unscaled);
			RunStarts();
			// No FixedUpdate or OnGUI message is ever sent in this frame, unlike Unity's player
			// loop, which calls both.
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, "Update");
			RunInvokes();
			StepRoutines(false);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, "LateUpdate");
			StepRoutines(true);
			// Deferred destroys are carried out after end-of-frame coroutines have run; Unity
			// finishes them before rendering, so before any WaitForEndOfFrame coroutine resumes.
			Object[] due = doomed.ToArray();
			doomed.Clear();
			foreach (Object d in due) if (!d.destroyed) DestroyNow(d);
			RunLoads();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 8; pass++)
			{
				MonoBehaviour[] pending = Behaviours().Where(mb => !mb.started && mb.awoken && mb.isActiveAndEnabled).ToArray();
				if (pending.Length == 0) return;
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					if (Send(mb, "Start") is IEnumerator routine) StartRoutine(mb, routine, "Start");
				}
			}
		}

		// ---- objects and messages ----

		internal static void Register(GameObject go) { sceneObjects.Add(go); }   // once: at creation, or when a copy joins the scene
		internal static GameObject[] SceneObjects() { return sceneObjects.Where(go => !go.destroyed).ToArray(); }
		static MonoBehaviour[] Behaviours() { return sceneObjects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray(); }

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount);
			return methods[key] = found;
		}

		// Calls a message on a behaviour if it has it; an exception is logged and the caller goes on.
		internal static object Send(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		// SendMessage: every behaviour of the object that has the method (one parameter taking the value, or none).
		internal static bool SendToObject(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.destroyed) continue;
				MethodInfo one = FindMethod(mb.GetType(), name, 1);
				if (one != null && (value == null ? !one.GetParameters()[0].ParameterType.IsValueType : one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
					{ Send(mb, name, value); received = true; }
				else if (FindMethod(mb.GetType(), name, 0) != null) { Send(mb, name); received = true; }
			}
			return received;
		}

		// Brings a component's Awake/OnEnable/OnDisable in line with its object's active state and enabled flag.
		internal static void Sync(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (!mb.gameObject.activeInHierarchy)
			{
				if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
				if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			}
			if (mb.enabledValue != mb.live) { mb.live = mb.enabledValue; Send(mb, mb.live ? "OnEnable" : "OnDisable"); }
		}

		internal static void SyncTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Sync(c);
			if (!go.activeInHierarchy)
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>()) foreach (Coroutine r in mb.routines.ToArray()) r.Stop();
			foreach (Transform child in go.transform.children.ToArray()) SyncTree(child.gameObject);
		}

		internal static void ScheduleDestroy(Object obj) { doomed.Add(obj); }

		internal static void DestroyNow(Object obj)
		{
			switch (obj)
			{
				case GameObject go:
					go.transform.SetParentQuiet(null, false);
					DestroyTree(go);
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					break;
				case Component c:
					DestroyComponent(c);
					Object.RemoveRef(c.gameObject.components, c);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			go.destroyed = true;
			Object.RemoveRef(sceneObjects, go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
				mb.StopAllCoroutines();
				CancelInvokes(mb);
				if (mb.awoken) Send(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, methodName);
			owner.routines.Add(c);
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			c.wait = null;
			c.endOfFrame = false;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.done)
			{
				c.Stop();
				foreach (Coroutine waiting in routines.ToArray())   // a coroutine waiting on this one goes on at once
					if (waiting.wait == c && !waiting.done && waiting.lastFrame != Time.frameCount) Step(waiting);
				return;
			}
			object y = c.routine.Current;
			if (y is WaitForSeconds w) { c.wait = w; c.resumeAt = Time.time + w.seconds; }
			else if (y is WaitForEndOfFrame) c.endOfFrame = true;
			else if (y is CustomYieldInstruction || y is Coroutine || y is AsyncOperation) c.wait = y;
			else if (y is IEnumerator nested) c.wait = StartRoutine(c.owner, nested, null);
		}

		static bool Ready(Coroutine c)
		{
			try
			{
				switch (c.wait)
				{
					case WaitForSeconds _: return Time.time >= c.resumeAt;
					case Coroutine w: return w.done;
					case AsyncOperation op: return op.isDone;
					case CustomYieldInstruction y: return !y.keepWaiting;
					default: return true;
				}
			}
			catch (Exception e) { Debug.LogException(e); return true; }
		}

		static void StepRoutines(bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.Stop();
				else if (endOfFrame ? c.endOfFrame : !c.endOfFrame && c.lastFrame != Time.frameCount && Ready(c)) Step(c);
			}
			routines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay });
		}
		internal static void CancelInvokes(MonoBehaviour owner)
		{
			foreach (Invocation i in invokes) if (i.owner == (object)owner) i.cancelled = true;
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.cancelled || i.at > Time.time) continue;
				if (i.owner.destroyed) { i.cancelled = true; continue; }
				i.cancelled = true;
				if (FindMethod(i.owner.GetType(), i.method, 0) == null)
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Send(i.owner, i.method);
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- scenes ----

		internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].name : ""; }
		internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.name == name); }
		internal static bool IsLoading { get { return pendingLoad >= 0 || asyncLoads.Count > 0; } }

		internal static bool CheckScene(int index, string name)
		{
			if (index >= 0 && index < scenes.Count) return true;
			Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
			return false;
		}
		internal static void RequestLoad(int index) { pendingLoad = index; }
		internal static AsyncOperation RequestLoadAsync(int index)
		{
			var op = new SceneLoad { index = index };
			asyncLoads.Add(op);
			return op;
		}

		static void RunLoads()
		{
			if (pendingLoad >= 0) { int index = pendingLoad; pendingLoad = -1; LoadNow(index, true); }
			foreach (SceneLoad op in asyncLoads.ToArray())
			{
				// An async load reaches 0.9 progress and, if activation is allowed, completes in
				// the end-of-frame pass that follows the request, whereas Unity's asynchronous
				// loads are spread over several frames.
				op.progressValue = 0.9f;
				if (!op.allowSceneActivation) continue;
				asyncLoads.Remove(op);
				LoadNow(op.index, true);
				op.progressValue = 1f;
				op.done = true;
			}
		}

		// Destroys every root not kept by DontDestroyOnLoad, builds the scene, then OnLevelWasLoaded(index).
		static void LoadNow(int index, bool notify)
		{
			if (!CheckScene(index, SceneName(index))) return;
			foreach (GameObject go in sceneObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray()) DestroyNow(go);
			loadedLevel = index;
			levelLoadTime = Time.time;
			Debug.Log("Scene " + index + " \"" + scenes[index].name + "\" loaded");
			try { scenes[index].build(); }
			catch (Exception e) { Debug.LogException(e); }
			if (notify)
				foreach (MonoBehaviour mb in Behaviours()) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "OnLevelWasLoaded", index);
		}
	}
}
