/*
 * Tells SleepManager when a collider on layer 10 enters or leaves this trigger.
 */
using UnityEngine;

public class SleepZone : MyBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == 10)
		{
			SleepManager.Instance.EnterToSleepZone();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == 10)
		{
			SleepManager.Instance.ExitFromSleepZone();
		}
	}
}
