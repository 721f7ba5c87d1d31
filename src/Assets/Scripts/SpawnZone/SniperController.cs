/*
 * A stationary shooter. Outside the story phases listed in nonAgresivePhases, it picks a random
 * target among the player and the named PeopleController NPCs within distanceToAttack. It then
 * turns toward the target around Y and fires when the target is inside the attack cone and the
 * interval has passed. A half-second coroutine keeps enemyIsNear current, so Update does nothing
 * while nobody is in range. Firing starts the interval timer, plays the throw animation, and
 * spawns a SniperBullet once the animation reaches timeStartThrowInAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SniperController : MyBehaviour {
    [SerializeField] SniperBullet bulletPrefab;

    [Header("Settings")]
    [SerializeField] string[] enemiesNames;
    [SerializeField] StoryManager.StoryPhase[] nonAgresivePhases;
    [SerializeField] float distanceToAttack;
    [SerializeField] float rotationSpeed;
    [SerializeField] float attackAngle;
    [SerializeField] float attackInterval;
    [SerializeField] float scatterAngle;
    [SerializeField] float timeStartThrowInAnimation;
    [SerializeField] Transform bullerStartPoint;
    [SerializeField] int damageFrom;
    [SerializeField] int damageTo;

    bool enemyIsNear;
    Transform target;
    Transform playerTransform;

    /// <summary>
    /// True means ready to fire; CheckInterval clears it for attackInterval seconds.
    /// </summary>
    bool intervalBetweenAttackChecked = true;
	
    void Start () {
        // The player is taken as the parent of the GameManager's transform.
        playerTransform = GameManager.Instance.cacheTransform.parent;
        StartCoroutine(CheckNearEnemy());
    }

	void Update () {
        if (IsCapableAttack()) {
            CheckTarget();
            DoAttack();
        }
    }

    IEnumerator CheckNearEnemy () {
        while (true) {
            // A player in range short-circuits the NPC scan for that tick.
            if (Vector3.Distance(playerTransform.position, cacheTransform.position) <= distanceToAttack) {
                enemyIsNear = true;
                yield return new WaitForSeconds(0.5f);
                continue;
            }

            PeopleController[] peoplesOnScene = FindObjectsOfType<PeopleController>();

            // Scans every PeopleController in the scene every half second, matching by exact
            // GameObject name.
            List<PeopleController> nearestEnemies = new List<PeopleController>(peoplesOnScene).FindAll(people => InEnemiesList(people) && Vector3.Distance(people.cacheTransform.position, cacheTransform.position) <= distanceToAttack);

            // Dead NPCs count here but are excluded in RandomTarget, which then returns null and
            // clears enemyIsNear until the next scan.
            enemyIsNear = nearestEnemies.Count == 0 ? false : true;

            yield return new WaitForSeconds(0.5f);
        }
    }

    bool InEnemiesList (PeopleController npc) {
        foreach (string enemyName in enemiesNames) {
            if (npc.name == enemyName) {
                return true;
            }
        }

        return false;
    }

    bool IsCapableAttack () {
        bool nowPhaseAgresive = true;

        foreach (StoryManager.StoryPhase phase in nonAgresivePhases) {
            if (phase == StoryManager.Instance.CurrentPhase) {
                nowPhaseAgresive = false;
                break;
            }
        }

        return nowPhaseAgresive && enemyIsNear;
    }

    void CheckTarget () {
        if (target == null) {
            target = RandomTarget();
            return;
        }

        // The target is replaced when it leaves range or when it is an NPC with no health left.
        if (Vector3.Distance(target.position, cacheTransform.position) > distanceToAttack) {
            target = RandomTarget();
            return; 
        }

        if (target.GetComponent<NPCController>() != null && target.GetComponent<NPCController>().Health <= 0) {
            target = RandomTarget();
            return;
        }
    }

    Transform RandomTarget () {
        List<Transform> targetNears = new List<Transform>();

        if (Vector3.Distance(playerTransform.position, cacheTransform.position) <= distanceToAttack) {
            targetNears.Add(playerTransform);
        }

        PeopleController[] peoplesOnScene = FindObjectsOfType<PeopleController>();

        List<PeopleController> nearestEnemies = new List<PeopleController>(peoplesOnScene).FindAll(people => InEnemiesList(people) && Vector3.Distance(people.cacheTransform.position, cacheTransform.position) <= distanceToAttack && people.Health > 0);

        foreach (PeopleController npc in nearestEnemies) {
            targetNears.Add(npc.cacheTransform);
        }

        if (targetNears.Count == 0) {
            enemyIsNear = false;
            return null;
        }

        // Every candidate is equally likely; with the player and two NPCs in range, each has a 1
        // in 3 chance.
        return targetNears[UnityEngine.Random.Range(0, targetNears.Count)];
    }

    void DoAttack () {
        if (target != null && IsCapableAttack()) {

            // Slerps toward the target, then keeps only the yaw so the shooter never tilts.
            Quaternion newRotation = Quaternion.Slerp(cacheTransform.rotation, Quaternion.LookRotation(target.position - cacheTransform.position), Time.deltaTime * rotationSpeed);

            Vector3 ang = new Vector3(0, newRotation.eulerAngles.y, 0);

            cacheTransform.rotation = Quaternion.Euler(ang);

            if (intervalBetweenAttackChecked && TargetInLookArea()) {
                ThrowBullet();
            }
        }
    }

    void ThrowBullet () {
        StartCoroutine(CheckInterval());
        cacheAnimator.Play("ThrowBullet");
        StartCoroutine(WaitStartThrow());
    } 

    bool TargetInLookArea () {
        if (target == null) {
            return false;
        }

        // DeltaAngle gives the signed shortest difference in the range -180 to 180; with
        // attackAngle 30, firing happens within 15 degrees either side.
        float ang = Mathf.DeltaAngle(Quaternion.LookRotation(target.position - cacheTransform.position).eulerAngles.y, cacheTransform.rotation.eulerAngles.y);

        return Mathf.Abs(ang) <= attackAngle*0.5f;
    }

    IEnumerator CheckInterval () {
        if (intervalBetweenAttackChecked) {
            intervalBetweenAttackChecked = false;
            // Counts down by deltaTime once per frame, so the wait follows scaled time.
            float intervalTimer = attackInterval;

            while (intervalTimer > 0) {
                intervalTimer -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            intervalBetweenAttackChecked = true;
        }   
    }

    IEnumerator WaitStartThrow () {
        // Waits one frame so the animator has entered ThrowBullet before normalizedTime is read.
        yield return new WaitForEndOfFrame();

        // normalizedTime is the fraction of the clip played; for example, 0.4 waits until 40% of
        // the throw.
        while (cacheAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < timeStartThrowInAnimation) {
            yield return new WaitForEndOfFrame();
        }

        // Aims at the target's position at spawn time; if the target was lost meanwhile, no bullet
        // is created.
        if (target != null) {
            SniperBullet newBullet = Instantiate(bulletPrefab);
            newBullet.cacheTransform.position = bullerStartPoint.position;
            newBullet.cacheTransform.rotation = Quaternion.LookRotation(target.position - newBullet.cacheTransform.position);
            newBullet.BulletTarget = target.position;
            // Adds a random yaw within half of scatterAngle either side; with scatterAngle 10 that
            // is -5 to 5 degrees.
            newBullet.cacheTransform.Rotate(Vector3.up*Random.Range(-scatterAngle*0.5f, scatterAngle*0.5f));
            // Adds 1 because the integer Random.Range excludes its maximum, making damageTo
            // reachable.
            newBullet.Damage = Random.Range(damageFrom, damageTo+1);
        }
    }
}
