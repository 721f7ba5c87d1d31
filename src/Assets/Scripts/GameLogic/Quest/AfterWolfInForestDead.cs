/*
 * Points the minimap at the enterToVilage transform on start, then checks WolfController every
 * frame. Once its health falls to zero or below, it shows help1, shows help2 five seconds later,
 * and hides all text six seconds after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AfterWolfInForestDead : MyBehaviour {
	[HideInInspector]
	public NPCController WolfController;

	[SerializeField]
	private Transform enterToVilage;

	private bool isShow;

	void Start () {
		MinimapManager.Instance.SetNewTarget (this.enterToVilage.position);
	}

	void Update () {
		this.CheckWolfDead ();
	}

	private void CheckWolfDead () {
		// isShow latches, so the message chain starts once. While WolfController is unassigned,
		// nothing happens.
		if (WolfController != null && !isShow && WolfController.Health <= 0) {
			GraduallyTextWritten.Instance.ShowText (HelpText.Instance.GetTextFromDict("help1"));
			this.StartCoroutine (this.HidingCorpseMessage());
			isShow = true;
		}
	}

	/// <summary>
	/// The two coroutines run one after the other, so help2 appears 5 s after help1 and all text is
	/// gone 11 s after help1.
	/// </summary>
	private IEnumerator HidingCorpseMessage () {
		yield return new WaitForSeconds (5f);
		GraduallyTextWritten.Instance.ShowText (HelpText.Instance.GetTextFromDict("help2"));
		this.StartCoroutine (this.HidingWeaponMessage());
	}

	private IEnumerator HidingWeaponMessage () {
		yield return new WaitForSeconds (6f);
		GraduallyTextWritten.Instance.HideAllText ();
	}
}
