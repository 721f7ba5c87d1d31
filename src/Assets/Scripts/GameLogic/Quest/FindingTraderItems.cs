/*
 * Runs two coroutines at once: a ten-second help message, and a check every half second on which
 * trader items are in the bag. While any item is missing, the minimap is pointed at missing items'
 * positions. Once every item is held, the minimap points at the trader, whose dialog phase becomes
 * 2.
 */
using System.Collections;
using UnityEngine;

public class FindingTraderItems : MyBehaviour {
  /// <summary>
  /// ItemsNames, ItemsPos and ItemsRot are parallel: index i in each refers to the same item.
  /// </summary>
  public static readonly string[] ItemsNames = {
    "nouse_photo_quest",
    "nouse_music_quest"
  };
  public static readonly Vector3[] ItemsPos = {
    new Vector3(91.98f,52.53f,275.68f),
    new Vector3(64.07f, 51.77f, 182.95f)
  };
  public static readonly Vector3[] ItemsRot = {
    new Vector3(90.0f, -90.0f, 0.0f),
    Vector3.zero
  };
  public static readonly string NpcTraderName = "npc_people_trader";
  public static readonly string NpcGateSecurity = "npc_people_gate_security";

  private void Start() {
    StartCoroutine(CheckingDoneCollecting());
    StartCoroutine(ShowingSatietyMessage());
  }

  private IEnumerator ShowingSatietyMessage() {
    GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help8"));
    yield return new WaitForSeconds(10.0f);
    GraduallyTextWritten.Instance.HideAllText();
  }

  private IEnumerator CheckingDoneCollecting() {
    int collectedCount = 0;
    while(collectedCount < ItemsNames.Length) {
      // The count is rebuilt from zero on each pass, so an item that leaves the bag counts as
      // missing again.
      collectedCount = 0;
      foreach (var nowID in ItemsNames) {
        if(ItemsManager.Instance.ContainItemInBag(nowID, 1)) {
          collectedCount++;
        }
      }

      if(collectedCount < ItemsNames.Length) {
        int nowItemIndex = 0;
        while (nowItemIndex < ItemsNames.Length) {
          // SetNewTarget is called for each missing item in index order. For example, with the
          // photo missing and the music held, only ItemsPos[0] is sent.
          if (!ItemsManager.Instance.ContainItemInBag(ItemsNames[nowItemIndex], 1)) {
            MinimapManager.Instance.SetNewTarget(ItemsPos[nowItemIndex]);
          }
          nowItemIndex++;
        }
      }
      yield return new WaitForSeconds(0.5f);
    }
    MinimapManager.Instance.SetNewTarget(GameObject.Find(NpcTraderName).transform.position);
    GameObject.Find(NpcTraderName).GetComponent<PeopleController>().NowDialogPhase = 2;
    GraduallyTextWritten.Instance.HideAllText();
  }
}
