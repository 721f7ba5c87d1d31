/*
 * Points the minimap at the nearest living swamp enemy every half second, rebuilding the living
 * list each time. When none is left, it gives dialog phases to the wounded NPC and the forest
 * friends, advances the story, saves and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightWithSwampPeoplesInForest : MyBehaviour {
  private void Start() {
    StartCoroutine(SetTargetAndWaitAllDead());
  }

  private IEnumerator SetTargetAndWaitAllDead() {
    yield return new WaitForEndOfFrame();
    while(true) {
      List<Transform> alivesEnemies = GetAliveEnemies();
      Transform currentTarget;
      if(alivesEnemies.Count > 0) {
        // With a single survivor the sort is skipped and that enemy is used directly.
        currentTarget = alivesEnemies.Count > 1 ? GetNearestToPlayerEnemy(alivesEnemies) : alivesEnemies[0];
      } else {
        break;
      }
      MinimapManager.Instance.SetNewTarget(currentTarget.position);
      yield return new WaitForSeconds(0.5f);
    }
    SetNewPhase();
  }

  private List<Transform> GetAliveEnemies() {
    List<PeopleController> enemies = new List<PeopleController>();
    // Enemies not found by ID are skipped. Those with Health of 0 or less are dropped by the
    // filter below, so an empty result means none is found alive.
    foreach(var enemyID in SpawnEnemyAndSetTarget.EnemiesID) {
      var enemyObject = GameObject.Find(enemyID);
      if (enemyObject != null) {
        enemies.Add(enemyObject.GetComponent<PeopleController>());
      }
    }
    enemies = enemies.FindAll(people => people.Health > 0);
    List<Transform> transforms = new List<Transform>();
    foreach (var enemy in enemies) {
      transforms.Add(enemy.cacheTransform);
    }
    return transforms;
  }

  private Transform GetNearestToPlayerEnemy(List<Transform> enemies) {
    // The sort works on a copy, so the caller's list keeps its order.
    List<Transform> sortingList = new List<Transform>(enemies);
    // Sorts by ascending distance to GameManager's cached transform. For example, with distances
    // 12 and 5 the second enemy comes first and is returned.
    sortingList.Sort((people1, people2) =>
      Vector3.Distance(people1.position, GameManager.Instance.cacheTransform.position).
        CompareTo(Vector3.Distance(people2.position, GameManager.Instance.cacheTransform.position)));
    return sortingList[0];
  }

  private void SetNewPhase() {
    // The wounded NPC must exist here, since the lookup result is used without a check. Friends
    // below that are not found are skipped.
    GameObject.Find(SpawnEnemyAndSetTarget.WoundedID).GetComponent<PeopleController>().NowDialogPhase = 1;
    foreach (var friendID in SpawnGroupInForestAfterCave.NpcFriendsNames) {
      var friendObject = GameObject.Find(friendID);
      if (friendObject != null) {
        friendObject.GetComponent<PeopleController>().NowDialogPhase = 2;
      }
    }
    StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithWoundedInForest;
    SaveGameManager.Instance.SaveGame("speakWithWoundedInForest");
    cacheGameObject.SetActive(false);
  }
}
