/*
 * Points the minimap at the comendant on start and plays two help messages in turn, each shown for
 * five seconds, before clearing the text.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Dialog with comendant
/// </summary>
public class DialogWithComendant: MyBehaviour {
	//Set target
	private void Start() {
		// The comendant object has to be in the scene here, as the Find result is used directly.
		MinimapManager.Instance.SetNewTarget(GameObject.Find("npc_people_comendant").transform.position);
		StartCoroutine(CoroutineHelpMessages());
	}

	//Show help messages
	private IEnumerator CoroutineHelpMessages() {
		// Clears any help text still on screen before help4 is shown.
		GraduallyTextWritten.Instance.HideAllText();
		GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help4"));

		yield return new WaitForSeconds(5f);

		GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help5"));
		yield return new WaitForSeconds(5f);
		GraduallyTextWritten.Instance.HideAllText();
	}
}
