// Stand-in for the Unity engine: audio sources and clips (plain state, no sound is made).
namespace UnityEngine {
	public class AudioClip : Object {
		float seconds;

		AudioClip() {
		}

		public float length { get { return seconds; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.seconds = (float)lengthSamples / frequency;
			return clip;
		}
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
