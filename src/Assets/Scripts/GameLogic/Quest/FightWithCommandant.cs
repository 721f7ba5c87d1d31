/*
 * Tracks the enemy commandant on the minimap every half second until its Health reaches zero or
 * the phase leaves FightWithCommandant. It then deactivates itself, moves the story on, sets three
 * villagers to dialog phase 4, saves and loads the autosave file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightWithCommandant : MyBehaviour {
  private void Start() {
    StartCoroutine(SetTargetAndWaitDead());
  }

  private IEnumerator SetTargetAndWaitDead() {
    yield return new WaitForEndOfFrame();
    // If the commandant is already gone, the loop is skipped and the next phase starts right away.
    if (GameObject.Find(SetPhaseFightWithCommandant.EnemyCommandantName) != null) {
      PeopleController enemyCommandant = GameObject.Find(SetPhaseFightWithCommandant.EnemyCommandantName).GetComponent<PeopleController>();
      while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.FightWithCommandant) {
        if (enemyCommandant.Health <= 0) {
          break;
        }
        MinimapManager.Instance.SetNewTarget(enemyCommandant.cacheTransform.position);
        yield return new WaitForSeconds(0.5f);
      }
    }
    SetNextPhase();
  }

  private void SetNextPhase() {
    cacheGameObject.SetActive(false);
    StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithNewLeaderAfterKillCommandant;
    // Each of the three regular villagers gets dialog phase 4 in the story-wide table, not on
    // their objects.
    StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_1"] = 4;
    StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_2"] = 4;
    StoryManager.Instance.NonCombatantsDialogesPhases["noncombatants_vilage_regular_3"] = 4;
    SaveGameManager.Instance.SaveGame("l1_vilage", 7);
    // The load comes last, after every story change above.
    LoadGameManager.Instance.LoadGame(Application.persistentDataPath + "/saves/autosave.xml");
  }
}
