// Stands in for Unity 4's player loop: MonoBehaviour (coroutines, Invoke), the frame (Start, Update,
// FixedUpdate, coroutines, Invokes), game time, input state, WWW; plus the host's PlayerLoop controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.Start(this, routine); }
		public void StopAllCoroutines() { PlayerLoop.Forget(this, false); }
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, at = PlayerLoop.now + time, repeat = repeatRate }); }
		public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		double until;
		int frame = -1;

		internal void Step()
		{
			if (done || !Ready())
				return;
			try
			{
				done = !routine.MoveNext();
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogError(e);
			}
			if (done)
				return;
			wait = routine.Current;
			frame = Time.frameCount;
			WaitForSeconds w = wait as WaitForSeconds;
			if (w != null)
				until = PlayerLoop.now + w.seconds;
		}

		// A WWW is waited for within the frame, so runs do not depend on how fast the network answers.
		bool Ready()
		{
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			if (wait is WWW)
				return ((WWW)wait).isDone;
			return frame < Time.frameCount && (!(wait is WaitForSeconds) || PlayerLoop.now >= until - 1e-5);
		}
	}

	// A real HTTP GET (HttpClient honours http_proxy); it completes within the frame that first looks at it.
	// Offline (UNITY_OFFLINE) it fails at once, as on a device with no connection.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly System.Threading.Tasks.Task<HttpResponseMessage> request;
		string body, fail;
		bool finished;

		public WWW(string url)
		{
			request = Application.internetReachability == NetworkReachability.NotReachable
				? System.Threading.Tasks.Task.FromException<HttpResponseMessage>(new HttpRequestException("network unreachable"))
				: client.GetAsync(url);
		}

		public bool isDone { get { Finish(); return true; } }
		public string text { get { Finish(); return body; } }
		public string error { get { Finish(); return fail; } }

		void Finish()
		{
			if (finished)
				return;
			finished = true;
			try
			{
				HttpResponseMessage r = request.Result;
				body = r.Content.ReadAsStringAsync().Result;
				if (!r.IsSuccessStatusCode)
					fail = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e)
			{
				body = "";
				fail = (e.InnerException ?? e).Message;
			}
		}
	}

	public static class PlayerLoop
	{
		internal class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double at;
			internal float repeat;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Queue<string[]> messages = new Queue<string[]>();
		static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
		internal static double now, fixedNow;
		internal static int frames;
		internal static bool quitting;

		// Unity's UnitySendMessage: delivered with SendMessage at the start of the next frame.
		public static void QueueMessage(string objectName, string method, string text)
		{
			lock (messages)
				messages.Enqueue(new[] { objectName, method, text });
		}

		public static void Frame()
		{
			frames++;
			string[][] queued;
			lock (messages)
			{
				queued = messages.ToArray();
				messages.Clear();
			}
			foreach (string[] m in queued)
			{
				GameObject target = GameObject.Find(m[0]);
				if (target == null)
					Debug.LogError("SendMessage: object " + m[0] + " not found!");
				else
					target.SendMessage(m[1], m[2], SendMessageOptions.RequireReceiver);
			}
			var live = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				if (g.live)
					live.AddRange(g.comps.OfType<MonoBehaviour>());
			foreach (MonoBehaviour b in live)
				if (!b.started && Running(b))
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in live)
				if (b.started && Running(b))
					Call(b, "Update");
			// FixedUpdate runs here after Update, where Unity runs the fixed steps before Update
			// in each frame; LateUpdate is never called.
			for (; fixedNow <= now + 1e-5; fixedNow += Time.fixedDeltaTime)
				foreach (MonoBehaviour b in live)
					if (b.started && Running(b))
						Call(b, "FixedUpdate");
			foreach (Coroutine c in routines.ToArray())
				c.Step();
			routines.RemoveAll(c => c.done);
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.at > now + 1e-5 || !invokes.Contains(i))
					continue;
				if (i.repeat > 0f)
					i.at += i.repeat;
				else
					invokes.Remove(i);
				Call(i.owner, i.method);
			}
			Input.EndFrame();
			now += 1.0 / Application.Fps;
		}

		public static void RunSeconds(float s)
		{
			for (double end = now + s - 1e-6; now < end && !quitting; )
				Frame();
		}

		// Destroys every object and clears time, input and the stand-in's state (for in-process tests).
		public static void Reset()
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList())
				Object.Destroy(g);
			objects.Clear();
			invokes.Clear();
			routines.Clear();
			lock (messages)
				messages.Clear();
			now = fixedNow = 0;
			frames = 0;
			quitting = false;
			Application.targetFrameRate = 30;
			Input.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			Random.Reset();
			Social.Active = null;
			AudioSource.shots.Clear();
		}

		internal static void Quit()
		{
			quitting = true;
			foreach (GameObject g in objects.ToArray())
				if (g.live)
					foreach (Component c in g.comps.ToArray())
						Call(c, "OnApplicationQuit");
		}

		static bool Running(MonoBehaviour b) { return !b.destroyed && b.enabled && b.go.live; }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			c.Step();
			return c;
		}

		// Stops the component's coroutines; a destroyed one also loses its Invokes.
		internal static void Forget(Component c, bool destroyed)
		{
			foreach (Coroutine r in routines)
				if (r.owner == (object)c)
					r.done = true;
			if (destroyed)
				invokes.RemoveAll(i => i.owner == (object)c);
		}

		// Calls the named method (public or not, incl. inherited) if the component has one; parameters
		// not supplied take their declared defaults; a returned IEnumerator runs as a coroutine.
		internal static bool Call(Component c, string name, params object[] args)
		{
			MethodInfo m = Method(c.GetType(), name, args.Length);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			var a = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				if (i >= args.Length && !ps[i].HasDefaultValue)
				{
					Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": it requires a parameter.");
					return true;
				}
				a[i] = i < args.Length ? args[i] : ps[i].DefaultValue;
			}
			try
			{
				IEnumerator routine = m.Invoke(c, a) as IEnumerator;
				if (routine != null && c is MonoBehaviour)
					Start((MonoBehaviour)c, routine);
			}
			catch (Exception e)
			{
				Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
			}
			return true;
		}

		static MethodInfo Method(Type type, string name, int argCount)
		{
			var key = Tuple.Create(type, name, argCount);
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
				return m;
			for (Type t = type; m == null && t.Namespace != "UnityEngine"; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(i => i.Name == name && i.GetParameters().Count(p => !p.HasDefaultValue) <= 1)
					.OrderBy(i => i.GetParameters().Length == argCount ? 0 : i.GetParameters().Length > argCount ? 1 : 2)
					.FirstOrDefault();
			return methods[key] = m;
		}
	}

	public class Time
	{
		/// <summary>
		/// Game time advances by exactly 1/Fps per frame, whatever time the frame really takes,
		/// unlike Unity's measured time.
		/// </summary>
		public static float time { get { return (float)PlayerLoop.now; } }
		/// <summary>
		/// A fixed 1/Fps rather than the measured frame time, and it stays so inside FixedUpdate,
		/// where Unity returns fixedDeltaTime there.
		/// </summary>
		public static float deltaTime { get { return 1f / Application.Fps; } }
		/// <summary>
		/// Always 0.02, which is Unity's default, but there is no setter, where Unity lets it be
		/// changed.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static int frameCount { get { return PlayerLoop.frames; } }
		// The level is never reloaded.
		public static float timeSinceLevelLoad { get { return time; } }
	}

	public enum KeyCode { Escape, LeftShift, X }

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		internal Touch(TouchPhase phase, Vector2 position) : this()
		{
			this.phase = phase;
			this.position = position;
		}

		public TouchPhase phase { get; private set; }
		public Vector2 position { get; private set; }
	}

	// Set by the host between frames; Down/Up are true for exactly one frame.
	public class Input
	{
		static Vector3 mouse;
		static bool down, wasDown;
		static int fingers;
		static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only button 0 is tracked; any other button always reads false here, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down && !wasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !down && wasDown; }
		/// <summary>
		/// True only in the frame a key is pressed, where Unity's GetKey stays true for as long as
		/// the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
		public static bool GetKeyDown(KeyCode key) { int f; return pressed.TryGetValue(key, out f) && f == Time.frameCount; }
		public static bool GetKeyUp(KeyCode key) { int f; return pressed.TryGetValue(key, out f) && f + 1 == Time.frameCount; }
		public static int touchCount { get { return fingers; } }
		/// <summary>
		/// Every finger is reported at the mouse position with phase Began in every frame, where
		/// Unity gives each touch its own position and current phase.
		/// </summary>
		public static Touch[] touches { get { return Enumerable.Repeat(new Touch(TouchPhase.Began, mouse), fingers).ToArray(); } }

		public static void SetMouse(Vector3 position, bool down)
		{
			mouse = position;
			Input.down = down;
		}

		// Down in the next frame, up in the one after.
		public static void PressKey(KeyCode key) { pressed[key] = Time.frameCount + 1; }
		public static void SetTouchCount(int count) { fingers = count; }

		internal static void EndFrame() { wasDown = down; }

		internal static void Reset()
		{
			mouse = Vector3.zero;
			down = wasDown = false;
			fingers = 0;
			pressed.Clear();
		}
	}
}
