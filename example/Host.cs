using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The host's part: registers the scenes, runs the frames and turns tap lines into the calls a touch makes.
public static class Host
{
	// Game time one tap may run before the host stops waiting for the game to settle.
	const float Bound = 600f;
	// Game time every tap runs at least (list snaps take 0.3 s and are neither a tween nor a coroutine).
	const float MinRun = 0.5f;

	public static void Register()
	{
		Scenes.Register();
	}

	// Loads the first scene and runs it until it waits for input.
	public static void Start(string scene)
	{
		Engine.LoadScene(scene);
		RunUntilIdle();
	}

	// One line of input: "Type.Method args", "Type[i].Method args", "Type.field [arg]" (a touch on that
	// toggle, slider or input field), "wait S", "key K" (the back key is Escape); '#' starts a comment.
	// Each line but a release (a method named ...Up) is a press in the frame it lands in.
	public static void Tap(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) {
			return;
		}
		Console.WriteLine("> " + line);
		var words = new List<string>(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		if (words[0] == "wait") {
			Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
			return;
		}
		if (words[0] == "key") {
			Input.PressKey(Enum.Parse<KeyCode>(words[1]));
			RunUntilIdle();
			return;
		}
		int dot = words[0].LastIndexOf('.');
		if (dot < 0) {
			Console.WriteLine("? " + line);
			return;
		}
		Component target = Find(words[0].Substring(0, dot));
		if (!words[0].EndsWith("Up")) {
			Input.Press();
		}
		if (target != null) {
			try {
				Touch(target, words[0].Substring(dot + 1), words.GetRange(1, words.Count - 1));
			}
			catch (TargetInvocationException e) {
				Console.WriteLine("Exception: " + e.InnerException);
			}
		}
		RunUntilIdle();
	}

	// Runs frames until the game waits for input: nothing busy for a few frames, or the bound.
	public static void RunUntilIdle()
	{
		float start = Time.time;
		int idle = 0;
		while (!Engine.Quitting && idle < 3 && Time.time - start < Bound) {
			Engine.Frame();
			idle = (Time.time - start >= MinRun && !Busy()) ? idle + 1 : 0;
		}
	}

	// Lets S seconds of game time pass.
	public static void Wait(float s)
	{
		float end = Time.time + s;
		while (!Engine.Quitting && Time.time < end) {
			Engine.Frame();
		}
	}

	// Busy: a tween or coroutine runs, or the battle counts down or moves on by itself.
	static bool Busy()
	{
		if (!OnlyEndless()) {
			return true;
		}
		foreach (Component c in Engine.Active(typeof(Main))) {
			if (Scenes.Get<int>(c, "_cntWait") > 0 || Scenes.Get<float>(c, "_tmWait0") > 0) {
				return true;
			}
			// Modes that wait for a touch: placement, a manual turn, an alert, the end.
			switch (Scenes.Get<object>(c, "_mode").ToString()) {
			case "ready1": case "ready3": case "turn_wait": case "turn_wait2": case "turn_waitAtk": case "turn_waitAtk2":
			case "neutral": case "endWait":
				break;
			default:
				return true;
			}
		}
		return false;
	}

	// The "New!" badges (AnmNew) bounce in a coroutine, and an ailment's tint (Monster.AnimSick) in a chain of
	// tweens, that never end: running alone, they are no work.
	static bool OnlyEndless()
	{
		return Engine.CoroutineOwners().TrueForAll(o => o is AnmNew) && iTween.Running().TrueForAll(a => "UpdateAnimSick".Equals(a["onupdate"]));
	}

	// "Type" or "Type[i]": the i-th active component of that type, in creation order.
	static Component Find(string spec)
	{
		int ix = 0;
		int br = spec.IndexOf('[');
		if (br >= 0) {
			ix = int.Parse(spec.Substring(br + 1, spec.Length - br - 2));
			spec = spec.Substring(0, br);
		}
		Type t = TypeOf(spec);
		if (t == null) {
			Console.WriteLine("no type " + spec);
			return null;
		}
		List<Component> list = Engine.Active(t);
		if (ix >= list.Count) {
			Console.WriteLine("no active " + spec + "[" + ix + "] (" + list.Count + " active)");
			return null;
		}
		return list[ix];
	}

	static Type TypeOf(string name)
	{
		Assembly asm = typeof(Camp).Assembly;
		return asm.GetType(name) ?? asm.GetType("UnityEngine.UI." + name) ?? asm.GetType("UnityEngine." + name);
	}

	static void Touch(Component target, string member, List<string> args)
	{
		foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
			ParameterInfo[] ps = m.GetParameters();
			if (m.Name != member || args.Count > ps.Length || (args.Count < ps.Length && !ps[args.Count].IsOptional)) {
				continue;
			}
			var vals = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) {
				vals[i] = i < args.Count ? Arg(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
				if (vals[i] == null && typeof(Component).IsAssignableFrom(ps[i].ParameterType)) {
					return;
				}
			}
			m.Invoke(target, vals);
			return;
		}
		PropertyInfo p = target.GetType().GetProperty(member);
		if (p != null && p.CanWrite && args.Count == 1) {
			p.SetValue(target, Arg(args[0], p.PropertyType));
			return;
		}
		FieldInfo f = Scenes.Field(target.GetType(), member);
		object v = f?.GetValue(target);
		if (v is Array arr && args.Count > 0) {
			v = arr.GetValue(int.Parse(args[0]));
			args = args.GetRange(1, args.Count - 1);
		}
		switch (v) {
		case Toggle tgl:
			// A touch flips the toggle (a group that keeps one on refuses to turn its last one off).
			if (tgl.interactable && tgl.enabled) {
				tgl.isOn = !tgl.isOn;
			}
			return;
		case Slider sl:
			sl.value = float.Parse(args[0], CultureInfo.InvariantCulture);
			return;
		case InputField inp:
			inp.text = args.Count > 0 ? args[0] : string.Empty;
			return;
		}
		Console.WriteLine("no " + target.GetType().Name + "." + member + " for " + args.Count + " argument(s)");
	}

	static object Arg(string s, Type t)
	{
		if (typeof(Component).IsAssignableFrom(t)) {
			return Find(s);
		}
		if (t.IsEnum) {
			return Enum.Parse(t, s);
		}
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}
}
