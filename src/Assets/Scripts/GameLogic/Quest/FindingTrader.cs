/*
 * Points the minimap at the named trader's position once at start, deactivates the level-jump
 * points and shows two help texts five seconds apart.
 */
using System.Collections;
using UnityEngine;

public class FindingTrader : MyBehaviour {
  [SerializeField] private string traderName;

  private void Start() {
    // The position is read once, so the marker does not follow the trader if it moves.
    MinimapManager.Instance.SetNewTarget(GameObject.Find(traderName).transform.position);
    DisableAllJumpingPoints();
    StartCoroutine(HelpMessages());
  }

  private void DisableAllJumpingPoints() {
    // FindObjectsOfType returns only active objects, so jump points that are already inactive are
    // left as they are.
    var jumpingPoints = FindObjectsOfType<JumpToLevel>();
    foreach (var point in jumpingPoints) {
      point.cacheGameObject.SetActive(false);
    }
  }

  private IEnumerator HelpMessages() {
    GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help6"));
    yield return new WaitForSeconds(5.0f);
    GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help7"));
    yield return new WaitForSeconds(5.0f);
    GraduallyTextWritten.Instance.HideAllText();
  }
}
