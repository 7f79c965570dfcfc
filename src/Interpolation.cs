/*
 * Eases a number between two values over a time window. An Interpolation keeps a start and end
 * time and turns a moment into a 0 to 1 progress fraction. It reshapes that fraction with an
 * AnimationCurve or a time-warp function, then blends from and to. Constructors without a start
 * use Time.time, so the tween begins when it is created. The static functions reshape progress and
 * can be passed as the time-warp.
 */
using UnityEngine;
using System;

public class Interpolation {
	public float from;
	public float to;
	public float start;
	public float end;
	private Func<float, float> timeWarp = IdentityTimewarp;
	private AnimationCurve curve;
	
	public Interpolation(float from, float to, float length, float start, Func<float, float> timeWarp, AnimationCurve curve) {
		this.from = from;
		this.to = to;
		this.start = start;
		this.end = start + length;
		this.timeWarp = timeWarp;
		this.curve = curve;
	}
	public Interpolation(float from, float to, float length) : this(from, to, length, Time.time, IdentityTimewarp, null) {}
	
	public Interpolation(float from, float to, float length, Func<float, float> timeWarp) : this(from, to, length, Time.time, timeWarp, null) {}
	public Interpolation(float from, float to, float length, float start) : this(from, to, length, start, IdentityTimewarp, null) {}
	public Interpolation(float from, float to, float length, float start, Func<float, float> timeWarp) : this(from, to, length, start, timeWarp, null) {}
	
	public Interpolation(float from, float to, float length, AnimationCurve curve) : this(from, to, length, Time.time, null, curve) {}
	public Interpolation(float from, float to, float length, float start, AnimationCurve curve) : this(from, to, length, start, null, curve) {}
	
	public float Position(float time) {
		float dur = Mathf.Max(end - start, 0.0001f); //Gotta avoid getting a divide by zero
		return Mathf.Clamp((time - start) / dur, 0, 1);
	}
	public float Position() {
		return Position(Time.time);
	}
	public float Value(float time) {
		float dur = Mathf.Max(end - start, 0.0001f); //Gotta avoid getting a divide by zero
		float pos = Mathf.Clamp((time - start) / dur, 0, 1);
		float frac = pos;
		// A curve wins over a time-warp, and a null warp with no curve leaves progress linear.
		// Example: from 0, to 10, start 1, length 2, at time 2 gives pos 0.5 and, with the
		// identity warp, 5.
		if (curve != null) {
			frac = curve.Evaluate(pos);
		}
		else if (timeWarp != null) {
			frac = timeWarp(pos);
		}
		return from * (1-frac) + to * frac;
	}
	public float Value() {
		return Value(Time.time);
	}

	public static float IdentityTimewarp(float f) {
		return f;
	}
	public static float SineSlowEnd(float f) {
		return Mathf.Sin(f * Mathf.PI * 0.5f);
	}
	public static float SineSlowStart(float f) {
		return 1f - SineSlowEnd (1f - f);
	}
	/// <summary>
	/// Eases in and out: f = 0 gives 0, f = 0.5 gives 0.5 and f = 1 gives 1.
	/// </summary>
	public static float SineSlowStartEnd(float f) {
		return Mathf.Cos (Mathf.PI + f * Mathf.PI) * .5f + .5f;
	}
	/// <summary>
	/// SinePulse and CosPulse peak at 1 when f is 0.5 and fall back to 0 at f = 1, so a tween using
	/// them ends at its from value.
	/// </summary>
	public static float SinePulse(float f) {
		return Mathf.Sin (f * Mathf.PI);
	}
	public static float CosPulse(float f) {
		return 1f - Mathf.Abs (Mathf.Cos (f * Mathf.PI));
	}
	/// <summary>
	/// Overshoots: the cosine peaks at f = 5/6 with a result of 1/cos(0.1π), about 1.05, and comes
	/// back to exactly 1 at f = 1.
	/// </summary>
	public static float BounceEnd(float f) {
		float bias = 0.4f * Mathf.PI; 
		float div = 1/Mathf.Cos ((Mathf.PI / 2f) - bias);
		return Mathf.Cos (f * (Mathf.PI - bias) - Mathf.PI / 2f) * div;
	}
	public static float BounceStart(float f) {
		return 1f - BounceEnd (1f - f);
	}
	
}
