/*
 * Sets the dialog phase of the NPC named by EscortAgroToSwamp.NewLeader to 5 and the comendant's
 * to 20, then moves the story to KillLeader and saves under killLeader.
 */
using UnityEngine;

public class SetPhaseKillLeader : MonoBehaviour, ILaunchFromDialog {
    private void Start()
    {
        GameObject.Find(EscortAgroToSwamp.NewLeader).GetComponent<PeopleController>().NowDialogPhase = 5;
        GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 20;
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.KillLeader;
        // Saving comes after both dialog phases and the story phase are set.
        SaveGameManager.Instance.SaveGame("killLeader");
    }

    /// <summary>
    /// Следующее действие
    /// </summary>
    /// <returns>Имя класса действия</returns>
    public string NextAction()
    {
        return string.Empty;
    }
}
