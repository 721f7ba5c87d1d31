/*
 * At start, makes this object's own position the minimap target and shows help text that is hidden
 * after 15 seconds. When a collider on the Player layer enters the trigger, it stops that help
 * coroutine and switches on the blackout effect. It then waits for the effect's animation to
 * finish, sets the story phase to SpawnNPCInCave, saves for the cave scene and loads the autosave
 * file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary> Класс, используемый для blackout'а по пути поиска раненого. Запускает необходимую анимацию
/// и переносит игрока в пещеру. </summary>
public class VilageBaseBlackout : MyBehaviour {
    #region GameObject vars

    [SerializeField]
    private GameObject blackoutEffect;

    #endregion

    #region Коллекции

    private Coroutine experienceMessage;

    #endregion

    #region Unity Functions

    void Start()
    {
		MinimapManager.Instance.SetNewTarget(cacheTransform.position);
		experienceMessage = StartCoroutine(ShowingExperienceMessage());
	}

    #endregion

    #region Корутины

    IEnumerator ShowingExperienceMessage()
	{
		GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help21"));
		yield return new WaitForSeconds(15);
		GraduallyTextWritten.Instance.HideAllText();
	}

    #endregion

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            StopCoroutine(experienceMessage);
            blackoutEffect.SetActive(true); //activate blackout effect
            StartCoroutine(WaitEndBlackoutAnimation());
        }
    }

    IEnumerator WaitEndBlackoutAnimation()
    {
        // GetCurrentAnimatorStateInfo returns a struct, so the state is read again on every frame.
        // If layer 0 never reaches the state named End, GoToJail is never called.
        var info = blackoutEffect.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        var endClipHash = Animator.StringToHash("End");
        while (info.shortNameHash != endClipHash)
        {
            info = blackoutEffect.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            yield return null;
        }
        GoToJail();
    }

    private void GoToJail() {
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpawnNPCInCave;
        SaveGameManager.Instance.SaveGame("l5_cave", 0);
        LoadGameManager.Instance.LoadGame(Application.persistentDataPath + "/saves/autosave.xml");
    }
}
