/*
 * Runs the escort stage of the story. While the story phase stays EscortAgroToSwamp, three
 * coroutines poll every half second. One keeps the minimap on the new leader. One freezes the game
 * and shows the death screen if any escorted member is dead or missing. One changes dialog phases
 * once any member reaches its guard point. Members are looked up by name once, after the first
 * frame, and every loop ends by itself when the phase changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EscortAgroToSwamp : MyBehaviour {
  /// <summary>
  /// Names of the escorted members. Each one's death fails the stage, and each one's arrival ends
  /// it.
  /// </summary>
  private readonly string[] canDeadAgro = new string[] { "npc_people_agro_1", "npc_people_agro_2", "npc_people_agro_3" };

  public static readonly string NewLeader = "npc_people_new_leader";

  private void Start() {
    StartCoroutine(SetTargetOnGroup());
    StartCoroutine(WaitAgroDead());
    StartCoroutine(WaitEndJourney());
  }

  private IEnumerator SetTargetOnGroup() {
    // Waiting for the end of the first frame lets the other Start calls in the scene run before
    // the name lookups below.
    yield return new WaitForEndOfFrame();
    while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.EscortAgroToSwamp) {
      MinimapManager.Instance.SetNewTarget(GameObject.Find(NewLeader).transform.position);
      yield return new WaitForSeconds(0.5f);
    }
  }

  private IEnumerator WaitAgroDead() {
    yield return new WaitForEndOfFrame();
    List<PeopleController> members = new List<PeopleController>();
    foreach (string memberName in canDeadAgro) {
      GameObject memberObject = GameObject.Find(memberName);
      // A name with no object is kept as null, so the check below counts that member as dead.
      if (memberObject == null) {
        members.Add(null);
      } else {
        members.Add(memberObject.GetComponent<PeopleController>());
      }
    }
    while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.EscortAgroToSwamp) {
      foreach (var member in members) {
        // Only a found member with Health above zero is skipped. A null entry or Health of 0 or
        // less triggers the freeze and the death screen.
        if (member != null && member.Health > 0) {
          continue;
        }
        GameManager.Instance.FreezeGame = true;
        GameUIManager.Instance.SetDeadReason(HelpText.Instance.GetTextFromDict("dead1"));
        GameUIManager.Instance.DeadScreenVisible = true;
      }
      yield return new WaitForSeconds(0.5f);
    }
  }

  private IEnumerator WaitEndJourney() {
    yield return new WaitForEndOfFrame();
    List<PeopleController> members = new List<PeopleController>();
    foreach (string memberName in canDeadAgro) {
      GameObject memberObject = GameObject.Find(memberName);
      if (memberObject == null) {
        members.Add(null);
      } else {
        members.Add(memberObject.GetComponent<PeopleController>());
      }
    }
    while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.EscortAgroToSwamp) {
      foreach (var member in members) {
        // A member counts as arrived when it is less than 1.0 units from its PointToGuardPosition.
        if (member != null && Vector3.Distance(member.PointToGuardPosition.Value, member.cacheTransform.position) < 1.0f) {
          SetNewPhase();
        }
      }
      yield return new WaitForSeconds(0.5f);
    }
  }

  private void SetNewPhase() {
    foreach (string nameAgro in canDeadAgro) {
      var gameObjectAgro = GameObject.Find(nameAgro);
      // Every escorted member is set back to dialog phase 0, and the new leader below moves to
      // phase 2.
      gameObjectAgro.GetComponent<PeopleController>().NowDialogPhase = 0;
    }
    GameObject.Find(NewLeader).GetComponent<PeopleController>().NowDialogPhase = 2;
  }
}
