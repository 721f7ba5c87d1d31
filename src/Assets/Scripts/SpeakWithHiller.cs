/*
 * Sets dialog phases for the commandant (7), healer (1) and mechanic (3). It registers six items
 * with ItemsManager under the "l4_sawmill" location, then sets the story phase to
 * SpeakFirstWithHiller and saves.
 */
using UnityEngine;

public class SpeakWithHiller : MyBehaviour, ILaunchFromDialog
{
    /// <summary>
    /// Names repeat, so two of each item are placed; entry i pairs with mechanicCachesPos[i] and
    /// mechanicCachesRot[i].
    /// </summary>
    private string[] mechanicCachesNames =
    {
        "nouse_case_kit", "nouse_case_kit", "NouseCircuit", "NouseCircuit", "NouseEngine", "NouseEngine"
    };

    private Vector3[] mechanicCachesPos =
    {
        new Vector3(83.237f, 101.679f, 250.091f), new Vector3(177.148f, 99.647f, 69.528f), 
        new Vector3(154.662f, 101.907f, 161.102f), new Vector3(176.47f, 99.999f, 115.308f),
        new Vector3(84.505f, 100.139f, 133.406f), new Vector3(129.989f, 105.039f, 299.547f)
    };

    private Vector3[] mechanicCachesRot =
    {
        new Vector3(356f,73f,0f),
        new Vector3(357f,29f,268f),
        new Vector3(82f,48f,347f),
        new Vector3(358f,91f,1f),
        new Vector3(0f,41f,0f),
        new Vector3(0f,226f,0f)
    };

    // Start is called before the first frame update
    void Start()
    {
        GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 7;
        GameObject.Find("npc_people_healer").GetComponent<PeopleController>().NowDialogPhase = 1;
        GameObject.Find("npc_people_mechanic").GetComponent<PeopleController>().NowDialogPhase = 3;

        SpawnCachesOnSawmill();
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakFirstWithHiller;
		SaveGameManager.Instance.SaveGame("speakFirstWithHiller");
	}

    public void SpawnCachesOnSawmill()
    {
        for(int i = 0; i < mechanicCachesNames.Length; i++)
        {
            // The items go through ItemsManager with the "l4_sawmill" key instead of being
            // instantiated here.
            ItemsManager.Instance.AddItemToAnotherLocation(mechanicCachesNames[i], mechanicCachesPos[i], mechanicCachesRot[i], 1f, "l4_sawmill");
        }
    }

    public string NextAction()
    {
        return string.Empty;
    }
}
