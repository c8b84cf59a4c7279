// Stand-in for the iTween tween library: linear tweens ticked each frame by a hidden runner, callbacks sent by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	enum Kind { value, moveTo, moveBy, rotateTo, scaleTo, scaleFrom, shakePosition, shakeScale, fadeTo }

	class Tween
	{
		public GameObject target;
		public Kind kind;
		public Hashtable args;
		public float delay, time, t;
		public string loop;		// "none", "loop" or "pingpong"
		public bool started, done;
		public object from, to;	// float or Vector3; shakes keep the original in from and the amount in to
	}

	// Ticks the tweens once a frame; lives on a hidden object kept across scene loads.
	class Runner : MonoBehaviour
	{
		void Update() { Tick(); }
	}

	static readonly List<Tween> _tweens = new List<Tween>();
	static Runner _runner;
	static readonly System.Random _rnd = new System.Random(1);

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for(int i = 0; i + 1 < args.Length; i += 2) {
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Add(target, args, Kind.value); }
	public static void MoveTo(GameObject target, Hashtable args) { Add(target, args, Kind.moveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Add(target, args, Kind.moveBy); }
	public static void RotateTo(GameObject target, Hashtable args) { Add(target, args, Kind.rotateTo); }
	public static void ScaleTo(GameObject target, Hashtable args) { Add(target, args, Kind.scaleTo); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Add(target, args, Kind.scaleFrom); }
	public static void ShakePosition(GameObject target, Hashtable args) { Add(target, args, Kind.shakePosition); }
	public static void ShakeScale(GameObject target, Hashtable args) { Add(target, args, Kind.shakeScale); }
	public static void FadeTo(GameObject target, Hashtable args) { Add(target, args, Kind.fadeTo); }

	// The arguments of the tweens that run now and will end by themselves (a host waits for them).
	public static List<Hashtable> Running() { return _tweens.FindAll(tw => !tw.done && tw.loop == "none" && tw.target != null).ConvertAll(tw => tw.args); }

	public static void Stop(GameObject target) { Stop(target, null); }

	// type: "value", "move", "rotate", "scale", "shake" or "fade"; null stops every tween of the target
	public static void Stop(GameObject target, string type)
	{
		foreach(Tween tw in _tweens) {
			if(tw.target == target && (type == null || tw.kind.ToString().StartsWith(type, StringComparison.OrdinalIgnoreCase))) {
				tw.done = true;
			}
		}
		_tweens.RemoveAll(tw => tw.done);
	}

	static void Add(GameObject target, Hashtable args, Kind kind)
	{
		if(_runner == null) {
			_tweens.Clear();
			GameObject go = new GameObject("iTween");
			_runner = go.AddComponent<Runner>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		// a new tween of the same kind replaces the old one on that object; value tweens run side by side
		if(kind != Kind.value) {
			foreach(Tween tw in _tweens) {
				if(tw.target == target && tw.kind == kind) tw.done = true;
			}
			_tweens.RemoveAll(tw => tw.done);
		}
		object loop = args["looptype"];
		_tweens.Add(new Tween {
			target = target,
			kind = kind,
			args = args,
			delay = Num(args["delay"], 0f),
			time = Num(args["time"], 1f),
			loop = loop == null ? "none" : loop.ToString().ToLowerInvariant(),
		});
	}

	static void Tick()
	{
		float dt = Time.deltaTime;
		foreach(Tween tw in _tweens.ToArray()) {
			if(tw.done) continue;
			if(tw.target == null) {
				// target destroyed: drop silently
				tw.done = true;
				_tweens.Remove(tw);
				continue;
			}
			if(!tw.started) {
				tw.delay -= dt;
				if(tw.delay > 0) continue;
				tw.started = true;
				Begin(tw);
				Send(tw, "onstart");
				if(tw.done || tw.target == null) continue;
			}
			tw.t += dt;
			float p = tw.time > 0 ? Math.Min(tw.t / tw.time, 1f) : 1f;
			object val = Apply(tw, p);
			if(tw.kind == Kind.value) {
				Send(tw, "onupdate", val, true);
			}
			else {
				Send(tw, "onupdate");
			}
			if(p < 1 || tw.done) continue;
			if(tw.loop == "none") {
				tw.done = true;
				_tweens.Remove(tw);
				Send(tw, "oncomplete");
			}
			else {
				// loop and pingPong repeat until stopped and never complete
				tw.t = 0;
				if(tw.loop == "pingpong") {
					object f = tw.from;
					tw.from = tw.to;
					tw.to = f;
				}
			}
		}
	}

	// start values are taken when the tween starts, after its delay
	static void Begin(Tween tw)
	{
		Transform tr = tw.target.transform;
		Vector3 pos = tr.position;
		switch(tw.kind) {
		case Kind.value:
			tw.from = Num(tw.args["from"], 0f);
			tw.to = Num(tw.args["to"], 0f);
			break;
		case Kind.moveTo:
			tw.from = pos;
			tw.to = Axes(tw.args, pos);
			break;
		case Kind.moveBy:
			Vector3 by = Axes(tw.args, new Vector3(0, 0, 0));
			tw.from = pos;
			tw.to = new Vector3(pos.x + by.x, pos.y + by.y, pos.z + by.z);
			break;
		case Kind.rotateTo:
			tw.from = tr.eulerAngles;
			tw.to = Axes(tw.args, tr.eulerAngles);
			break;
		case Kind.scaleTo:
			tw.from = tr.localScale;
			tw.to = Axes(tw.args, tr.localScale);
			break;
		case Kind.scaleFrom:
			tw.from = Axes(tw.args, tr.localScale);
			tw.to = tr.localScale;
			break;
		case Kind.shakePosition:
			tw.from = tr.position;
			tw.to = Axes(tw.args, new Vector3(0, 0, 0));
			break;
		case Kind.shakeScale:
			tw.from = tr.localScale;
			tw.to = Axes(tw.args, new Vector3(0, 0, 0));
			break;
		case Kind.fadeTo:
			tw.from = GetAlpha(tw.target);
			tw.to = Num(tw.args["alpha"], 0f);
			break;
		}
	}

	// sets the state at progress p (0..1) and returns the current value
	static object Apply(Tween tw, float p)
	{
		Transform tr = tw.target.transform;
		if(tw.kind == Kind.shakePosition || tw.kind == Kind.shakeScale) {
			// jiggle within the amount, fading out, then back to the original
			Vector3 o = (Vector3)tw.from, a = (Vector3)tw.to;
			float k = 1f - p;
			Vector3 v = p >= 1 ? o : new Vector3(o.x + Jiggle(a.x) * k, o.y + Jiggle(a.y) * k, o.z + Jiggle(a.z) * k);
			if(tw.kind == Kind.shakePosition) tr.position = v;
			else tr.localScale = v;
			return v;
		}
		object val = Lerp(tw.from, tw.to, p);
		switch(tw.kind) {
		case Kind.moveTo:
		case Kind.moveBy:
			tr.position = (Vector3)val;
			break;
		case Kind.rotateTo:
			tr.eulerAngles = (Vector3)val;
			break;
		case Kind.scaleTo:
		case Kind.scaleFrom:
			tr.localScale = (Vector3)val;
			break;
		case Kind.fadeTo:
			SetAlpha(tw.target, (float)val);
			break;
		}
		return val;
	}

	// SendMessage of the named callback to the target or to <key>target, with <key>params if given
	static void Send(Tween tw, string key)
	{
		Send(tw, key, tw.args[key + "params"], tw.args.ContainsKey(key + "params"));
	}

	static void Send(Tween tw, string key, object arg, bool withArg)
	{
		string name = tw.args[key] as string;
		if(name == null) return;
		GameObject to = tw.args[key + "target"] as GameObject;
		if((object)to == null) to = tw.target;
		if(to == null) return;
		if(withArg) to.SendMessage(name, arg);
		else to.SendMessage(name);
	}

	static float Num(object o, float def)
	{
		return o == null ? def : Convert.ToSingle(o);
	}

	// the given x, y, z replace those of v
	static Vector3 Axes(Hashtable args, Vector3 v)
	{
		return new Vector3(Num(args["x"], v.x), Num(args["y"], v.y), Num(args["z"], v.z));
	}

	static float Jiggle(float amount)
	{
		return amount * (float)(_rnd.NextDouble() * 2 - 1);
	}

	static float L(float a, float b, float p) { return a + (b - a) * p; }

	static object Lerp(object a, object b, float p)
	{
		if(p >= 1) return b;
		if(a is Vector3) {
			Vector3 u = (Vector3)a, v = (Vector3)b;
			return new Vector3(L(u.x, v.x, p), L(u.y, v.y, p), L(u.z, v.z, p));
		}
		return L((float)a, (float)b, p);
	}

	// the alpha of the target's SpriteRenderer (the faded objects are sprites)
	static float GetAlpha(GameObject go)
	{
		return go.GetComponent<SpriteRenderer>().color.a;
	}

	static void SetAlpha(GameObject go, float a)
	{
		SpriteRenderer s = go.GetComponent<SpriteRenderer>();
		Color c = s.color;
		c.a = a;
		s.color = c;
	}
}
