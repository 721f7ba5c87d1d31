/*
 * Gives fixed minimap targets outside the cave. In l5_cave it points the minimap every half second
 * at the living PeopleController nearest to the player. When none has Health above zero, it sets
 * the story phase to AfterFightInCave and deactivates itself, without saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KillEnemiesInCave : MyBehaviour {
  private readonly Vector3 targetVilage = new Vector3(71.46f, 51.49f, 219.25f);
  private readonly Vector3 targetForest = new Vector3(127.92f, 0.00f, 320.4f);
  private readonly Vector3 targetSawmill = new Vector3(63.84f, 0.00f, 165.69f);

  private void Start() {
    switch (Application.loadedLevelName) {
      case "l1_vilage":
        MinimapManager.Instance.SetNewTarget(targetVilage);
        break;
      case "l2_forest":
        MinimapManager.Instance.SetNewTarget(targetForest);
        break;
      case "l4_sawmill":
        MinimapManager.Instance.SetNewTarget(targetSawmill);
        break;
      case "l5_cave":
        StartCoroutine(SetTarget());
        break;
    }
  }

  private IEnumerator SetTarget() {
    yield return new WaitForEndOfFrame();
    // The list of survivors is rebuilt on each pass, so deaths and despawns are picked up within
    // half a second.
    while (true) {
      List<Transform> alivesEnemies = GetAliveEnemies();
      Transform currentTarget;
      if (alivesEnemies.Count > 0) {
        currentTarget = alivesEnemies.Count > 1 ? GetNearestToPlayerEnemy(alivesEnemies) : alivesEnemies[0];
      } else {
        break;
      }
      MinimapManager.Instance.SetNewTarget(currentTarget.position);
      yield return new WaitForSeconds(0.5f);
    }
    StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.AfterFightInCave;
    cacheGameObject.SetActive(false);
  }

  private List<Transform> GetAliveEnemies() {
    // Every active PeopleController in the scene is counted, not a fixed list of names, so any
    // living character keeps the loop going.
    List<PeopleController> enemies = new List<PeopleController>(FindObjectsOfType<PeopleController>());
    // Health of exactly 0 counts as dead.
    enemies = enemies.FindAll(people => people.Health > 0);
    List<Transform> transforms = new List<Transform>();
    foreach (var enemy in enemies) {
      transforms.Add(enemy.cacheTransform);
    }
    return transforms;
  }

  private Transform GetNearestToPlayerEnemy(List<Transform> enemies) {
    List<Transform> sortingList = new List<Transform>(enemies);
    // Sorts a copy by ascending distance to GameManager's cached transform and takes the first.
    // For example, with distances 8, 3 and 20, the enemy at 3 is returned.
    sortingList.Sort((people1, people2) =>
      Vector3.Distance(people1.position, GameManager.Instance.cacheTransform.position)
        .CompareTo(Vector3.Distance(people2.position, GameManager.Instance.cacheTransform.position)));
    return sortingList[0];
  }
}
