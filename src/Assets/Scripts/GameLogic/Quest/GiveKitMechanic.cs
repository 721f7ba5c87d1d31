/*
 * Gives fixed minimap targets in the forest, sawmill and cave levels. In l1_vilage it waits one
 * frame, sets the mechanic to dialog phase 2 and points the minimap at the mechanic.
 */
using System.Collections;
using UnityEngine;

public class GiveKitMechanic : MyBehaviour {
  private Vector3 targetCave = new Vector3(-15.6f, 2.13f, 3.58f);
  private Vector3 targetForest = new Vector3(127.92f, 0.00f, 320.4f);
  private Vector3 targetSawmill = new Vector3(63.84f, 102.05f, 165.69f);

  private void Start() {
    switch (Application.loadedLevelName) {
      case "l1_vilage":
        StartCoroutine(SetMechanicDialogAndMinimap());
        break;
      case "l2_forest":
        MinimapManager.Instance.SetNewTarget(targetForest);
        break;
      case "l4_sawmill":
        MinimapManager.Instance.SetNewTarget(targetSawmill);
        break;
      case "l5_cave":
        MinimapManager.Instance.SetNewTarget(targetCave);
        break;
    }
  }

  private IEnumerator SetMechanicDialogAndMinimap() {
    yield return new WaitForEndOfFrame();
    var mechanicObject = GameObject.Find("npc_people_mechanic");
    // The mechanic must exist in the village scene, since the lookup result is used without a
    // check.
    mechanicObject.GetComponent<PeopleController>().NowDialogPhase = 2;
    MinimapManager.Instance.SetNewTarget(mechanicObject.transform.position);
  }
}
