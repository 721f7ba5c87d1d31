/*
 * Plays footstep sounds for the player, limited to one per intervalBetweenSteps. The clip is
 * chosen from a downward raycast. Terrain uses the zone set by StepTypeTrigger, while other
 * surfaces are matched by their collider tag to a zone's enum name. Each zone maps to an inspector
 * list of clips, one picked at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundStepsManager : MyBehaviour
{
	public enum TypeTerrainZone
	{
		Ground,
		Swamp,
		Wood
	}

	public TypeTerrainZone CurrentTerrainZone { get; set; }
	public static SoundStepsManager Instance { get; private set; }

	[SerializeField]
	private float intervalBetweenSteps = 0.75f;

	[SerializeField]
	private TypeTerrainZone defaultTerrainZone;

	[SerializeField]
	private List<SoundBySurface> soundsForDifferentSurfaces;

	private Coroutine coroutineStepTimer;

	void Awake()
	{
		Instance = this;
		RestoreZoneToDefault();
	}

	public void CheckStep()
	{
		// A non-null coroutine handle means a step played recently, so further calls are ignored
		// until the timer clears it.
		if(coroutineStepTimer == null)
		{
			var chosenClip = GetClipForCurrentSurface();
			if(chosenClip != null)
			{
				cacheAudioSource.PlayOneShot(GetClipForCurrentSurface());
			}
			coroutineStepTimer = StartCoroutine(CoroutineStepTimer());
		}
	}

	private AudioClip GetClipForCurrentSurface()
	{
		RaycastHit hit;
		// Only surfaces within 1.25 units below the player count; otherwise no clip is returned.
		if (Physics.Raycast(cacheTransform.position, Vector3.down, out hit, 1.25f))
		{
			if(hit.transform.tag == "Terrain")
			{
				// Find returns the first entry for the zone, so duplicate zone entries beyond the
				// first are never used.
				var currentSurface = soundsForDifferentSurfaces.Find((pair) => pair.SurfaceType == CurrentTerrainZone);
				if(currentSurface != null)
				{
					var sounds = currentSurface.AudioClipsForSteps;
					// Integer Random.Range excludes the upper bound, so every clip index from 0 to
					// Length − 1 can be picked.
					return sounds[Random.Range(0, sounds.Length)];
				}
			}
			else
			{
				// For non-terrain hits, the collider tag must equal an enum name. For example, a
				// collider tagged "Wood" matches the Wood entry, and unmatched tags stay silent.
				var currentSurface = soundsForDifferentSurfaces.Find((pair) => pair.SurfaceType.ToString() == hit.collider.tag);
				if(currentSurface != null)
				{
					var sounds = currentSurface.AudioClipsForSteps;
					return sounds[Random.Range(0, sounds.Length)];
				}
			}
		}
		return null;
	}

	private IEnumerator CoroutineStepTimer()
	{
		yield return new WaitForSeconds(intervalBetweenSteps);
		// Clearing the handle reopens CheckStep for the next footstep.
		coroutineStepTimer = null;
	}

	public void RestoreZoneToDefault()
	{
		CurrentTerrainZone = defaultTerrainZone;
	}

	[System.Serializable]
	private class SoundBySurface
	{
		public TypeTerrainZone SurfaceType
		{
			get
			{
				return surfaceType;
			}
		}

		[SerializeField]
		private TypeTerrainZone surfaceType;
		[SerializeField]
		private AudioClip[] audioClipsForSteps;

		public AudioClip[] AudioClipsForSteps
		{
			get
			{
				return audioClipsForSteps;
			}
		}
	}
}
