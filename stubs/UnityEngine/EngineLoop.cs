// Stand-in for the Unity player loop. Not a Unity API: the launcher (or a test) drives it with Frame().
// It sends the engine's messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// runs coroutines and Invoke timers, destroys objects and loads the scenes asked for by Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Each Frame advances Time by this fixed step, about 33 milliseconds, so a WaitForSeconds
		/// or Invoke delay passes in whole frames of stepped time, unlike Unity, where time between
		/// frames follows the real clock.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<string> scenesToLoad = new List<string>();
		static int awakeHeld;

		public static int FrameCount { get; private set; }

		// Runs one frame: Start for new behaviours, Update, coroutines, timers, LateUpdate, then the
		// destroys and scene loads asked for during the frame.
		public static void Frame()
		{
			Time.Advance(FrameTime);
			FrameCount++;
			for (int pass = 0; pass < 10 && CallStarts(); pass++) { }
			foreach (Behaviour b in LiveBehaviours().Where(b => b.started))
				if (Live(b))
					Messages.Call(b, "Update");
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && c.Ready())
					c.Step();
			coroutines.RemoveAll(c => c.done);
			foreach (Timer t in timers.ToList())
				if (Time.time >= t.at && timers.Contains(t))
					t.Fire();
			foreach (Behaviour b in LiveBehaviours().Where(b => b.started))
				if (Live(b))
					Messages.Call(b, "LateUpdate");
			foreach (Object o in toDestroy.ToList())
				DestroyNow(o);
			toDestroy.Clear();
			foreach (string scene in scenesToLoad.ToList())
				SceneLoader.Load(scene);
			scenesToLoad.Clear();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		public static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => o.InScene).ToList(); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void LoadSceneAtFrameEnd(string name) { scenesToLoad.Add(name); }

		static IEnumerable<Behaviour> LiveBehaviours()
		{
			return objects.Where(o => o.InScene && o.activeInHierarchy).SelectMany(o => o.components).OfType<Behaviour>().ToList();
		}

		static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.gameObject.InScene; }

		static bool CallStarts()
		{
			List<Behaviour> pending = LiveBehaviours().Where(b => !b.started && b.awoken && b.enabled).ToList();
			foreach (Behaviour b in pending)
			{
				if (b.started || !Live(b))
					continue;
				b.started = true;
				Messages.Call(b, "Start");
			}
			return pending.Count > 0;
		}

		internal static IDisposable HoldAwake()
		{
			awakeHeld++;
			return new Release();
		}

		class Release : IDisposable
		{
			public void Dispose() { awakeHeld--; }
		}

		internal static void ComponentAdded(Component c)
		{
			if (awakeHeld == 0 && c is Behaviour && c.gameObject.InScene && c.gameObject.activeInHierarchy)
				Wake((Behaviour)c);
		}

		// Awake and OnEnable for every active component of a hierarchy made while Awake was held.
		internal static void AwakeHierarchy(GameObject root)
		{
			if (awakeHeld > 0 || !root.InScene)
				return;
			foreach (GameObject g in root.Hierarchy(false).ToList())
				foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
					if (g.activeInHierarchy)
						Wake(b);
		}

		static void Wake(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Call(b, "Awake");
			}
			RefreshEnabled(b);
		}

		internal static void RefreshEnabled(Behaviour b)
		{
			bool shouldBeEnabled = Live(b) && b.awoken;
			if (shouldBeEnabled && !b.enabledCalled)
			{
				b.enabledCalled = true;
				Messages.Call(b, "OnEnable");
			}
			else if (!shouldBeEnabled && b.enabledCalled)
			{
				b.enabledCalled = false;
				Messages.Call(b, "OnDisable");
			}
		}

		// Runs a change to activation or parenting, then sends Awake/OnEnable/OnDisable where it changed,
		// and stops the coroutines of the behaviours that became inactive.
		internal static void ChangeActivation(GameObject go, Action change)
		{
			change();
			if (awakeHeld > 0 || !go.InScene)
				return;
			foreach (GameObject g in go.Hierarchy(true).ToList())
			{
				foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
				{
					if (g.activeInHierarchy)
						Wake(b);
					else
					{
						RefreshEnabled(b);
						if (b is MonoBehaviour)
							StopCoroutines((MonoBehaviour)b, c => true);
					}
				}
			}
		}

		internal static void DestroyAtFrameEnd(Object o)
		{
			if (!toDestroy.Contains(o))
				toDestroy.Add(o);
		}

		internal static void DestroyLater(Object o, float delay) { timers.Add(new Timer { at = Time.time + delay, destroy = o }); }

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed)
				return;
			var go = o as GameObject;
			if (go != null)
			{
				foreach (GameObject g in go.Hierarchy(true).Reverse().ToList())
					DestroyComponents(g);
				go.transform.SetParentRaw(null);
				foreach (GameObject g in go.Hierarchy(true).ToList())
				{
					g.OnDestroyObject();
					objects.Remove(g);
				}
				go.OnDestroyObject();
				objects.Remove(go);
			}
			else if (o is Transform)
				DestroyNow(((Transform)o).gameObject);
			else if (o is Component)
			{
				var c = (Component)o;
				Destroyed(c);
				c.gameObject.components.Remove(c);
				c.OnDestroyObject();
			}
			else
				o.OnDestroyObject();
		}

		static void DestroyComponents(GameObject g)
		{
			foreach (Component c in g.components.ToList())
				Destroyed(c);
		}

		static void Destroyed(Component c)
		{
			var b = c as Behaviour;
			if (b == null)
				return;
			if (b.enabledCalled)
			{
				b.enabledCalled = false;
				Messages.Call(b, "OnDisable");
			}
			if (b.awoken)
				Messages.Call(b, "OnDestroy");
			if (b is MonoBehaviour)
				StopCoroutines((MonoBehaviour)b, x => true);
			timers.RemoveAll(t => t.owner == b);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			var c = new Coroutine(owner, routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList())
				c.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string methodName, float time)
		{
			timers.Add(new Timer { at = Time.time + time, owner = owner, methodName = methodName });
		}

		class Timer
		{
			public float at;
			public MonoBehaviour owner;
			public string methodName;
			public Object destroy;

			public void Fire()
			{
				timers.Remove(this);
				if (destroy != null)
					DestroyNow(destroy);
				else if (!owner.destroyed && owner.gameObject.activeInHierarchy)
					Messages.Call(owner, methodName);
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		int yieldedFrame;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready()
		{
			if (owner.destroyed)
			{
				done = true;
				return false;
			}
			if (waitingFor is WaitForSeconds)
				return Time.time >= resumeAt;
			// A WWW counts as done at once, as its isDone is always true, where Unity keeps the
			// coroutine waiting until the download finishes.
			if (waitingFor is WWW)
				return ((WWW)waitingFor).isDone;
			if (waitingFor is Coroutine)
				return ((Coroutine)waitingFor).done;
			return EngineLoop.FrameCount > yieldedFrame;
		}

		// Runs the routine up to its next yield.
		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					stack.Push((IEnumerator)current);
					continue;
				}
				waitingFor = current;
				yieldedFrame = EngineLoop.FrameCount;
				if (current is WaitForSeconds)
					resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
