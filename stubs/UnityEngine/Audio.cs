// Stand-in for Unity's audio types (AudioSource, AudioClip, AudioListener): hold their settings and play state; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		float _startTime;
		bool _playing;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		// A clip without a length (no sound data here) ends at once unless it loops.
		public bool isPlaying { get { return _playing && (loop || (clip != null && Time.time - _startTime < clip.length)); } }
		public void Play() { _playing = true; _startTime = Time.time; }
		public void Stop() { _playing = false; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}
}
