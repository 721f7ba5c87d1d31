/*
 * A projectile that eases toward a fixed BulletTarget point each physics step. It is destroyed
 * after liveTime seconds or on its first collision, damaging the player or the NPC it hit.
 */
using UnityEngine;
using System.Collections;

public class SniperBullet : MyBehaviour {
    [HideInInspector]public Vector3 BulletTarget;
    [HideInInspector]public int Damage;

    [SerializeField] float speed;
    [SerializeField] float liveTime;

	void Start () {
        StartCoroutine(TimerToDestroy());
	}

    void FixedUpdate () {
        BulletFly();
    }

    IEnumerator TimerToDestroy () {
        float liveTimer = 0;

        while (liveTimer < liveTime) {
            liveTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        Destroy(cacheGameObject);
    }

    void BulletFly () {
        // Covers a fixed fraction of the remaining gap each step, so it slows near the target;
        // with speed 10 and a 0.02 s step it moves 20% of the gap.
        cacheTransform.position = Vector3.Lerp(cacheTransform.position, BulletTarget, Time.deltaTime*speed);
    }

    void OnCollisionEnter (Collision other) {
        if (other.collider.CompareTag("Player")) {
            PlayerStats.Instance.HitDamage(Damage);
        }else {
            // Searches parents, so a hit on a child collider of an NPC still counts.
            NPCController npc = other.collider.GetComponentInParent<NPCController>();

            if (npc != null) {
                // Passes null as the attacker.
                npc.HitDamage(null, Damage);
            }
        }

        Destroy(cacheGameObject);
    }
}
