// Stand-in for the Unity engine: audio sources and clips (plain state, no sound is made).
namespace UnityEngine {
	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public float pitch = 1f;
		public float volume = 1f;
		bool playing;
		float startedAt;

		// A clip that does not loop plays for its length.
		public bool isPlaying { get { return playing && (loop || clip == null || Time.realtimeSinceStartup - startedAt < clip.length); } }

		public void Play() {
			playing = true;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Stop() {
			playing = false;
		}

	}
}
