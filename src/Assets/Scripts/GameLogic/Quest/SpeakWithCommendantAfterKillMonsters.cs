/*
 * On the first Update, marks the comendant's current position on the minimap once; the flag stops
 * later frames from repeating it.
 */
using UnityEngine;

public class SpeakWithCommendantAfterKillMonsters : MyBehaviour
{
    private bool isMinimapTargetSet;

    private void Update()
    {
        if (isMinimapTargetSet == false)
        {
            MinimapManager.Instance.SetNewTarget(GameObject.Find("npc_people_comendant").transform.position);
            isMinimapTargetSet = true;
        }
    }
}
