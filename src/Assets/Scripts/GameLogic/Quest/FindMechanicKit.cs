/*
 * Sets a fixed minimap target for the current level. In l4_sawmill it points at the kit's position
 * instead and checks the bag once a second. When the bag holds one "nouse_case_kit", it moves the
 * story to GiveKitMechanic, saves and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FindMechanicKit : MyBehaviour {
  private Vector3 targetVilage = new Vector3(10.44f, 52.14f, 131.15f);
  private Vector3 targetCave = new Vector3(-15.6f, 2.13f, 3.58f);
  private Vector3 targetForest = new Vector3(143.52f, 2.46f, 30.36f);

  /// <summary>
  /// A fresh vector is built on each read.
  /// </summary>
  public static Vector3 CaseKitPosition { get { return new Vector3(168.7449f, 100.0f, 113.6319f); } }

  private void Start() {
    switch (Application.loadedLevelName) {
      case "l1_vilage":
        MinimapManager.Instance.SetNewTarget(targetVilage);
        break;
      case "l2_forest":
        MinimapManager.Instance.SetNewTarget(targetForest);
        break;
      case "l4_sawmill":
        MinimapManager.Instance.SetNewTarget(CaseKitPosition);
        StartCoroutine(WaitPlayerFoundedKit());
        break;
      case "l5_cave":
        MinimapManager.Instance.SetNewTarget(targetCave);
        break;
    }
  }

  private IEnumerator WaitPlayerFoundedKit() {
    // No frame wait happens before the first check, so a kit already in the bag ends the wait at
    // once.
    while (!ItemsManager.Instance.ContainItemInBag("nouse_case_kit", 1)) {
      yield return new WaitForSeconds(1.0f);
    }

    StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.GiveKitMechanic;
    SaveGameManager.Instance.SaveGame("giveKitMechanic");
    cacheGameObject.SetActive(false);
  }
}
