/*
 * Runs the planting step. Start turns off every JumpToLevel object it finds, points the minimap at
 * PlantingArea and plays two help texts. Each frame the player is in the landing zone, the
 * planting help starts once and the bag is checked. Leaving the zone stops the help and hides the
 * text, so entering again restarts it. When no sprouts are left, an enemy is spawned, the gate
 * guard's dialog moves on, the phase becomes AfterPlanting and the game is saved.
 */
using UnityEngine;
using System.Collections;

public class Planting : MyBehaviour
{

    [SerializeField]
    private string enemyPeopleName;
    [SerializeField]
    private int enemyPeopleHeath;
    [SerializeField]
    private string gateSecurityName;



    private bool showed;

    // Use this for initialization
    void Start()
    {
        Debug.Log(gateSecurityName);

        DisableAllJumpingPoints();



        MinimapManager.Instance.SetNewTarget(PlantingArea.Instance.cacheTransform.position);

        StartCoroutine(HelpMinimap());
    }

    /// <summary>
    /// Выключает все точки перехода
    /// </summary>
    private void DisableAllJumpingPoints()
    {
        // FindObjectsOfType returns only active objects, so points that are already inactive are
        // not touched here.
        JumpToLevel[] allPoints = FindObjectsOfType<JumpToLevel>();
        foreach (JumpToLevel nowPoint in allPoints)
        {
            nowPoint.cacheGameObject.SetActive(false);
        }
    }

    private IEnumerator HelpMinimap()
    {

        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help12"));
        yield return new WaitForSeconds(5f);
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help13"));
        yield return new WaitForSeconds(4f);
        GraduallyTextWritten.Instance.HideAllText();
    }

    private IEnumerator HelpPlanting()
    {
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help14"));
        yield return new WaitForSeconds(4f);
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help15"));
        yield return new WaitForSeconds(5.5f);
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help16"));
        yield return new WaitForSeconds(5.5f);
        GraduallyTextWritten.Instance.HideAllText();
    }

    // Update is called once per frame
    void Update()
    {

        if (PlantingArea.Instance.InLandingZone == true)
        {
            if (showed == false)
            {
                StartCoroutine(HelpPlanting());
                showed = true;
            }
            CheckEndPlanting();
        }
        else
        {
            if (showed)
            {
                // StopAllCoroutines also stops HelpMinimap if it is still running, so its second
                // text never appears after the player leaves the zone.
                StopAllCoroutines();
                GraduallyTextWritten.Instance.HideAllText();
                showed = false;
            }
        }
    }

    /// <summary>
    /// Проверка того, что посажена последняя капуста
    /// </summary>
    private void CheckEndPlanting()
    {
        // The check fails once the bag no longer holds even one of the sprout items, which is when
        // the last one has been planted.
        if (!ItemsManager.Instance.ContainItemInBag("nouse_sprouts_food_start_game", 1))
        {
            GraduallyTextWritten.Instance.HideAllText();
            NPCSpawner.Instance.SpawnSingleCharacter(enemyPeopleName, new Vector3(41.25f, 50.46f, 421.85f), Vector3.zero, null,
                default(System.DateTime), PeopleController.PeopleState.Idle, default(Vector3), default(Quaternion), 0, null, -1, true, 0, -1);
            GameObject.Find(gateSecurityName).GetComponent<PeopleController>().NowDialogPhase = 1;

            StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.AfterPlanting;

            // Deactivating the object stops further Update calls, so this block runs only once.
            cacheGameObject.SetActive(false);

            SaveGameManager.Instance.SaveGame("afterPlanting");
        }
    }
}
