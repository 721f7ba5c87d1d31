/*
 * Shows a help text and, after the first frame, collects the guards named in
 * WaitSpawnGuardForKillAgro.GuardNames. Every half second while the phase is ProtectedAgroOnSwamp,
 * it points the minimap at the first living guard. Once all are dead or destroyed, it moves to the
 * next phase and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProtectedAgroOnSwamp : MyBehaviour
{

    // Use this for initialization
    void Start()
    {
        StartCoroutine(ShowMessage());
        StartCoroutine(SetTargetAndWaitKill());
    }

    IEnumerator ShowMessage()
    {
        yield return new WaitForEndOfFrame();
        GraduallyTextWritten.Instance.ShowText(HelpText.Instance.GetTextFromDict("help17"));
        yield return new WaitForSeconds(5f);
        GraduallyTextWritten.Instance.HideAllText();
    }

    /// <summary>
    /// Ставим маркер. Когда один умер, ставим цель на другого и так, пока все не погибнут
    /// </summary>
    private IEnumerator SetTargetAndWaitKill()
    {
        yield return new WaitForEndOfFrame();

        List<PeopleController> enemies = new List<PeopleController>();
        foreach (string nowEnemy in WaitSpawnGuardForKillAgro.GuardNames)
        {
            GameObject enemyObject = GameObject.Find(nowEnemy);
            if (enemyObject != null && enemyObject.GetComponent<PeopleController>() != null)
            {
                enemies.Add(enemyObject.GetComponent<PeopleController>());
            }
        }

        int countDeadOrNull = 0;
        // The loop ends whenever the phase changes, whether SetNewPhase or other code changes it.
        while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.ProtectedAgroOnSwamp)
        {
            countDeadOrNull = 0;
            // countDeadOrNull counts the entries before the first living one. For example, with
            // three guards and the first two dead, the count is 2 and the third is targeted, and
            // since 2 is less than 3 the step goes on. All three dead gives 3 and ends the step.
            // An empty list gives 0 >= 0 and ends it on the first pass.
            foreach (PeopleController nowEnemy in enemies)
            {
                if (nowEnemy != null && nowEnemy.Health > 0)
                {
                    MinimapManager.Instance.SetNewTarget(nowEnemy.cacheTransform.position);
                    break;
                }
                countDeadOrNull++;
            }

            if (countDeadOrNull >= enemies.Count)
            {
                GraduallyTextWritten.Instance.HideAllText();
                SetNewPhase();
            }

            yield return new WaitForSeconds(0.5f);

        }

    }

    /// <summary>
    /// Ставит новую фазу сюжета
    /// </summary>
    private void SetNewPhase()
    {
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithNewLeaderAfterGuard;

        // Deactivating the object also stops its running coroutines.
        cacheGameObject.SetActive(false);
    }
}
