/*
 * Keeps up to maxNPCSpawned NPCs inside a circular zone whose diameter is the object's X scale.
 * While below the cap, it starts a delayed spawn. After 45 s that spawn samples a NavMesh point in
 * the circle at least 30 units from the player and has NPCSpawner create a random prefab there.
 * The new NPC is tagged with UniqueAreaIndex, and npc_CheckDead frees its slot on death. When the
 * story enters one of exclusionPhases, pending spawns stop and every NPC carrying this zone's
 * index is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SpawnZone : MyBehaviour {
    const float distanceToPlayerNoSpawn = 30;
    const int maxSamplesNoSpawn = 100;
    const float delayBetweenSpawn = 45;

    public int UniqueAreaIndex;
    /// <summary>
    /// Counts live NPCs from this zone; it is raised after each spawn, lowered by npc_CheckDead and
    /// reset in RemoveAllInThisArea.
    /// </summary>
    public int CountAlreadySpawned;

	[SerializeField] NPCController[] spawnedNPC;
    [SerializeField] int maxNPCSpawned;
    [SerializeField] StoryManager.StoryPhase[] exclusionPhases = new StoryManager.StoryPhase[0];

    bool timeBetweenSpawnIsPassed = true;
    Transform player;
    /// <summary>
    /// Spawns still waiting in their coroutine count toward the cap, so Update never starts more
    /// than the free slots.
    /// </summary>
    int countDelayedSpawned;

    void Start () {
        StoryManager.Instance.ChangedPhaseEvent.AddListener(OnChangedStoryPhase);
        player = GameManager.Instance.cacheTransform.parent;
        // The zone's mesh only marks its size; it is hidden in play.
        GetComponent<Renderer>().enabled = false;
        CheckRadius();
        CheckUnique();
        StartCoroutine(WaitAllSpawnedAndRemove());
    }

    void Update () {
        if (!InExclusion) {
            WaitSpawnNPC();
        }
    }

    IEnumerator WaitAllSpawnedAndRemove () {
        // Deferred to the end of the first frame so NPCs created earlier that frame are found by
        // the removal.
        yield return new WaitForEndOfFrame();

        if (InExclusion) {
            RemoveAllInThisArea();
        }
    }

    void CheckUnique () {
        List<SpawnZone> allSpawnZonesOnScene = new List<SpawnZone>(FindObjectsOfType<SpawnZone>());

        List<SpawnZone> sameIndexZones = allSpawnZonesOnScene.FindAll(nowZone => nowZone.UniqueAreaIndex == UniqueAreaIndex);

        if (sameIndexZones.Count > 1) {
            Debug.LogError("На данной сцене обнаружены зоны спавна с таким же индексом. Возможны проблемы с загрузкой НПС с файла сохраненения.");
        }
    }
    
    void CheckRadius () {
        Vector3 scale = cacheTransform.lossyScale;
        // Compares rounded values, so 10.4 and 9.6 both round to 10 and pass.
        if (Mathf.RoundToInt(scale.x) == Mathf.RoundToInt(scale.z)) {
            return;
        }

        Debug.LogError("Все значения скейла (x и z) зоны спавна " + cacheGameObject.name + " должны быть равны.");
    }

    void WaitSpawnNPC () {
        // For example, with a cap of 3, one alive and one pending gives 2 < 3, so another spawn
        // starts; on the next frame 3 is not below 3.
        if (CountAlreadySpawned + countDelayedSpawned < maxNPCSpawned) {
            SpawnNPCInRandomPoint();
        }
    }

    void SpawnNPCInRandomPoint () {
        StartCoroutine(CoroutineDelaySpawnNPC());
    }

    IEnumerator CoroutineDelaySpawnNPC () {
        countDelayedSpawned++;
        yield return new WaitForSeconds(delayBetweenSpawn);

        Vector3? newPos = newNPCPosition;
        // Retries once per frame until a valid point exists; the slot stays reserved meanwhile.
        while (newPos == null) {
            newPos = newNPCPosition;
            yield return new WaitForEndOfFrame();
        }
        countDelayedSpawned--;

        // Raised 1 unit above the sampled NavMesh point.
        newPos = new Vector3(((Vector3)newPos).x, ((Vector3)newPos).y + 1, ((Vector3)newPos).z);

        string newNPCName = spawnedNPC[UnityEngine.Random.Range(0, spawnedNPC.Length)].name;

        NPCSpawner.Instance.SpawnSingleCharacter(newNPCName, (Vector3)newPos, new Vector3(), null, new DateTime(), PeopleController.PeopleState.Idle, new Vector3(), new Quaternion(), 0, npc_CheckDead, UniqueAreaIndex, null,0,-1);

        CountAlreadySpawned++;
    }

    Vector3? newNPCPosition {
        get {
            Vector3? pos = RandomPosition;

            if (pos == null) {
                Debug.Log("NavMesh area не обнаружена.");
            } else {
                int samples = 0;
                // Resamples while the point is too close to the player, giving up after 100 tries.
                while(Vector3.Distance(player.position, (Vector3)pos) < distanceToPlayerNoSpawn) {
                    // Зона может целиком лежать ближе distanceToPlayerNoSpawn к игроку: в этом кадре точки нет, спавн попробует в следующем
                    if (++samples > maxSamplesNoSpawn) {
                        return null;
                    }
                    pos = RandomPosition;

                    if (pos == null) {
                        Debug.Log("NavMesh area не обнаружена.");
                        break;
                    }
                }
            }

            return pos;
        }
    }

    public Vector3? RandomPosition {
        get {
            // The circle's radius is half the X scale (scale 20 gives radius 10); the circle's y
            // becomes world z, and height stays at the zone's y.
            Vector3 randomPos = UnityEngine.Random.insideUnitCircle * (cacheTransform.lossyScale.x / 2);

            randomPos = new Vector3(randomPos.x + cacheTransform.position.x, cacheTransform.position.y, randomPos.y + cacheTransform.position.z);

            NavMeshHit hit;

            // An infinite search radius takes the nearest NavMesh point anywhere, which can lie
            // outside the circle.
            if (NavMesh.SamplePosition(randomPos, out hit, Mathf.Infinity, NavMesh.AllAreas)) {
                return hit.position;
            } 

            return null;
        }
    }

    public void npc_CheckDead (object sender, EventArgs e) {
        // Frees one slot for a future spawn.
        CountAlreadySpawned--;
    }

    bool InExclusion {
        get {
            foreach (StoryManager.StoryPhase phase in exclusionPhases) {
                if (phase == StoryManager.Instance.CurrentPhase) {
                    return true;
                }
            }

            return false;
        }
    }

    void OnChangedStoryPhase () {
        if (InExclusion) {
            RemoveAllInThisArea();
        }
    }

    void RemoveAllInThisArea () {
        // Stopping coroutines cancels pending spawns, which is why the pending counter is reset
        // too.
        StopAllCoroutines();
        List<NPCController> allNPCOnSceen = new List<NPCController>(FindObjectsOfType<NPCController>());

        NPCController[] findedInThisArea = allNPCOnSceen.FindAll(npc => npc.SpawnZoneIndex == UniqueAreaIndex).ToArray();

        CountAlreadySpawned = 0;
        countDelayedSpawned = 0;

        foreach (NPCController npc in findedInThisArea) {
            Destroy(npc.gameObject);
        }
    }
}
