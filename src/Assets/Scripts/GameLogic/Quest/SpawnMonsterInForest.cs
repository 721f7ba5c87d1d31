/*
 * Spawns the forest wolf, gives its NPCController to the AfterWolfInForestDead component and saves
 * the game. It then shows two help texts for eight seconds each before hiding the text and this
 * object.
 */
using UnityEngine;

public sealed class SpawnMonsterInForest : MyBehaviour
{
    [SerializeField]
    private AfterWolfInForestDead afterWoldInForestDead;

    private void Start()
    {
        afterWoldInForestDead.WolfController = NPCSpawner.Instance.SpawnSingleCharacter("WolfInForest", new Vector3(131.132f, 0.68f, 307.43f), Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Idle, Vector3.zero, new Quaternion(), 0).GetComponent<NPCController>();
        // The coroutine shows help19 before its first yield, so that text is already on screen
        // when the save runs.
        StartCoroutine(DoGoToExitFromForest());
        SaveGameManager.Instance.SaveGame("findingVilage");
    }

    private System.Collections.IEnumerator DoGoToExitFromForest()
    {
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help19"));

        yield return new WaitForSeconds(8);
        StartCoroutine(DoUseWeaponLabel());
    }

    private System.Collections.IEnumerator DoUseWeaponLabel()
    {
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help20"));

        yield return new WaitForSeconds(8);
        GraduallyTextWritten.Instance.HideAllText();
        this.gameObject.SetActive(false);
    }
}
