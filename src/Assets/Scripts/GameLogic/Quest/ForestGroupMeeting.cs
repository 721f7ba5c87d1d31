/*
 * Points the minimap at the forest captain once at start and shows one help text for five seconds.
 */
using System.Collections;
using UnityEngine;

public class ForestGroupMeeting : MyBehaviour {
  private void Start() {
    MinimapManager.Instance.SetNewTarget(GameObject.Find("npc_people_forest_captain").transform.position);
    StartCoroutine(ShowNotepadHelp());
  }

  private IEnumerator ShowNotepadHelp() {
    // Clearing first stops an earlier message from staying under the new one.
    GraduallyTextWritten.Instance.HideAllText();
    GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help9"));
    yield return new WaitForSeconds(5.0f);
    GraduallyTextWritten.Instance.HideAllText();
  }
}
