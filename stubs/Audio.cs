// Stand-in for Unity's AudioSource and AudioClip: nothing is heard; a source keeps its settings and plays its clip
// for the clip's length in unscaled time (or until stopped, or for ever when looping). Every source plays on awake (Unity's
// default): it starts its clip when it becomes active and enabled and stops when it stops being so; a new clip stops what it played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>
		/// Settable in this stub; in Unity, AudioClip.length is read-only.
		/// </summary>
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused, wasActive;
		float position, syncedAt;
		AudioClip m_Clip;
		readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (m_Clip == value) return;
				Sync();
				playing = false;
				m_Clip = value;
			}
		}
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

		// A one-shot plays over whatever the source plays, for its clip's length, and leaves the source's state alone.
		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null && isActiveAndEnabled)
				oneShots.Add(new KeyValuePair<AudioClip, float>(clip, Time.unscaledTime + clip.length));
		}

		// Host-facing: the one-shots still sounding.
		public AudioClip[] PlayingOneShots
		{
			get
			{
				oneShots.RemoveAll(s => s.Value < Time.unscaledTime);
				return oneShots.ConvertAll(s => s.Key).ToArray();
			}
		}

		internal override void OnEnabledChanged()
		{
			bool active = isActiveAndEnabled;
			if (active && !wasActive)
				Play();
			else if (!active && wasActive)
			{
				Sync();
				playing = false;
				oneShots.Clear();
			}
			wasActive = active;
		}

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
