/*
 * Sets the story phase to DialogWithComendant and hands nine items to
 * ItemsManager.AddToDropedShowOnScene. It sets the trader's dialog phase to 3 and spawns the
 * commandant guarding a fixed point. The commandant spawns last, so it is not looked up by name
 * earlier in this script.
 */
using UnityEngine;

public class TraderToComandant : MyBehaviour, ILaunchFromDialog
{
	/// <summary>
	/// Five photos and four books; entry i pairs with cacheItemsPos[i] and cacheItemsRot[i], so all
	/// three arrays must stay nine long.
	/// </summary>
	private string[] cacheItemsNames =
	{
		"NousePhoto","NousePhoto","NousePhoto","NousePhoto","NousePhoto",
		"NouseBook","NouseBook","NouseBook","NouseBook"
	};

	private Vector3[] cacheItemsPos =
	{
		new Vector3(226.054f,51.893f,265.172f),
		new Vector3(185.479f,52.276f,331.992f),
		new Vector3(39.469f,52.599f,176.413f),
		new Vector3(98.875f,52.09774f,179.081f),
		new Vector3(69.666f,50.966f,316.282f),
		new Vector3(220.56f,50.311f,176.34f),
		new Vector3(181.527f,50.698f,186.49f),
		new Vector3(181.527f,50.698f,186.49f),
		new Vector3(98.805f,50.00916f,382.437f)
	};

	private Vector3[] cacheItemsRot =
	{
		new Vector3(90f,254f,0f),
		new Vector3(90f,180f,0f),
		new Vector3(90f,269f,0f),
		new Vector3(90f,90f,0f),
		new Vector3(0f,90f,70f),
		new Vector3(0f,0f,304f),
		new Vector3(282f,62f,0f),
		new Vector3(282f,62f,0f),
		new Vector3(0f,16f,0f)
	};
	

    void Start()
    {
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.DialogWithComendant;
		SpawnTraderCaches();
        GameObject.Find("npc_people_trader").GetComponent<PeopleController>().NowDialogPhase = 3;

		// The commandant spawns with zero rotation; a yaw of 20 degrees is passed only as its
		// guard rotation.
		NPCSpawner.Instance.SpawnSingleCharacter("npc_people_comendant", new Vector3(161.608f, 51.472f, 231.595f), Vector3.zero, null, new System.DateTime(), PeopleController.PeopleState.Guarding, new Vector3(161.608f, 51.472f, 231.595f), Quaternion.Euler(new Vector3(0, 20, 0)), 3);
    }

	private void SpawnTraderCaches()
	{
		for (int i = 0; i < cacheItemsNames.Length; i++)
		{
            // Each prefab is loaded from Resources/Items by name and passed with scale argument 1
            // and a false flag.
            ItemsManager.Instance.AddToDropedShowOnScene(Resources.Load<GameObject>("Items/" + cacheItemsNames[i]), 1f, cacheItemsPos[i], cacheItemsRot[i], false);
        }
	}


	public string NextAction()
    {
        return string.Empty;
    }
}
