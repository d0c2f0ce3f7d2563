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
		public bool playOnAwake = true;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() {
			playing = true;
		}

		public void Stop() {
			playing = false;
		}

		public void Pause() {
			playing = false;
		}
	}
}
