/*
 * In the swamp scene, only sets a fixed minimap target. In the village scene, it starts two
 * coroutines that run after the first frame. The first targets the minimap at the object named
 * EscortAgroToSwamp.NewLeader and sets dialog phase 1 on each SpawnAgroForSwamp.NpcNames member it
 * finds. The second checks every half second, while the story phase stays
 * WaitSpawnGuardForKillAgro, whether the player is near that leader. Once the player is close
 * enough, it spawns two guards, switches the phase to ProtectedAgroOnSwamp and deactivates this
 * object.
 */
using System.Collections;
using UnityEngine;

public class WaitSpawnGuardForKillAgro : MyBehaviour
{
    #region Числа

    private readonly Vector3 targetSwamp = new Vector3(121.97f, 102.73f, 75.99f);

    private readonly float distToSpawn = 20;
    private readonly Vector3[] positions = {
        new Vector3(50.76f, 51.78f, 395.71f),
        new Vector3(47.2f, 52.01f, 394.08f)
    };

    #endregion

    public static readonly string[] GuardNames =
    {
        "npc_people_guard_agro_1",
        "npc_people_guard_agro_2",
    };

    #region Unity Functions

    private void Start()
    {
        switch (Application.loadedLevelName)
        {
            case "l1_vilage":
                StartCoroutine(SetTargetAndDialogByComendant());
                StartCoroutine(WaitSpawn());
                break;
            case "l3_swamp":
                MinimapManager.Instance.SetNewTarget(targetSwamp);
                break;
        }

    }

    #endregion

    #region Корутины

    private IEnumerator SetTargetAndDialogByComendant()
    {
        yield return new WaitForEndOfFrame();
        MinimapManager.Instance.SetNewTarget(GameObject.Find(EscortAgroToSwamp.NewLeader).transform.position);
        foreach (var member in SpawnAgroForSwamp.NpcNames)
        {
            var npcObject = GameObject.Find(member);
            if (npcObject != null) npcObject.GetComponent<PeopleController>().NowDialogPhase = 1;
        }
    }

    private IEnumerator WaitSpawn()
    {
        yield return new WaitForEndOfFrame();

        var newLeaderTransform = GameObject.Find(EscortAgroToSwamp.NewLeader).transform;
        // The player's position is read from the parent of the GameManager's transform.
        var playerTransform = GameManager.Instance.cacheTransform.parent;

        // If another part of the game changes the phase first, the loop ends without spawning any
        // guards.
        while (StoryManager.Instance.CurrentPhase == StoryManager.StoryPhase.WaitSpawnGuardForKillAgro)
        {
            // For example, at a distance of 19.5 the guards spawn. At 20.1 the check repeats half
            // a second later.
            if (Vector3.Distance(playerTransform.position, newLeaderTransform.position) <= distToSpawn)
            {
                SpawnGuards();
                break;
            }
            
            yield return new WaitForSeconds(0.5f);
        }


    }

    #endregion

    private void SpawnGuards()
    {
        // Picks one random agro member; Random.Range with integers excludes the upper bound, so
        // every index is valid.
        var npcObject =
            GameObject.Find(
                    SpawnAgroForSwamp.NpcNames[Random.Range(0, SpawnAgroForSwamp.NpcNames.Length)]);
        // If the chosen member isn't in the scene, the guards guard the leader's position instead.
        var guardTargetPos = (npcObject != null ? npcObject : GameObject.Find(EscortAgroToSwamp.NewLeader)).transform.position; 
        // Indexes positions in parallel with GuardNames; both hold two entries.
        var j = 0;

        foreach (var member in GuardNames)
        {
            NPCSpawner.Instance.SpawnSingleCharacter(member, positions[j], Vector3.zero,
                null, new System.DateTime(), PeopleController.PeopleState.Guarding, guardTargetPos,
                Quaternion.Euler(Vector3.zero));
            j++;
        }

        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.ProtectedAgroOnSwamp;
        cacheGameObject.SetActive(false);
    }
}
