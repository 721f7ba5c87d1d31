/*
 * Places the survivors named in JumpToVilageAfterKillMonsters.AlivedNames as guards at fixed spots
 * and sets the story phase. On the first Update it gives the comendant dialog phase 5, saves the
 * game and hides this object.
 */
using System;
using UnityEngine;

public class SpawnGroupFromForestAfterVilage : MyBehaviour
{
    private bool comandantSetPhase;

    private void Start()
    {
        var groupPosition = new Vector3[]
        {
            new Vector3(53.8f, 51.078f, 230.45f),
            new Vector3(55.46f, 51.078f, 232.96f),
            new Vector3(58.27f, 51.078f, 233.77f)      
        };

        var groupRotationVectors = new Vector3[]
        {
            new Vector3(0, 166, 0),
            new Vector3(0, 137, 0),
            new Vector3(0, 190, 0)
        };

        // Positions and rotations are read at the same index, so AlivedNames must hold at most
        // three names.
        for (int i = 0; i < JumpToVilageAfterKillMonsters.AlivedNames.Length; i++)
        {
            NPCSpawner.Instance.SpawnSingleCharacter(JumpToVilageAfterKillMonsters.AlivedNames[i], groupPosition[i], Vector3.zero, null, new DateTime(), PeopleController.PeopleState.Guarding,
                    groupPosition[i], Quaternion.Euler(groupRotationVectors[i]), 3);
        }

        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.SpeakWithCommendantAfterKillMonsters;
    }

    private void Update()
    {
        // The flag limits this block to one pass, and the object is hidden at the end of that
        // pass.
        if (comandantSetPhase == false)
        {
            GameObject.Find("npc_people_comendant").GetComponent<PeopleController>().NowDialogPhase = 5;
            comandantSetPhase = true;
            SaveGameManager.Instance.SaveGame("speakWithCommendantAfterKillMonsters");
            cacheGameObject.SetActive(false);
        }
    }
}
