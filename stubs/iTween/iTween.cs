// Stand-in for the iTween tween library (not its code): MoveTo, MoveBy, PunchScale and Init, written from the game's calls.
// A tween is an iTween component on the target that moves it in Update over game time and
// sends the "oncomplete" message when it ends.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	enum Kind
	{
		MoveTo,
		MoveBy,
		PunchScale
	}

	// iTween's defaults.
	const float DefaultTime = 1f;
	const EaseType DefaultEase = EaseType.easeOutExpo;

	Kind kind;
	Hashtable args;
	float time;
	float delay;
	EaseType easeType;
	LoopType loopType;
	bool isLocal;
	bool orientToPath;

	bool hasRestScale;
	bool disposed;
	bool running;
	bool reverse;
	float elapsed;
	// Moving along a straight line (from -> to), a spline (path) or punching the scale (around originalScale).
	Vector3 from;
	Vector3 to;
	Vector3[] path;
	Vector3 originalScale;
	Vector3 punchAmount;

	// ---- API ----

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// Warms iTween up on the target: a tween of zero length that moves nothing.
	public static void Init(GameObject target)
	{
		MoveBy(target, Hash("amount", Vector3.zero, "time", 0f));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveTo);
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveBy);
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.PunchScale);
	}

	// ---- setup ----

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null || args == null) return;
		// Keys are not case sensitive ("easeType" = "easetype").
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;

		// A new tween of the same kind replaces the one running on the target (a punch keeps the rest scale).
		Vector3? restScale = null;
		foreach (iTween other in target.GetComponents<iTween>())
		{
			if (other.kind != kind || other.disposed) continue;
			if (kind == Kind.PunchScale)
			{
				restScale = other.running ? other.originalScale : other.transform.localScale;
				other.transform.localScale = restScale.Value;
			}
			other.disposed = true;
			Destroy(other);
		}

		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = clean;
		tween.time = GetFloat(clean, "time", DefaultTime);
		tween.delay = GetFloat(clean, "delay", 0f);
		tween.easeType = kind == Kind.PunchScale ? EaseType.punch : GetEase(clean);
		tween.loopType = clean.Contains("looptype") ? ParseEnum<LoopType>(clean["looptype"]) : LoopType.none;
		tween.isLocal = GetBool(clean, "islocal", false);
		tween.orientToPath = GetBool(clean, "orienttopath", false);
		if (restScale.HasValue) tween.originalScale = restScale.Value;
		tween.hasRestScale = restScale.HasValue;
	}

	static float GetFloat(Hashtable args, string key, float fallback)
	{
		return args.Contains(key) && args[key] != null ? Convert.ToSingle(args[key]) : fallback;
	}

	static bool GetBool(Hashtable args, string key, bool fallback)
	{
		return args.Contains(key) && args[key] != null ? Convert.ToBoolean(args[key]) : fallback;
	}

	static EaseType GetEase(Hashtable args)
	{
		return args.Contains("easetype") ? ParseEnum<EaseType>(args["easetype"]) : DefaultEase;
	}

	static T ParseEnum<T>(object value) where T : struct
	{
		if (value is T) return (T)value;
		return (T)Enum.Parse(typeof(T), value.ToString(), true);
	}

	Vector3 CurrentPosition
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set
		{
			if (isLocal) transform.localPosition = value;
			else transform.position = value;
		}
	}

	// Start values are taken when the tween starts (after its delay), like iTween.
	void Begin()
	{
		running = true;
		elapsed = 0f;
		switch (kind)
		{
			case Kind.MoveTo:
				from = CurrentPosition;
				if (args.Contains("path"))
				{
					path = BuildPath(ToPoints(args["path"]));
				}
				else
				{
					to = TargetPosition(from);
					// Here "speed" sets the time only for a straight move: with a path it is
					// ignored and "time" is used, whereas iTween divides the path's length by the
					// speed.
					if (args.Contains("speed")) time = Vector3.Distance(from, to) / GetFloat(args, "speed", 1f);
				}
				break;
			case Kind.MoveBy:
				// Moves by an amount along the object's own axes (iTween's default space).
				from = transform.position;
				Vector3 amount = args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero;
				if (args.Contains("x")) amount.x = GetFloat(args, "x", 0f);
				if (args.Contains("y")) amount.y = GetFloat(args, "y", 0f);
				if (args.Contains("z")) amount.z = GetFloat(args, "z", 0f);
				to = from + transform.rotation * amount;
				if (args.Contains("speed")) time = amount.magnitude / GetFloat(args, "speed", 1f);
				break;
			case Kind.PunchScale:
				if (!hasRestScale) originalScale = transform.localScale;
				punchAmount = args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero;
				break;
		}
	}

	Vector3 TargetPosition(Vector3 start)
	{
		Vector3 target = start;
		if (args.Contains("position"))
		{
			object p = args["position"];
			if (p is Transform) target = isLocal ? ((Transform)p).localPosition : ((Transform)p).position;
			else target = (Vector3)p;
		}
		if (args.Contains("x")) target.x = GetFloat(args, "x", 0f);
		if (args.Contains("y")) target.y = GetFloat(args, "y", 0f);
		if (args.Contains("z")) target.z = GetFloat(args, "z", 0f);
		return target;
	}

	static Vector3[] ToPoints(object value)
	{
		Transform[] transforms = value as Transform[];
		if (transforms == null) return (Vector3[])value;
		Vector3[] points = new Vector3[transforms.Length];
		for (int i = 0; i < transforms.Length; i++) points[i] = transforms[i].position;
		return points;
	}

	// With "movetopath" (default on) the path starts where the object is; one extra control point at each end.
	Vector3[] BuildPath(Vector3[] supplied)
	{
		bool moveToPath = GetBool(args, "movetopath", true);
		int offset = moveToPath ? 1 : 0;
		Vector3[] points = new Vector3[supplied.Length + offset];
		if (moveToPath) points[0] = from;
		Array.Copy(supplied, 0, points, offset, supplied.Length);

		Vector3[] spline = new Vector3[points.Length + 2];
		Array.Copy(points, 0, spline, 1, points.Length);
		if (points.Length >= 2)
		{
			spline[0] = points[0] + (points[0] - points[1]);
			spline[spline.Length - 1] = points[points.Length - 1] + (points[points.Length - 1] - points[points.Length - 2]);
		}
		else
		{
			spline[0] = points[0];
			spline[spline.Length - 1] = points[0];
		}
		return spline;
	}

	// Catmull-Rom through the points; every section takes the same share of t.
	static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		if (sections < 1) return pts[1];
		int current = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		if (current < 0) current = 0;
		float u = t * sections - current;
		Vector3 a = pts[current];
		Vector3 b = pts[current + 1];
		Vector3 c = pts[current + 2];
		Vector3 d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	// ---- running ----

	void Update()
	{
		if (disposed) return;
		if (args == null)
		{
			// A copy made by Instantiate carries no tween of its own.
			disposed = true;
			Destroy(this);
			return;
		}
		if (!running)
		{
			if (delay > 0f)
			{
				delay -= Time.deltaTime;
				if (delay > 0f) return;
			}
			Begin();
		}
		else
		{
			// Time always follows the scaled game clock, because this stub does not read iTween's
			// "ignoretimescale" key.
			elapsed += Time.deltaTime;
		}

		float percentage = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(reverse ? 1f - percentage : percentage);
		if (percentage >= 1f) Complete();
	}

	void Apply(float percentage)
	{
		switch (kind)
		{
			case Kind.MoveTo:
				if (path != null)
				{
					Vector3 p = Interp(path, Ease(easeType, percentage));
					if (orientToPath && p != CurrentPosition) transform.LookAt(isLocal && transform.parent != null ? transform.parent.TransformPoint(p) : p);
					CurrentPosition = p;
				}
				else
				{
					Vector3 p = Vector3.LerpUnclamped(from, to, Ease(easeType, percentage));
					if (orientToPath && p != CurrentPosition) transform.LookAt(isLocal && transform.parent != null ? transform.parent.TransformPoint(p) : p);
					CurrentPosition = p;
				}
				break;
			case Kind.MoveBy:
				transform.position = Vector3.LerpUnclamped(from, to, Ease(easeType, percentage));
				break;
			case Kind.PunchScale:
				transform.localScale = originalScale + new Vector3(Punch(punchAmount.x, percentage), Punch(punchAmount.y, percentage), Punch(punchAmount.z, percentage));
				break;
		}
	}

	void Complete()
	{
		if (kind == Kind.PunchScale) transform.localScale = originalScale;
		// Only the completion message is sent in this stub, whereas iTween also sends "onstart"
		// and "onupdate" messages when those keys are given.
		CallBack("oncomplete");
		switch (loopType)
		{
			case LoopType.loop:
				elapsed = 0f;
				break;
			case LoopType.pingPong:
				elapsed = 0f;
				reverse = !reverse;
				break;
			default:
				disposed = true;
				Destroy(this);
				break;
		}
	}

	void CallBack(string callbackType)
	{
		if (!args.Contains(callbackType)) return;
		string method = args[callbackType] as string;
		if (method == null) return;
		GameObject target = args.Contains(callbackType + "target") ? args[callbackType + "target"] as GameObject : gameObject;
		if (target == null) return;
		object parameter = args.Contains(callbackType + "params") ? args[callbackType + "params"] : null;
		target.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
	}

	// ---- easing (Penner's equations as iTween uses them: value from 0 to 1) ----

	static float Punch(float amplitude, float value)
	{
		if (amplitude == 0f || value <= 0f || value >= 1f) return 0f;
		float sign = amplitude < 0f ? -1f : 1f;
		const float period = 0.3f;
		return sign * Mathf.Abs(amplitude) * Mathf.Pow(2f, -10f * value) * Mathf.Sin(value * (2f * Mathf.PI) / period);
	}

	static float Ease(EaseType type, float t)
	{
		const float pi = Mathf.PI;
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: t -= 1f; return 1f - t * t * t * t;
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: t -= 1f; return t * t * t * t * t + 1f;
			case EaseType.easeInOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f + 16f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * pi / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * pi / 2f);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(pi * t) - 1f);
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: t -= 1f; return Mathf.Sqrt(1f - t * t);
			case EaseType.easeInOutCirc:
				return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
			case EaseType.spring:
				return (Mathf.Sin(t * pi * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
			case EaseType.easeOutBounce: return BounceOut(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * BounceOut(2f * t - 1f) + 0.5f;
			case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
			case EaseType.easeOutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
			case EaseType.easeInOutBack:
				{
					const float s = 1.70158f * 1.525f;
					if (t < 0.5f) return 0.5f * (4f * t * t * ((s + 1f) * 2f * t - s));
					float u = 2f * t - 2f;
					return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
				}
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * pi) / 0.3f);
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * pi) / 0.3f) + 1f;
			case EaseType.easeInOutElastic:
				{
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					const float p = 0.45f;
					float u = 2f * t - 1f;
					if (u < 0f) return -0.5f * Mathf.Pow(2f, 10f * u) * Mathf.Sin((u - p / 4f) * (2f * pi) / p);
					return Mathf.Pow(2f, -10f * u) * Mathf.Sin((u - p / 4f) * (2f * pi) / p) * 0.5f + 1f;
				}
			case EaseType.punch: return Punch(1f, t);
			default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
