/*
 * On start, deactivates every JumpToLevel object and points the minimap target at this object's
 * own position.
 */
using UnityEngine;

public class AfterPlanting : MyBehaviour {

	void Start () {
		DisableAllJumpingPoints();
		MinimapManager.Instance.SetNewTarget(cacheTransform.position);
	}

	private void DisableAllJumpingPoints () {
		// FindObjectsOfType returns only active components, so points that are already inactive
		// stay as they are.
		JumpToLevel[] points = GameObject.FindObjectsOfType<JumpToLevel> ();
		foreach (JumpToLevel point in points) {
			point.cacheGameObject.SetActive (false);
		}
	}
}
