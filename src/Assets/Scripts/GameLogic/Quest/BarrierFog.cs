/*
 * Thickens the fog while an object on layer 10 is inside this trigger and restores it when an
 * object with a GameManager in its children leaves. Entering lowers RenderSettings.fogEndDistance
 * by 5 units per second down to 0. Leaving raises it by 10 units per second back to the value
 * recorded at first entry. Each trigger event stops this component's running coroutines first, so
 * a fade in and a fade out never run together.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BarrierFog : MyBehaviour {

	private float startFogValue;

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == 10) {
			Debug.Log ("player in fog");
			StopAllCoroutines ();
			StartCoroutine (this.FogIncrement());
		}
	}

	private const float fogIncrementSpeed = 5f;
	private IEnumerator FogIncrement () {
		// Zero means no value is recorded. Re-entering during a fade therefore keeps the first
		// recorded distance, not the partly reduced one.
		if (startFogValue == 0) {
			startFogValue = RenderSettings.fogEndDistance;
		}
		while (RenderSettings.fogEndDistance > 0f) {			
			RenderSettings.fogEndDistance -= fogIncrementSpeed * Time.deltaTime;
			if (RenderSettings.fogEndDistance < 0f) {
				RenderSettings.fogEndDistance = 0;
			}
			yield return null;
		}
	}
	private const float fogDecreaseSpeed = 10f;

	private IEnumerator FogDecrease () {
		while (RenderSettings.fogEndDistance < startFogValue) {			
			RenderSettings.fogEndDistance += fogDecreaseSpeed * Time.deltaTime;
			yield return null;
		}
		RenderSettings.fogEndDistance = startFogValue;
		startFogValue = 0;
	}

	void OnTriggerExit(Collider other) {
		if (other.GetComponentInChildren<GameManager> () != null) {
			StopAllCoroutines ();
			StartCoroutine (this.FogDecrease());
		}
	}

	/// <summary>
	/// If the component is disabled mid-fade, the recorded distance is restored at once.
	/// </summary>
	void OnDisable () {
		StopAllCoroutines ();

		if (startFogValue != 0) {
			RenderSettings.fogEndDistance = startFogValue;
			startFogValue = 0;
		}
	}
}
