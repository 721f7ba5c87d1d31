/*
 * Runs the jail escape. The minimap target is cleared, and the commandant is destroyed once he
 * reaches his guard target. After that a helper is spawned, if it is not already in the scene, and
 * the minimap follows the helper every half second while the phase stays JailDelivery. The two
 * waiting coroutines depend on each other only through the commandant's object going away.
 */
using System.Collections;
using UnityEngine;

public class JailDelivery : MyBehaviour {
  public static readonly string HelperName = "npc_people_helper";

  private readonly Vector3 helperSpawnPos = new Vector3(9.67f, 1.24f, -6.41f);
  private readonly Vector3 helperTargetPos = new Vector3(0.94f, 1.15f, -11.49f);
  private readonly float helperTargetRotY = -184.49f;

  private void Start() {
    // Passing null clears the minimap target until the helper exists.
    MinimapManager.Instance.SetNewTarget(null);
    StartCoroutine(WaitCommandantDestroy());
    StartCoroutine(WaitSpawnHelper());
  }

  private IEnumerator WaitCommandantDestroy() {
    yield return new WaitForEndOfFrame();
    if (GameObject.Find("npc_people_comendant") != null) {
      PeopleController commandant = GameObject.Find("npc_people_comendant").GetComponent<PeopleController>();
      while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.JailDelivery) {
        // The commandant is checked every frame, not every half second, so he is removed on the
        // frame he reaches his target.
        if (commandant.DoneGuardTargetPosition) {
          Destroy(commandant.cacheGameObject);
          break;
        }
        yield return new WaitForEndOfFrame();
      }
    }
  }

  private IEnumerator WaitSpawnHelper() {
    yield return new WaitForEndOfFrame();
    // A helper that already exists, for example one restored from a save, is not spawned again,
    // and tracking starts right away.
    if (GameObject.Find(HelperName) == null) {
      while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.JailDelivery) {
        // This waits for the destroy done by WaitCommandantDestroy, and checks twice a second.
        if (GameObject.Find("npc_people_comendant") == null) {
          // The helper spawns at helperSpawnPos in the Guarding state, with helperTargetPos as its
          // target and facing helperTargetRotY degrees around Y.
          NPCSpawner.Instance.SpawnSingleCharacter(HelperName, helperSpawnPos, Vector3.zero, null,
              default(System.DateTime), PeopleController.PeopleState.Guarding, helperTargetPos,
              Quaternion.Euler(0.0f, helperTargetRotY, 0.0f), 0, null, -1, null, 0, -1);
          break;
        } else {
          yield return new WaitForSeconds(0.5f);
        }
      }
    }
    StartCoroutine(SetTarget());
  }

  private IEnumerator SetTarget() {
    // The helper's transform is looked up once and reused on each pass of the loop.
    Transform npcTransform = GameObject.Find(HelperName).transform;

    while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.JailDelivery) {
      MinimapManager.Instance.SetNewTarget(npcTransform.position);
      yield return new WaitForSeconds(0.5f);
    }
  }
}
