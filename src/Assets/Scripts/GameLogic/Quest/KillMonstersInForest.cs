/*
 * Watches three forest NPCs, a captain and two soldiers found by name, every frame. On the first
 * frame it shows a help text. It keeps the minimap on the first living one in that order, and
 * gives that one dialog phase 2 after it has reached its guard position. When a check finds all
 * three dead, the game is frozen and the dead screen is shown with the "dead2" text.
 */
using UnityEngine;
using System.Collections;

public class KillMonstersInForest : MyBehaviour
{

    private bool initNPC;
    private bool firstIsShowed;
    private float checkTimer;
    private bool isSetDialogs;
    private PeopleController captain;
    private PeopleController soldier1;
    private PeopleController soldier2;

    // Update is called once per frame

    void Update()
    {

        // Runs every frame, but the objects are found only on the first call, so all three must
        // exist at that point.
        InitializeNPC();
        if (!isAllDead)
        {
            if (!firstIsShowed)
            {
                StartCoroutine(ShowFirstMessage());
                firstIsShowed = true;
            }
        }
        else
        {
            GameManager.Instance.FreezeGame = true;

            GameUIManager.Instance.SetDeadReason(HelpText.Instance.GetTextFromDict("dead2"));
            GameUIManager.Instance.DeadScreenVisible = true;
            // Returning here skips the minimap and dialog updates for this frame.
            return;
        }
        MinimapTarget();
        CheckEndPath();
    }

    /// <summary>
    /// Инициализация переменных
    /// </summary>
    private void InitializeNPC()
    {
        if (!initNPC)
        {
            captain = GameObject.Find("npc_people_forest_captain").GetComponent<PeopleController>();
            soldier1 = GameObject.Find("npc_people_forest_soldier_1").GetComponent<PeopleController>();
            soldier2 = GameObject.Find("npc_people_forest_soldier_2").GetComponent<PeopleController>();

            initNPC = true;
        }
    }

    /// <summary>
    /// Проверка того, что все погибли
    /// </summary>
    private bool isAllDead
    {
        get
        {
            // Health is read at most once per half second. A real check resets checkTimer to 0.5,
            // and each later call subtracts the frame time and returns false until the timer runs
            // out. At 60 frames per second about one call in thirty checks health, so a frame in
            // which all three are dead can still report false.
            if (checkTimer <= 0)
            {
                checkTimer = 0.5f;
                return captain.Health <= 0 && soldier1.Health <= 0 && soldier2.Health <= 0;
            }
            else
            {
                checkTimer -= Time.deltaTime;
                return false;
            }
        }
    }

    /// <summary>
    /// Показ1го предложения
    /// </summary>
    private IEnumerator ShowFirstMessage()
    {
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help10"));
        yield return new WaitForSeconds(5f);
        GraduallyTextWritten.Instance.HideAllText();
    }

    /// <summary>
    /// Маркер для минимапы
    /// </summary>
    private void MinimapTarget()
    {
        // The order is captain, then soldier1, then soldier2. soldier2 is used without a health
        // check once the other two are dead.
        if (captain.Health > 0)
        {
            MinimapManager.Instance.SetNewTarget(captain.cacheTransform.position);
            return;
        }

        if (soldier1.Health > 0)
        {
            MinimapManager.Instance.SetNewTarget(soldier1.cacheTransform.position);
            return;
        }

        MinimapManager.Instance.SetNewTarget(soldier2.cacheTransform.position);

    }

    /// <summary>
    /// Проверка достижения начальной точки(выход из конвоя)
    /// </summary>
    private void CheckEndPath()
    {
        // Only the first living NPC in the same order is watched. If it is alive but not yet at
        // its guard position, the method returns without checking the others, and isSetDialogs
        // limits the change to one time.
        if (!isSetDialogs)
        {
            if (captain.Health > 0)
            {
                if (captain.CurrentState == PeopleController.PeopleState.Guarding
                    && captain.DoneGuardTargetPosition == true)
                {
                    captain.NowDialogPhase = 2;
                    isSetDialogs = true;
                }
                return;
            }
            if (soldier1.Health > 0)
            {
                if (soldier1.CurrentState == PeopleController.PeopleState.Guarding
                    && soldier1.DoneGuardTargetPosition == true)
                {
                    soldier1.NowDialogPhase = 2;
                    isSetDialogs = true;
                }
                return;
            }

            if (soldier2.CurrentState == PeopleController.PeopleState.Guarding
                    && soldier2.DoneGuardTargetPosition == true)
            {
                soldier2.NowDialogPhase = 2;
                isSetDialogs = true;
            }

        }

    }

}
