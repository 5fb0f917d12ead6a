// Stands in for the iTween tweening plug-in and the iTween-style GameObject extension methods the game
// calls: linear tweens over game time, run by an iTween component on the target, each ending exactly on
// its target value and then calling its completion callback; pingPong tweens run until Stop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum EaseType { linear }

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutBack }
	public enum LoopType { pingPong }

	class Tween
	{
		public Func<Vector3> get;
		public Action<Vector3> set;
		public Func<Vector3, Vector3> end;	// the target value, from the value when the tween starts
		public float startTime, delay, time;
		public bool pingPong, started;
		public Vector3 from, to;
		public Action done;
	}

	[NonSerialized] readonly List<Tween> tweens = new List<Tween>();	// a copy of the object starts with none

	internal static void Add(GameObject target, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end,
		float time, float delay, bool pingPong = false, Action done = null)
	{
		iTween runner = target.GetComponent<iTween>();
		if (runner == null)
			runner = target.AddComponent<iTween>();
		runner.tweens.Add(new Tween { get = get, set = set, end = end, startTime = Time.time, delay = delay,
			time = time, pingPong = pingPong, done = done });
	}

	void Update()
	{
		foreach (Tween t in tweens.ToArray())
		{
			float elapsed = Time.time - t.startTime;
			if (!tweens.Contains(t) || elapsed < t.delay)
				continue;
			if (!t.started)
			{
				t.started = true;
				t.from = t.get();
				t.to = t.end(t.from);
			}
			float p = t.time > 0f ? (elapsed - t.delay) / t.time : 1f;
			if (t.pingPong)
			{
				p %= 2f;
				t.set(Lerp(t.from, t.to, p <= 1f ? p : 2f - p));
			}
			else if (elapsed < t.delay + t.time)
				t.set(Lerp(t.from, t.to, p));
			else
			{
				t.set(t.to);
				tweens.Remove(t);
				if (t.done != null)
					t.done();
			}
		}
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float p)
	{
		return a + (b - a) * p;
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void Stop(GameObject target)
	{
		iTween runner = target.GetComponent<iTween>();
		if (runner != null)
			runner.tweens.Clear();
	}

	// Keys used: position, islocal, time (default 1 s).
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Transform tr = target.transform;
		Vector3 position = (Vector3)args["position"];
		if (args.ContainsKey("islocal") && (bool)args["islocal"])
			Add(target, () => tr.localPosition, v => tr.localPosition = v, v => position, TimeOf(args), 0f);
		else
			Add(target, () => tr.position, v => tr.position = v, v => position, TimeOf(args), 0f);
	}

	// Keys used: volume, time (default 1 s), oncomplete (a message sent to the target at the end).
	public static void AudioTo(GameObject target, Hashtable args)
	{
		AudioSource source = target.GetComponent<AudioSource>();
		float volume = Convert.ToSingle(args["volume"]);
		string oncomplete = args["oncomplete"] as string;
		Add(target, () => new Vector3(source.volume, 0f, 0f), v => source.volume = v.x, v => new Vector3(volume, 0f, 0f),
			TimeOf(args), 0f, false, () => {
				if (oncomplete != null)
					target.SendMessage(oncomplete, SendMessageOptions.RequireReceiver);
			});
	}

	static float TimeOf(Hashtable args)
	{
		return args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
	}
}

public static class iTweenExtensions
{
	public static void MoveToLocal(this GameObject go, Vector3 position, float time, float delay)
	{
		MoveToLocal(go, position, time, delay, EaseType.linear, null);
	}

	public static void MoveToLocal(this GameObject go, Vector3 position, float time, float delay, EaseType easeType, Action<object> onComplete)
	{
		Transform tr = go.transform;
		iTween.Add(go, () => tr.localPosition, v => tr.localPosition = v, v => position, time, delay, false, Done(go, onComplete));
	}

	public static void MoveBy(this GameObject go, Vector3 amount, float time, float delay, iTween.EaseType easeType)
	{
		Transform tr = go.transform;
		iTween.Add(go, () => tr.position, v => tr.position = v, v => v + amount, time, delay);
	}

	public static void MoveByLocal(this GameObject go, Vector3 amount, float time, float delay, iTween.EaseType easeType, Action<object> onComplete)
	{
		Transform tr = go.transform;
		iTween.Add(go, () => tr.localPosition, v => tr.localPosition = v, v => v + amount, time, delay, false, Done(go, onComplete));
	}

	// Scales by a factor per axis.
	public static void ScaleBy(this GameObject go, Vector3 amount, float time, float delay, iTween.EaseType easeType, iTween.LoopType loopType)
	{
		Transform tr = go.transform;
		iTween.Add(go, () => tr.localScale, v => tr.localScale = v, v => new Vector3(v.x * amount.x, v.y * amount.y, v.z * amount.z),
			time, delay, loopType == iTween.LoopType.pingPong);
	}

	// Jumps to the given scale and grows back to the current one.
	public static void ScaleFrom(this GameObject go, Vector3 scale, float time, float delay)
	{
		Transform tr = go.transform;
		Vector3 current = tr.localScale;
		tr.localScale = scale;
		iTween.Add(go, () => tr.localScale, v => tr.localScale = v, v => current, time, delay);
	}

	// The amount is in whole turns per axis.
	public static void RotateBy(this GameObject go, Vector3 amount, float time, float delay, iTween.EaseType easeType)
	{
		Transform tr = go.transform;
		iTween.Add(go, () => tr.localEulerAngles, v => tr.localEulerAngles = v, v => v + amount * 360f, time, delay);
	}

	static Action Done(GameObject go, Action<object> onComplete)
	{
		if (onComplete == null)
			return null;
		return () => onComplete(go);
	}
}
