// Stand-in for the Unity engine: audio holders (AudioSource, AudioClip). Nothing is heard;
// a source answers isPlaying from Play until Stop or the end of its clip.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Stand-in: a clip lasts one second unless set.</summary>
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;

		[System.NonSerialized] private bool m_Playing;
		[System.NonSerialized] private float m_StartTime;

		public bool isPlaying
		{
			get { return m_Playing && (loop || Time.time < m_StartTime + (clip != null ? clip.length : 0f)); }
		}

		public void Play()
		{
			m_Playing = clip != null;
			m_StartTime = Time.time;
		}

		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
