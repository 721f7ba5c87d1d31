/*
 * Sets the footstep zone while a collider tagged Player is inside this trigger and restores the
 * default on exit. Overlaps are not tracked, so leaving any trigger resets the zone to the
 * default.
 */
using UnityEngine;

public class StepTypeTrigger : MyBehaviour
{
	[SerializeField]
	private SoundStepsManager.TypeTerrainZone currentZone;

	private void OnTriggerEnter(Collider collider)
	{
		if(collider.CompareTag("Player"))
		{
			SoundStepsManager.Instance.CurrentTerrainZone = currentZone;
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		if(collider.CompareTag("Player"))
		{
			SoundStepsManager.Instance.RestoreZoneToDefault();
		}
	}
}
