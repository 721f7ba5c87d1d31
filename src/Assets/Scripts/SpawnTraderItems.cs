/*
 * Sets the FindingTraderItems story phase and instantiates each item listed in FindingTraderItems
 * under the "ItemsCollection" object. It sets the trader's dialog phase to 1 and saves. The
 * component then removes itself on its first Update.
 */
using UnityEngine;

public class SpawnTraderItems : MyBehaviour, ILaunchFromDialog
{
    void Start()
    {
		StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.FindingTraderItems;
        SpawnItems();
        GameObject.Find(FindingTraderItems.NpcTraderName).GetComponent<PeopleController>().NowDialogPhase = 1;

        SaveGameManager.Instance.SaveGame("findingTraderItems");
	}

    private void SpawnItems()
    {
        for(int i = 0; i < FindingTraderItems.ItemsNames.Length; i++)
        {
            // ItemsNames, ItemsPos and ItemsRot are matched by index, so ItemsPos and ItemsRot
            // must be at least as long as ItemsNames.
            SpawnOnceItem(FindingTraderItems.ItemsNames[i], FindingTraderItems.ItemsPos[i], FindingTraderItems.ItemsRot[i]);
        }
    }

    private void SpawnOnceItem(string name, UnityEngine.Vector3 pos, UnityEngine.Vector3 rot)
    {
        // The prefab is loaded from Resources/Items by item name, and the clone is renamed to that
        // name so it can be found by it.
        Transform itemTransform = Instantiate(Resources.Load<Transform>("Items/" + name));
        itemTransform.SetParent(GameObject.Find("ItemsCollection").transform);
        itemTransform.position = pos;
        itemTransform.rotation = Quaternion.Euler(rot);
        itemTransform.name = name;
    }

    public string NextAction()
    {
        return string.Empty;
    }

    // Update is called once per frame
    void Update()
    {
        // Start runs before the first Update, so the component is removed only after the items are
        // spawned.
        Destroy(this);
    }
}
