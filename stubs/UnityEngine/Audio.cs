// Stand-in for Unity's audio types (AudioSource, AudioClip, AudioListener): no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public void Play() { }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}
}
