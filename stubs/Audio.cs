// Stand-in for Unity's AudioSource and AudioClip: nothing is heard; a source keeps its settings and plays its clip
// for the clip's length in unscaled time (or until stopped, or for ever when looping).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float position, syncedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		public bool isPlaying { get { Sync(); return playing && !paused; } }

		public void Play()
		{
			Sync();
			position = 0f;
			paused = false;
			playing = clip != null && isActiveAndEnabled;
		}

		public void Pause() { Sync(); paused = true; }
		public void UnPause() { Sync(); paused = false; }

		// A one-shot plays over whatever the source plays and leaves its state alone; nothing is heard here.
		public void PlayOneShot(AudioClip clip) { }

		void Sync()
		{
			float elapsed = Time.unscaledTime - syncedAt;
			syncedAt = Time.unscaledTime;
			if (!playing || paused || elapsed <= 0f)
				return;
			position += elapsed;
			if (clip == null || position >= clip.length)
			{
				if (!loop)
					playing = false;
				else if (clip != null && clip.length > 0f)
					position %= clip.length;
			}
		}
	}
}
