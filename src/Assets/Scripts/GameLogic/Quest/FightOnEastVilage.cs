/*
 * Drives the east village fight. In l1_vilage it follows the first spawned enemy on the minimap
 * and watches the whole group. The first enemy whose Health drops to zero or below triggers a
 * jump. The jump blacks out the screen, moves the player's parent transform, removes the group,
 * advances the story and saves. Other levels only get a fixed minimap point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightOnEastVilage : MyBehaviour {
  [SerializeField] private GameObject blackoutEffect;

  private Vector3 targetCave = new Vector3(19.14f, 2.17f, -8.16f);
  private Vector3 targetForest = new Vector3(127.92f, 0.00f, 320.4f);
  private Vector3 targetSawmill = new Vector3(63.84f, 102.05f, 165.69f);

  /// <summary>
  /// Position and Euler rotation given to the parent of GameManager's cached transform during the
  /// jump.
  /// </summary>
  private Vector3 jumpPos = new Vector3(114.22f, 50.66f, 228.94f);
  private Vector3 jumpRot = new Vector3(0.0f, 27.79f, 0.0f);

  private void Start() {
    switch (Application.loadedLevelName) {
      case "l1_vilage":
        StartCoroutine(SetTargetOnGroup());
        StartCoroutine(CheckDeadInGroup());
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

  private IEnumerator SetTargetOnGroup() {
    yield return new WaitForEndOfFrame();
    Transform firstNpc = GameObject.Find(SpawnEastVilageEnemy.EnemiesName[0]).transform;
    while (true) {
      // Unity's null check turns true once the tracked enemy is destroyed, which ends the tracking
      // loop.
      if (firstNpc != null) {
        MinimapManager.Instance.SetNewTarget(firstNpc.position);
      } else {
        break;
      }
      yield return new WaitForSeconds(0.5f);
    }
  }

  private IEnumerator CheckDeadInGroup() {
    yield return new WaitForEndOfFrame();
    List<PeopleController> enemies = new List<PeopleController>();
    foreach (var npcName in SpawnEastVilageEnemy.EnemiesName) {
      var nowEnemy = GameObject.Find(npcName);

      // Enemies not found at lookup time are left out rather than stored as null.
      if(nowEnemy != null) {
        enemies.Add(nowEnemy.GetComponent<PeopleController>());
      }
    }
    bool isKilled = false;
    while (!isKilled) {
      foreach (var enemy in enemies) {
        // One death is enough: the first enemy found with Health at or below 0 starts the jump,
        // and the break stops further checks in that pass.
        if (enemy != null && enemy.Health <= 0) {
          isKilled = true;
          JumpToVilage();
          break;
        }
      }
      yield return new WaitForSeconds(0.2f);
    }
  }

  private void JumpToVilage() {
    blackoutEffect.SetActive(true);
    GameManager.Instance.cacheTransform.parent.position = jumpPos;
    GameManager.Instance.cacheTransform.parent.rotation = Quaternion.Euler(jumpRot);
    // Every remaining group member is destroyed, so the tracking coroutine's transform goes null
    // and its loop ends.
    foreach(var npcName in SpawnEastVilageEnemy.EnemiesName) {
      var nowEnemy = GameObject.Find(npcName);
      if (nowEnemy != null) {
        Destroy(nowEnemy);
      }
    }
    // The phase is set before saving, so the "afterEastFight" save records AfterEastFight.
    StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.AfterEastFight;
    SaveGameManager.Instance.SaveGame("afterEastFight");
    StartCoroutine(WaitEndBlackoutAnimation());
  }

  private IEnumerator WaitEndBlackoutAnimation() {
    yield return new WaitForEndOfFrame();
    Animator animator = blackoutEffect.GetComponent<Animator>();
    // normalizedTime passes 1.0 once the current state on layer 0 has played through one time. The
    // effect stays visible until then.
    while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f) {
      yield return new WaitForEndOfFrame();
    }
    blackoutEffect.SetActive(false);
    // Deactivating this object stops its coroutines, so this is the last step of the quest script.
    cacheGameObject.SetActive(false);
  }
}
