/*
 * On start, once the first frame ends, destroys the game object of every PeopleController in the
 * scene except the one named "npc_people_comendant". It then points the minimap at that remaining
 * NPC. The two coroutines run independently and each waits past the same frame end.
 */
using UnityEngine;
using System.Collections;

public class LastSpeakWithCommandant : MyBehaviour
{
    void Start()
    {
        StartCoroutine(RemoveAllNPC());
        StartCoroutine(SetTarget());
    }

    /// <summary>
    /// Удаление всех NPC со сцены
    /// </summary>
    private IEnumerator RemoveAllNPC()
    {
        yield return new WaitForEndOfFrame();

        PeopleController[] allNpc = FindObjectsOfType<PeopleController>();
        foreach (PeopleController nowNPC in allNpc)
        {
            if (nowNPC.name != "npc_people_comendant")
            {
                Destroy(nowNPC.cacheGameObject);
            }

        }
    }

    /// <summary>
    /// Цель для минимапы
    /// </summary>
    private IEnumerator SetTarget()
    {
        yield return new WaitForEndOfFrame();

        MinimapManager.Instance.SetNewTarget(GameObject.Find("npc_people_comendant").transform.position);
    }
}
