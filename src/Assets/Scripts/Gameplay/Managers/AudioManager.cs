using UnityEngine;

public class AudioManager : MyBehaviour
{
	public static AudioManager Instance { get; private set; }

	[SerializeField]
	private AudioSource sourceUI;
	[SerializeField]
	private AudioSource sourceSFX;

	private bool mutedForEnding;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		UpdateAllSoundsAviable();
	}

	public void PlayUIClip(AudioClip clip)
	{
		sourceUI.PlayOneShot(clip);
	}

	public void PlaySFXClip(AudioClip clip)
	{
		sourceSFX.PlayOneShot(clip);
	}

	/// <summary>
	/// Включить/выключить все источники звука по настройке музыки
	/// </summary>
	public void UpdateAllSoundsAviable()
	{
		foreach (AudioSource source in FindObjectsOfType<AudioSource>())
		{
			source.mute = mutedForEnding || !GameSettings.MusicEnabled;
		}
	}

	/// <summary>
	/// Заглушить звуки игры на время финального ролика
	/// </summary>
	public void SetMutingForEnding(bool muting)
	{
		mutedForEnding = muting;
		UpdateAllSoundsAviable();
	}
}
