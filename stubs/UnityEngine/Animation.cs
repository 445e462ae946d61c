// Stand-in for Unity's animation types (Animation, AnimationState, AnimationClip, Animator, AnimatorStateInfo, AnimationEvent, WrapMode, AnimationCurve, Keyframe).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public enum AnimatorCullingMode { AlwaysAnimate = 0 }

	public class AnimationClip : Object
	{
		// Nothing plays the clip, so its events never fire.
		public void AddEvent(AnimationEvent evt) { }
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public class RuntimeAnimatorController : Object { }

	// No clip data is loaded, so a clip lasts this long (seconds of Time.time).
	static class ClipClock
	{
		public const float DefaultLength = 1f;
	}

	public class AnimationState
	{
		internal float startTime;
		internal bool playing;
		public AnimationClip clip;
		public float speed = 1f;
		public float weight = 1f;
		public int layer;
		public WrapMode wrapMode;
		public float length { get { return ClipClock.DefaultLength; } }
		public float time { get { return (Time.time - startTime) * speed; } set { startTime = Time.time - (speed != 0f ? value / speed : 0f); } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
		internal bool IsRunning(WrapMode fallback)
		{
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : fallback;
			return playing && (mode == WrapMode.Loop || time < length);
		}
	}

	// Legacy animation: states are made on first use by name; a state plays from Play until Stop, or until its length has passed unless it loops. Play stops the other states of its layer.
	public class Animation : Behaviour
	{
		// Kept beside the component, not in a field, so that a copy made by Instantiate starts with its own states.
		static readonly ConditionalWeakTable<Animation, Dictionary<string, AnimationState>> States = new ConditionalWeakTable<Animation, Dictionary<string, AnimationState>>();
		Dictionary<string, AnimationState> _states { get { return States.GetOrCreateValue(this); } }
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!_states.TryGetValue(name, out s)) _states[name] = s = new AnimationState { clip = new AnimationClip { name = name } };
				return s;
			}
		}

		public bool isPlaying { get { foreach (AnimationState s in _states.Values) if (s.IsRunning(wrapMode)) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return _states.TryGetValue(name, out s) && s.IsRunning(wrapMode); }

		public bool Play() { return Play("Default"); }
		public bool Play(string name)
		{
			AnimationState state = this[name];
			foreach (AnimationState s in _states.Values) if (s.layer == state.layer) s.playing = false;
			state.playing = true;
			state.time = 0f;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		// Queued clips start at once: nothing waits for the current one.
		public AnimationState CrossFadeQueued(string name) { Play(name); return this[name]; }
		public void Stop() { foreach (AnimationState s in _states.Values) s.playing = false; }
		public void Stop(string name) { AnimationState s; if (_states.TryGetValue(name, out s)) s.playing = false; }
		public void Rewind() { foreach (AnimationState s in _states.Values) s.time = 0f; }
		public void Rewind(string name) { this[name].time = 0f; }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float startTime, speed;
		public float length { get { return ClipClock.DefaultLength; } }
		public float normalizedTime { get { return name == null ? 0f : (Time.time - startTime) * speed / length; } }
		public int nameHash { get { return Animator.StringToHash("Base Layer." + name); } }
		public bool IsName(string stateName) { return name != null && (stateName == name || stateName == "Base Layer." + name); }
	}

	// Holds the parameters set and the state last entered by Play/CrossFade; the controller's state machine is not here.
	public class Animator : Behaviour
	{
		// Kept beside the component, not in a field, so that a copy made by Instantiate starts with its own parameters.
		class Parameters { public Dictionary<string, float> floats = new Dictionary<string, float>(); public Dictionary<string, bool> bools = new Dictionary<string, bool>(); }
		static readonly ConditionalWeakTable<Animator, Parameters> Table = new ConditionalWeakTable<Animator, Parameters>();
		Dictionary<string, float> _floats { get { return Table.GetOrCreateValue(this).floats; } }
		Dictionary<string, bool> _bools { get { return Table.GetOrCreateValue(this).bools; } }
		AnimatorStateInfo _current;
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorCullingMode cullingMode;

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char c in name) { crc ^= (byte)c; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
			return (int)~crc;
		}

		public void SetBool(string name, bool value) { _bools[name] = value; }
		public bool GetBool(string name) { bool v; return _bools.TryGetValue(name, out v) && v; }
		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { float v; return _floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetTrigger(string name) { _bools[name] = true; }
		public void ResetTrigger(string name) { _bools[name] = false; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			_current = new AnimatorStateInfo { name = stateName, speed = speed };
			_current.startTime = Time.time - normalizedTime * _current.length / (speed != 0f ? speed : 1f);
		}
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _current; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
	}

	internal struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// A curve of Keyframes evaluated with cubic Hermite interpolation, clamped outside the keys.
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> _keys = new List<Keyframe>();
		public AnimationCurve() { }
		AnimationCurve(params Keyframe[] keys) { foreach (Keyframe k in keys) AddKey(k); }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}

		// Unity's AddKey(time, value) gives the new key smooth tangents and re-smooths its neighbours' tangents.
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i < 0) return i;
			for (int k = Math.Max(0, i - 1); k <= Math.Min(_keys.Count - 1, i + 1); k++) SmoothTangents(k);
			return i;
		}

		int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < _keys.Count && _keys[i].time < key.time) i++;
			if (i < _keys.Count && _keys[i].time == key.time) return -1;
			_keys.Insert(i, key);
			return i;
		}

		void SmoothTangents(int i)
		{
			Keyframe k = _keys[i];
			float slope;
			if (_keys.Count < 2) slope = 0f;
			else if (i == 0) slope = (_keys[1].value - k.value) / (_keys[1].time - k.time);
			else if (i == _keys.Count - 1) slope = (k.value - _keys[i - 1].value) / (k.time - _keys[i - 1].time);
			else slope = 0.5f * ((k.value - _keys[i - 1].value) / (k.time - _keys[i - 1].time) + (_keys[i + 1].value - k.value) / (_keys[i + 1].time - k.time));
			k.inTangent = k.outTangent = slope;
			_keys[i] = k;
		}

		public float Evaluate(float time)
		{
			if (_keys.Count == 0) return 0f;
			if (time <= _keys[0].time) return _keys[0].value;
			Keyframe last = _keys[_keys.Count - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (_keys[i].time < time) i++;
			Keyframe a = _keys[i - 1], b = _keys[i];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
				+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
