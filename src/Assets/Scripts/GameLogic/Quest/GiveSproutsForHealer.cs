/*
 * Gives fixed minimap targets outside the village. In l1_vilage it waits one frame, points the
 * minimap at the healer, sets the story phase to GiveSproutsForHealer and deactivates itself.
 */
using System.Collections;
using UnityEngine;

public class GiveSproutsForHealer : MyBehaviour {
  private Vector3 targetCave = new Vector3(-15.6f, 2.13f, 3.58f);
  private Vector3 targetForest = new Vector3(127.92f, 0.00f, 320.4f);
  private Vector3 targetSawmill = new Vector3(63.84f, 102.05f, 165.69f);

  private void Start() {
    switch (Application.loadedLevelName) {
      case "l1_vilage":
        StartCoroutine(SetHealerDialogAndMinimap());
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

  private IEnumerator SetHealerDialogAndMinimap() {
    yield return new WaitForEndOfFrame();
    var npcObject = GameObject.Find("npc_people_healer");
    MinimapManager.Instance.SetNewTarget(npcObject.transform.position);
    StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.GiveSproutsForHealer;
    // Deactivation comes after the phase change, so the phase is already set when this object
    // stops.
    cacheGameObject.SetActive(false);
  }
}
