// Stand-in for the Unity engine: audio holders (AudioSource, AudioClip). Nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public void Play() { }
		public void Stop() { }
	}
}
