/*
 * Chooses the background theme from the active scene's name and starts it. A background-effects
 * loop plays a random clip after a random pause, with a short fade-in. BackroundPlayed either
 * fades both sources to silence and pauses the theme, or restores both volumes and unpauses it.
 * The shared nowBackMusicFading flag stops the effects fade-in from overriding a fade-out in
 * progress, and the volumes captured in Awake are the targets for every restore.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour
{
	private const float intervalBetweenBackEffectsMin = 3f;
	[SerializeField]
	private const float intervalBetweenBackEffectsMax = 10f;

	private const float backgroundEffectsFadingTime = 0.5f;

	[SerializeField]
	private AudioSource sourceBackTheme;
	[SerializeField, Header("Background audio")]
	private AudioClip villageTheme;
	[SerializeField]
	private AudioClip forestTheme;
	[SerializeField]
	private AudioClip swampTheme;
	[SerializeField]
	private AudioClip caveTheme;
	[SerializeField]
	private AudioClip sawmillTheme;
	[SerializeField, Header("Background effects")]
	private AudioClip[] backSFX;
	[SerializeField]
	private AudioSource sourceBackgroundEffects;

	private Coroutine coroutineFadingSound;

	private float maxBackgroundThemeVolume;
	private float maxBackgroundEffectsVolume;

	private bool nowBackMusicFading;

	public static SoundManager Instance { get; private set; }
	void Awake()
	{
		Instance = this;

		// Inspector volumes are read here, before any fade touches them, and act as the maximum
		// for all later restores.
		maxBackgroundThemeVolume = sourceBackTheme.volume;
		maxBackgroundEffectsVolume = sourceBackgroundEffects.volume;
	}

	private void Start()
	{
		SetBackgroundMusic();

		if(backSFX.Length > 0)
		{
			StartCoroutine(CoroutineBackgroundEffectsPlayer());
		}
	}

	private void SetBackgroundMusic()
	{
		// A scene name not listed keeps whatever clip the source already had, and it is played
		// anyway.
		switch (SceneManager.GetActiveScene().name)
		{
			case "l1_vilage":
				sourceBackTheme.clip = villageTheme;
				break;
			case "l2_forest":
				sourceBackTheme.clip = forestTheme;
				break;
			case "l3_swamp":
				sourceBackTheme.clip = swampTheme;
				break;
			case "l4_sawmill":
				sourceBackTheme.clip = sawmillTheme;
				break;
			case "l5_cave":
				sourceBackTheme.clip = caveTheme;
				break;
		}
		sourceBackTheme.Play();
	}

	public void BackroundPlayed(bool enabled)
	{
		// Stops a running fade first, so it cannot pause the theme after this call unpauses it,
		// and clears the flag the fade would have reset.
		if(coroutineFadingSound != null)
		{
			StopCoroutine(coroutineFadingSound);
			nowBackMusicFading = false;
		}

		if (enabled)
		{
			sourceBackTheme.volume = maxBackgroundThemeVolume;
			sourceBackgroundEffects.volume = maxBackgroundEffectsVolume;
			sourceBackTheme.UnPause();
		}
		else
		{
			coroutineFadingSound = StartCoroutine(CoroutineFadingSound());
		}
	}

	private IEnumerator CoroutineFadingSound()
	{
		nowBackMusicFading = true;
		float fadingTimer = 0f;
		while(fadingTimer < backgroundEffectsFadingTime)
		{
			// Volume falls linearly over 0.5 seconds. For example, at 0.25 seconds each source is
			// at half its maximum. Unscaled time lets the fade finish even while Time.timeScale is
			// 0.
			sourceBackTheme.volume = Mathf.Lerp(maxBackgroundThemeVolume, 0f, fadingTimer / backgroundEffectsFadingTime);
			sourceBackgroundEffects.volume = Mathf.Lerp(maxBackgroundEffectsVolume, 0f, fadingTimer / backgroundEffectsFadingTime);
			fadingTimer += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		// Only the theme source is paused; the effects source keeps its clip.
		sourceBackTheme.Pause();

		nowBackMusicFading = false;
	}

	private IEnumerator CoroutineBackgroundEffectsPlayer()
	{
		// Waits a random 3 to 10 seconds between effect clips.
		yield return new WaitForSeconds(Random.Range(intervalBetweenBackEffectsMin, intervalBetweenBackEffectsMax));

		sourceBackgroundEffects.clip = backSFX[Random.Range(0, backSFX.Length)];

		// While a fade-out runs, the effects volume is left to that fade.
		if (!nowBackMusicFading)
		{
			sourceBackgroundEffects.volume = 0f;
		}

		sourceBackgroundEffects.Play();

		float fadingTimer = 0f;
		while (fadingTimer < backgroundEffectsFadingTime)
		{
			if (!nowBackMusicFading)
			{
				sourceBackgroundEffects.volume = Mathf.Lerp(0f, maxBackgroundEffectsVolume, fadingTimer / backgroundEffectsFadingTime);
			}
			// This fade-in advances on scaled time, so it stalls while Time.timeScale is 0.
			fadingTimer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		// The Lerp never reaches t = 1 inside the loop, so the volume snaps to the exact maximum
		// here.
		sourceBackgroundEffects.volume = maxBackgroundEffectsVolume;

		// Polls every half second until the clip ends, then starts a fresh coroutine for the next
		// cycle.
		while(sourceBackgroundEffects.isPlaying)
		{
			yield return new WaitForSeconds(0.5f);
		}
		StartCoroutine(CoroutineBackgroundEffectsPlayer());
	}
}
