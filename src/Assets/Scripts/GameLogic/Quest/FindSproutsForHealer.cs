/*
 * Gives each level a fixed minimap target. In l1_vilage it also checks the bag once a second until
 * it holds three "nouse_sprouts_for_healer". It then sets the healer to dialog phase 3, moves the
 * story to GiveSproutsForHealer and saves.
 */
using System.Collections;
using UnityEngine;

public class FindSproutsForHealer : MyBehaviour {
  private Vector3 targetCave = new Vector3(-39.93f, 2.05f, -13.0f);
  private Vector3 targetForest = new Vector3(127.92f, 0.00f, 320.4f);
  private Vector3 targetSawmill = new Vector3(63.84f, 102.05f, 165.69f);
  private Vector3 targetVilage = new Vector3(205.851f, 50.20f, 121.952f);

  private void Start() {
    switch (Application.loadedLevelName) {
      case "l1_vilage":
        MinimapManager.Instance.SetNewTarget(targetVilage);
        StartCoroutine(CheckSproutInBag());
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

  private IEnumerator CheckSproutInBag() {
    // The count passed here is 3, so fewer sprouts keep the loop waiting.
    while(!ItemsManager.Instance.ContainItemInBag("nouse_sprouts_for_healer", 3)) {
      yield return new WaitForSeconds(1.0f);
    }
    GameObject.Find("npc_people_healer").GetComponent<PeopleController>().NowDialogPhase = 3;

    StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.GiveSproutsForHealer;
    SaveGameManager.Instance.SaveGame("giveSproutsForHealer");
  }
}
