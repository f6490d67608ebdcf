// Stands in for Unity's engine: objects, game objects, components, behaviours and their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// These are objects, game objects and behaviours whose null checks treat destroyed objects as
	/// null, driven by an Engine frame. Each frame runs Start, Update and FixedUpdate, then
	/// coroutines and OnGUI passes, then pending destruction and any queued scene load. Time moves
	/// by a fixed step per frame.
	/// </summary>
	public class Object
	{
		string ownName;
		internal bool destroyed, dying;
		internal float destroyAt = -1;

		public virtual string name { get { return ownName; } set { ownName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o == null); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// Only a GameObject can be cloned here, and its components come back as fresh instances of
		/// the same types with no field values copied. Unity's Instantiate also accepts components
		/// and copies serialized fields and child objects.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject;
			if (go == null) throw new ArgumentException("Only GameObjects can be instantiated here: " + original.GetType().Name);
			var copy = new GameObject(go.name + "(Clone)");
			foreach (var c in go.components) copy.AddComponent(c.GetType());
			copy.SetActive(go.activeSelf);
			return copy;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj == null || obj.dying) return;
			obj.destroyAt = Time.time + t;
			Engine.toDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { if (obj != null) Engine.Kill(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.keep = true;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, active = true, asset;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			if (!asset) Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !asset && !destroyed; } }

		public void SetActive(bool value)
		{
			if (value == active) return;
			active = value;
			foreach (var c in components.ToArray())
			{
				var b = c as Behaviour;
				if (value) { Engine.Wake(c); if (b != null && b.enabled) Engine.Send(b, "OnEnable"); }
				else if (b != null)
				{
					if (b.awake && b.enabled) Engine.Send(b, "OnDisable");
					(b as MonoBehaviour)?.StopAllCoroutines();
				}
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => FindType(a, className)).FirstOrDefault(t => t != null);
			if (type == null) { Debug.LogError("AddComponent: no class named '" + className + "'"); return null; }
			return AddComponent(type);
		}
		static Type FindType(Assembly a, string name)
		{
			Type[] types;
			try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			return types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
		}
		public Component AddComponent(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("AddComponent: " + type + " is not a Component");
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour m) Engine.behaviours.Add(m);
			if (activeInHierarchy)
			{
				Engine.Wake(c);
				if (c is Behaviour b && b.enabled && !c.destroyed) Engine.Send(b, "OnEnable");
			}
			return c;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awake;
		public GameObject gameObject { get { return go; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (awake && go != null && go.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.Find(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var args = m.GetParameters().Length == 0 ? null : new[] { value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args), methodName);
		}
		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
			var co = new Coroutine(routine, methodName);
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				co.done = true;
				return co;
			}
			routines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in routines.Where(c => c.method == methodName)) c.done = true;
		}
		internal void StopAllCoroutines() { foreach (var c in routines) c.done = true; routines.Clear(); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly string method;
		internal bool done;
		internal int stepped = -1;
		object wait;
		double until;

		internal Coroutine(IEnumerator routine, string method)
		{
			this.method = method;
			stack.Push(routine);
		}

		internal bool Ready
		{
			get
			{
				if (wait is Coroutine c) return c.done;
				if (wait is WWW w) return w.isDone;
				if (wait is WaitForSeconds) return Engine.time + 1e-4 >= until;
				return true;
			}
		}

		internal void Step()
		{
			stepped = Engine.frame;
			while (!done && stack.Count > 0)
			{
				var e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Engine.Report(ex); done = true; break; }
				if (done) break;
				if (!more) { stack.Pop(); continue; }
				wait = e.Current;
				if (wait is IEnumerator inner) { stack.Push(inner); continue; }
				if (wait is WaitForSeconds s) until = Engine.time + s.seconds;
				return;
			}
			done = true;
		}
	}

	public static class Time
	{
		public static float time { get { return (float)Engine.time; } }
		/// <summary>
		/// This is always the fixed 0.02-second step here, whereas Unity's deltaTime follows the
		/// real frame time.
		/// </summary>
		public static float deltaTime { get { return Engine.Step; } }
		/// <summary>
		/// This is the simulated frame time here, which advances by frames rather than by the real
		/// wall-clock time Unity reports.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)Engine.time; } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelTime); } }
	}

	/// The runtime: objects, messages, the frame loop and scenes.
	internal static class Engine
	{
		public const float Step = 0.02f;
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		public static readonly List<Object> toDestroy = new List<Object>();
		public static double time, levelTime;
		public static int frame, mainThread;
		public static string pendingLevel;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static MethodInfo Find(Type type, string name)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, name), out var m)) return m;
				for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
				return methods[(type, name)] = m;
			}
		}

		/// Calls a message by name if the behaviour has it (private ones too); an exception is logged as Unity does.
		public static void Send(Component c, string message, params object[] args)
		{
			var m = Find(c.GetType(), message);
			if (m == null) return;
			try
			{
				var ps = m.GetParameters();
				m.Invoke(c, ps.Length == 0 ? null : ps.Length == args.Length ? args : new object[ps.Length]);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		public static void Report(Exception e)
		{
			Debug.Emit(e.GetType().Name + ": " + e.Message, e.ToString(), LogType.Exception);
		}

		public static void Wake(Component c)
		{
			if (c.awake || c.destroyed) return;
			c.awake = true;
			if (c is MonoBehaviour) Send(c, "Awake");
		}

		/// Destroys now: OnDisable and OnDestroy for awoken behaviours, then the object counts as null.
		public static void Kill(Object obj, bool quiet = false)
		{
			if (obj.destroyed) return;
			obj.dying = true;
			if (obj is GameObject go)
			{
				foreach (var c in go.components.ToArray()) Kill(c, quiet);
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			var comp = obj as Component;
			if (comp == null) { obj.destroyed = true; return; } // an asset, such as a texture
			if (comp is MonoBehaviour m)
			{
				if (!quiet && m.awake)
				{
					if (m.enabled && comp.go.activeInHierarchy) Send(m, "OnDisable");
					Send(m, "OnDestroy");
				}
				m.StopAllCoroutines();
				behaviours.Remove(m);
			}
			comp.destroyed = true;
			comp.go.components.Remove(comp);
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && !b.dying && b.enabled && b.go.activeInHierarchy && !b.go.dying; }

		public static void Frame()
		{
			Input.BeginFrame();
			var list = behaviours.ToArray();
			foreach (var b in list) if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
			foreach (var b in list) if (b.started && Live(b)) Send(b, "Update");
			// FixedUpdate runs exactly once a frame, after Update, here. Unity runs it before
			// Update at a fixed rate, zero or several times a frame.
			foreach (var b in list) if (b.started && Live(b)) Send(b, "FixedUpdate");
			// Coroutines resume once a frame; one waiting on another that ends here resumes in this frame too.
			for (bool more = true; more;)
			{
				more = false;
				foreach (var b in list)
					foreach (var co in b.routines.ToArray())
						if (!co.done && co.stepped != frame && co.Ready) { co.Step(); more = true; }
			}
			foreach (var b in list) b.routines.RemoveAll(c => c.done);
			// A frame with a tap has an input pass (which takes it) before the repaint pass, as Unity's events do.
			for (bool input = GUI.tap != null; ; input = false)
			{
				GUI.BeginFrame(input);
				foreach (var b in list)
					if (b.started && Live(b) && Find(b.GetType(), "OnGUI") != null)
					{
						GUI.BeginPass();
						Send(b, "OnGUI");
					}
				if (!input) break;
			}
			GUI.EndFrame();
			foreach (var o in toDestroy.ToArray())
				if (o.destroyAt <= time + 1e-4) { toDestroy.Remove(o); Kill(o); }
			if (pendingLevel != null)
			{
				var level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
			frame++;
			time = frame * (double)Step;
		}

		public static void LoadScene(string scene)
		{
			foreach (var go in objects.ToArray()) if (!go.keep) Kill(go);
			scene = Player.scenes.Keys.First(k => string.Equals(k, scene, StringComparison.OrdinalIgnoreCase));
			Player.current = scene;
			levelTime = time;
			foreach (var t in Player.scenes[scene]) new GameObject(t.Name).AddComponent(t);
		}

		public static void Reset()
		{
			mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
			foreach (var go in objects.ToArray()) Kill(go, true);
			toDestroy.Clear();
			pendingLevel = null;
			time = levelTime = 0;
			frame = 0;
		}
	}
}
