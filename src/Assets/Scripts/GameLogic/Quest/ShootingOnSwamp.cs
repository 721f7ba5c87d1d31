/*
 * Drives the swamp encounter with the group listed in SpawnGroupOnSwampAndSetPhase.NpcNames. After
 * one frame, three coroutines run: one follows the first member on the minimap, one hooks the hit
 * event of every living member, and one kills members that reach their guard point. The encounter
 * ends through SetNewPhase when the player enters the trigger or a hooked member is hit.
 */
using System.Collections;
using UnityEngine;

public class ShootingOnSwamp : MyBehaviour
{
    private void Start()
    {
        StartCoroutine(SetTargetOnGroup());
        StartCoroutine(BindGroupHitHandler());
        StartCoroutine(WaitTargetConvergence());
    }

    private IEnumerator SetTargetOnGroup()
    {
        // Waits for the end of the frame so GameObject.Find runs after other scripts' Start calls
        // in this frame.
        yield return new WaitForEndOfFrame();

        var targetObject = GameObject.Find(SpawnGroupOnSwampAndSetPhase.NpcNames[0]);
        if (targetObject != null)
        {
            var target = targetObject.transform;
            // Runs until SetNewPhase calls StopAllCoroutines.
            while (true)
            {
                MinimapManager.Instance.SetNewTarget(target.position);
                yield return new WaitForSeconds(0.5f);
            }
        }
        else
        {
            // With no first member in the scene, the marker is set once, on this object's
            // position.
            MinimapManager.Instance.SetNewTarget(cacheTransform.position);
        }
    }

    private IEnumerator BindGroupHitHandler()
    {
        yield return new WaitForEndOfFrame();

        foreach (var nowMember in SpawnGroupOnSwampAndSetPhase.NpcNames)
        {
            var memberObject = GameObject.Find(nowMember);
            // Only members that are alive at this point are hooked.
            if (memberObject != null && memberObject.GetComponent<PeopleController>().Health > 0)
            {
                memberObject.GetComponent<PeopleController>().HitedDamage += OnHitDamage;
            }
        }
    }

    private IEnumerator WaitTargetConvergence()
    {
        yield return new WaitForEndOfFrame();

        var alivesMembers = new System.Collections.Generic.List<PeopleController>();
        foreach (var nowMember in SpawnGroupOnSwampAndSetPhase.NpcNames)
        {
            var memberObject = GameObject.Find(nowMember);
            if (memberObject != null && memberObject.GetComponent<PeopleController>().Health > 0)
            {
                alivesMembers.Add(memberObject.GetComponent<PeopleController>());
            }
        }

        while (alivesMembers.Count > 0)
        {
            foreach (var nowMember in alivesMembers)
            {
                if (nowMember.Health <= 0)
                {
                    // Removing an item inside a foreach would break the enumerator, so at most one
                    // dead member is dropped per frame and the rest are checked next frame.
                    alivesMembers.Remove(nowMember);
                    break;
                }

                // A member within 0.25 units of its guard point takes damage equal to its current
                // health. On the next pass its Health <= 0 check removes it.
                if (Vector3.Distance(nowMember.cacheTransform.position, nowMember.PointToGuardPosition.Value) <=
                    0.25f){
                    nowMember.HitDamage(null, nowMember.Health);}
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            SetNewPhase();
        }
    }

    private void OnHitDamage()
    {
        SetNewPhase();
    }

    private void SetNewPhase()
    {
        foreach (var nowMember in SpawnGroupOnSwampAndSetPhase.NpcNames)
        {
            var memberObject = GameObject.Find(nowMember);
            if (memberObject != null)
            {
                // Removing a handler that was never added has no effect, so dead or unhooked
                // members need no separate check.
                memberObject.GetComponent<PeopleController>().HitedDamage -= OnHitDamage;
            }
        }

        StopAllCoroutines();
        cacheGameObject.SetActive(false);
        StoryManager.Instance.CurrentPhase = StoryManager.StoryPhase.RetreatOnSwamp;
    }
}
