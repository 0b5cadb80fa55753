// Stand-in for GoKit (Prime31 tween library): Go, GoTween, GoTweenConfig and the ease and loop
// types, written from the calls in src/. Tweens run over engine time (Time.deltaTime), driven from
// a hidden object kept across scene loads, and set their properties by name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, SineIn, SineOut, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, ExpoIn, ExpoOut, ExpoInOut, CircIn, CircOut, BackOut, BounceInOut, ElasticInOut }

public enum GoLoopType { PingPong }

public class GoTweenConfig
{
	internal class Prop { public string name; public object value; public bool relative; public MemberInfo member; public object start, end; }

	internal readonly List<Prop> props = new List<Prop>();
	internal float delay;
	internal int iterations = 1;
	internal bool pingPong;
	internal GoEaseType ease = GoEaseType.Linear;
	internal Action<AbstractGoTween> complete;

	public GoTweenConfig setEaseType(GoEaseType easeType) { ease = easeType; return this; }
	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	// iterations: legs to run, -1 for ever; PingPong runs every second leg backwards.
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType) { this.iterations = iterations; pingPong = loopType == GoLoopType.PingPong; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { complete = onComplete; return this; }

	// The property (or field) of that name goes to the value, or by the value when isRelative.
	public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
	public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }

	GoTweenConfig Add(string name, object value, bool relative)
	{
		props.Add(new Prop { name = name, value = value, relative = relative });
		return this;
	}
}

public abstract class AbstractGoTween { }

public class GoTween : AbstractGoTween
{
	internal readonly object target;
	readonly float duration;
	readonly GoTweenConfig config;
	readonly bool isFrom;
	float delayLeft, elapsed;
	bool started;
	internal bool dead;

	internal GoTween(object target, float duration, GoTweenConfig config, bool isFrom)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
		this.isFrom = isFrom;
		delayLeft = config.delay;
	}

	// Stops the tween where it is, without onComplete.
	public void destroy() { dead = true; }

	internal void Update(float dt)
	{
		UnityEngine.Object uo = target as UnityEngine.Object;
		if (target == null || (!ReferenceEquals(uo, null) && !uo)) { dead = true; return; }
		if (!started)
		{
			delayLeft -= dt;
			if (delayLeft > 0) return;
			dt = -delayLeft;
			started = true;
			Begin();
		}
		elapsed += dt;
		int n = config.iterations;
		if (n >= 0 && (duration <= 0 || elapsed >= duration * n))
		{
			Apply(config.pingPong && n % 2 == 0 ? 0 : 1);
			dead = true;
			if (config.complete != null)
			{
				try { config.complete(this); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return;
		}
		if (duration <= 0) return;
		int leg = (int)(elapsed / duration);
		float t = (elapsed - leg * duration) / duration;
		Apply(Ease(config.ease, config.pingPong && leg % 2 == 1 ? 1 - t : t));
	}

	// Reads the start values when the delay is over: a "to" tween runs from the current value to
	// the given one, a "from" tween from the given one back to the current value.
	void Begin()
	{
		foreach (GoTweenConfig.Prop p in config.props)
		{
			p.member = Member(target.GetType(), p.name);
			if (p.member == null) { Debug.LogError("GoKit: " + target.GetType().Name + " has no property " + p.name); continue; }
			object now = Get(p.member);
			object given = p.relative ? Sum(now, p.value) : p.value;
			p.start = isFrom ? given : now;
			p.end = isFrom ? now : given;
		}
	}

	void Apply(float t)
	{
		foreach (GoTweenConfig.Prop p in config.props)
			if (p.member != null) Set(p.member, Lerp(p.start, p.end, t));
	}

	static MemberInfo Member(Type type, string name)
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = type; t != null; t = t.BaseType)
		{
			MemberInfo m = (MemberInfo)t.GetProperty(name, all | BindingFlags.DeclaredOnly) ?? t.GetField(name, all | BindingFlags.DeclaredOnly);
			if (m != null) return m;
		}
		return null;
	}

	object Get(MemberInfo m) { return m is PropertyInfo ? ((PropertyInfo)m).GetValue(target) : ((FieldInfo)m).GetValue(target); }
	void Set(MemberInfo m, object v) { if (m is PropertyInfo) ((PropertyInfo)m).SetValue(target, v); else ((FieldInfo)m).SetValue(target, v); }

	static object Sum(object a, object b)
	{
		if (a is Vector3) return (Vector3)a + (Vector3)b;
		if (a is Vector2) return (Vector2)a + (Vector2)b;
		if (a is Color) { Color x = (Color)a, y = (Color)b; return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		return (int)a + (int)b;
	}

	// Not clamped, so elastic and back eases overshoot as they should.
	static object Lerp(object a, object b, float t)
	{
		if (a is Vector3) return (Vector3)a + ((Vector3)b - (Vector3)a) * t;
		if (a is Vector2) return (Vector2)a + ((Vector2)b - (Vector2)a) * t;
		if (a is Color)
		{
			Color x = (Color)a, y = (Color)b;
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		return (int)Math.Round((int)a + ((int)b - (int)a) * t);
	}

	// Robert Penner's easing equations, t from 0 to 1.
	static float Ease(GoEaseType e, float t)
	{
		const float pi = (float)Math.PI;
		switch (e)
		{
			case GoEaseType.SineIn: return 1 - Mathf.Cos(t * pi / 2);
			case GoEaseType.SineOut: return Mathf.Sin(t * pi / 2);
			case GoEaseType.SineInOut: return (1 - Mathf.Cos(pi * t)) / 2;
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return t * (2 - t);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
			case GoEaseType.CubicIn: return t * t * t;
			case GoEaseType.CubicOut: return 1 - (1 - t) * (1 - t) * (1 - t);
			case GoEaseType.ExpoIn: return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
			case GoEaseType.ExpoOut: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			case GoEaseType.ExpoInOut:
				if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
				return t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, 10 - 20 * t)) / 2;
			case GoEaseType.CircIn: return 1 - Mathf.Sqrt(1 - t * t);
			case GoEaseType.CircOut: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
			case GoEaseType.BackOut: return 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1);
			case GoEaseType.BounceInOut: return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
			case GoEaseType.ElasticInOut:
				if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
				float s = Mathf.Sin((20 * t - 11.125f) * 2 * pi / 4.5f);
				return t < 0.5f ? -Mathf.Pow(2, 20 * t - 10) * s / 2 : Mathf.Pow(2, 10 - 20 * t) * s / 2 + 1;
			default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}

public static class Go
{
	static readonly List<GoTween> tweens = new List<GoTween>();
	static GoRunner runner;

	public static GoTween to(object target, float duration, GoTweenConfig config) { return Add(new GoTween(target, duration, config, false)); }
	public static GoTween from(object target, float duration, GoTweenConfig config) { return Add(new GoTween(target, duration, config, true)); }

	// Stops every tween of that target where it is, without onComplete.
	public static void killAllTweensWithTarget(object target)
	{
		foreach (GoTween t in tweens) if (ReferenceEquals(t.target, target)) t.dead = true;
	}

	static GoTween Add(GoTween tween)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("GoKit");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<GoRunner>();
		}
		tweens.Add(tween);
		return tween;
	}

	// One frame: tweens made during it start in the next one.
	internal static void Tick(float dt)
	{
		foreach (GoTween t in tweens.ToArray()) if (!t.dead) t.Update(dt);
		tweens.RemoveAll(t => t.dead);
	}

	sealed class GoRunner : MonoBehaviour
	{
		void Update() { Tick(Time.deltaTime); }
	}
}
