// Stand-in for the Unity engine: legacy animation as plain state (a state plays for its length / speed in scaled time).
using System;

namespace UnityEngine {
	public enum WrapMode {
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class TrackedReference {
		public static bool operator ==(TrackedReference x, TrackedReference y) {
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y) {
			return !ReferenceEquals(x, y);
		}

		public override bool Equals(object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}
	}

	public class AnimationCurve {
		internal float endTime;

		/// <summary>
		/// The curve keeps only its end time and has no keys. Unity's Linear builds a two-key curve
		/// that runs from valueStart to valueEnd.
		/// </summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			AnimationCurve curve = new AnimationCurve();
			curve.endTime = timeEnd;
			return curve;
		}
	}

	// A clip lasts until the last key of its curves; nothing is animated.
	public class AnimationClip : Object {
		float curvesEnd;
		public WrapMode wrapMode;

		public float length { get { return curvesEnd; } }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) {
			curvesEnd = Math.Max(curvesEnd, curve.endTime);
		}
	}

	public class AnimationState : TrackedReference {
		internal Animation owner;
		internal AnimationClip stateClip;
		string stateName;
		float stateSpeed = 1f;
		float timeAtStart;
		float startTime;
		bool playing;
		public WrapMode wrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name) {
			this.owner = owner;
			stateClip = clip;
			stateName = name;
			wrapMode = clip.wrapMode;
		}

		internal AnimationState CopyFor(Animation newOwner) {
			AnimationState copy = (AnimationState)MemberwiseClone();
			copy.owner = newOwner;
			return copy;
		}

		public string name { get { return stateName; } set { stateName = value; } }
		public AnimationClip clip { get { return stateClip; } }
		public float length { get { return stateClip.length; } }

		WrapMode EffectiveWrapMode {
			get { return wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode; }
		}

		float RawTime {
			get { return playing ? timeAtStart + (Time.time - startTime) * stateSpeed : timeAtStart; }
		}

		void CheckEnd() {
			if (!playing) return;
			WrapMode mode = EffectiveWrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return;
			float t = RawTime;
			if ((stateSpeed > 0f && t >= length) || (stateSpeed < 0f && t <= 0f)) {
				playing = false;
				timeAtStart = 0f;
			}
		}

		public float speed {
			get { return stateSpeed; }
			set {
				CheckEnd();
				timeAtStart = RawTime;
				startTime = Time.time;
				stateSpeed = value;
			}
		}

		public float time {
			get {
				CheckEnd();
				return RawTime;
			}
			set {
				CheckEnd();
				timeAtStart = value;
				startTime = Time.time;
			}
		}

		public bool enabled {
			get {
				CheckEnd();
				return playing;
			}
			set {
				if (value) Start();
				else Pause();
			}
		}

		internal bool IsPlaying() {
			CheckEnd();
			return playing;
		}

		internal void Start() {
			CheckEnd();
			if (playing) return;
			if (stateSpeed < 0f && timeAtStart <= 0f) timeAtStart = length;
			playing = true;
			startTime = Time.time;
		}

		void Pause() {
			CheckEnd();
			timeAtStart = RawTime;
			playing = false;
		}

		internal void Stop() {
			playing = false;
			timeAtStart = 0f;
		}
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		AnimationState[] states = new AnimationState[0];

		AnimationState[] States() {
			if (states == null) states = new AnimationState[0];
			for (int i = 0; i < states.Length; i++) {
				if (states[i].owner != this) {
					AnimationState[] own = new AnimationState[states.Length];
					for (int j = 0; j < states.Length; j++) own[j] = states[j].CopyFor(this);
					states = own;
					break;
				}
			}
			return states;
		}

		AnimationState Find(string name) {
			foreach (AnimationState state in States()) {
				if (state.name == name) return state;
			}
			return null;
		}

		public AnimationState this[string name] {
			get { return Find(name); }
		}

		public void AddClip(AnimationClip clip, string newName) {
			if (clip == null) return;
			AnimationState[] old = States();
			for (int i = 0; i < old.Length; i++) {
				if (old[i].name == newName) {
					AnimationState[] replaced = (AnimationState[])old.Clone();
					replaced[i] = new AnimationState(this, clip, newName);
					states = replaced;
					return;
				}
			}
			AnimationState[] added = new AnimationState[old.Length + 1];
			Array.Copy(old, added, old.Length);
			added[old.Length] = new AnimationState(this, clip, newName);
			states = added;
		}

		public bool isPlaying {
			get {
				foreach (AnimationState state in States()) {
					if (state.IsPlaying()) return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name) {
			AnimationState state = Find(name);
			return state != null && state.IsPlaying();
		}

		public bool Play() {
			if (clip == null) return false;
			foreach (AnimationState state in States()) {
				if (state.clip == clip) return Play(state.name);
			}
			AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string animation) {
			AnimationState target = Find(animation);
			if (target == null) return false;
			foreach (AnimationState state in States()) {
				if (state != target) state.Stop();
			}
			target.Start();
			return true;
		}

		/// <summary>
		/// Both CrossFade overloads switch at once, the same way Play does, and ignore fadeLength.
		/// Unity blends the new state in over the fade time.
		/// </summary>
		public void CrossFade(string animation) {
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength) {
			Play(animation);
		}

		public void Rewind(string name) {
			AnimationState state = Find(name);
			if (state != null) state.time = 0f;
		}

		public void Rewind() {
			foreach (AnimationState state in States()) state.time = 0f;
		}

		public void Stop() {
			foreach (AnimationState state in States()) state.Stop();
		}

		public void Stop(string name) {
			AnimationState state = Find(name);
			if (state != null) state.Stop();
		}
	}
}
