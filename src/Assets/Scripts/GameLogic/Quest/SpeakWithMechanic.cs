/*
 * On the first Update, marks the mechanic on the minimap and sets the comendant to dialog phase 6;
 * the flag keeps this to one pass.
 */
using UnityEngine;

public class SpeakWithMechanic : MyBehaviour
{
    private bool isMinimapTargetSet;

    private void Update()
    {
        if (isMinimapTargetSet == false)
        {
            MinimapManager.Instance.SetNewTarget(GameObject.Find("npc_people_mechanic").transform.position);
            GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 6;
            isMinimapTargetSet = true;
        }
    }
}
