/*
 * On scene start, picks a minimap target from the loaded level name. The forest and sawmill levels
 * get fixed world points. In the village, a coroutine targets the npc_people_comendant object and
 * sets its dialog phase to 12. Any other level gets no target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AfterClosingEntersToCave : MyBehaviour {
	
	private readonly Vector3 targetForest = new Vector3 (127.92f, 0f, 320.4f);
	private readonly Vector3 targetSawmill = new Vector3 (63.84f, 0f, 165.69f);

	void Start () {
		switch (Application.loadedLevelName) {
		case "l1_vilage":
			this.StartCoroutine (this.SetTargetAndDialogComendant());
			break;
		case "l2_forest":
			MinimapManager.Instance.SetNewTarget (this.targetForest);
			break;
		case "l4_sawmill":
			MinimapManager.Instance.SetNewTarget (this.targetSawmill);				
			break;
		}
	}

	private IEnumerator SetTargetAndDialogComendant () {
		// Waits until the end of the frame before the lookup. The scene must contain an active
		// object named npc_people_comendant with a PeopleController.
		yield return new WaitForEndOfFrame ();
		GameObject comendantObject = GameObject.Find ("npc_people_comendant");
		MinimapManager.Instance.SetNewTarget (comendantObject.transform.position);
		comendantObject.GetComponent<PeopleController> ().NowDialogPhase = 12;
	}
}
