/*
 * A fired projectile that moves along its own forward axis every physics step. It destroys itself
 * after five seconds of accumulated frame time. On its first collision it spawns a hit effect,
 * damages the NPC if one was struck, and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerBullet : MyBehaviour
{
    private const float liveTime = 5f;

    public int Damage { get; set; }

    private bool wasCollided;

    private float speed = 40f;

    private void Start()
    {
        StartCoroutine(TimerToDestroy());
    }

    private void FixedUpdate()
    {
        BulletFly();
    }

    private void BulletFly()
    {
        // In FixedUpdate, Time.deltaTime is the fixed step, so at 40 units per second a 0.02 s
        // step moves the bullet 0.8 units. The transform moves first, and then the rigidbody is
        // sent to that spot.
        cacheTransform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
        cacheRigidbody.MovePosition(cacheTransform.position);
    }

    private IEnumerator TimerToDestroy()
    {
        float liveTimer = 0f;
        while (liveTimer < liveTime)
        {
            liveTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Destroy(cacheGameObject);
    }

    private void OnCollisionEnter(Collision other)
    {
        // Destroy only takes effect at the end of the frame. This flag stops a second contact in
        // the same frame from spawning another effect or dealing damage again.
        if (!wasCollided)
        {
            NPCController enemy = other.gameObject.GetComponent<NPCController>();

            HitObjectEffect effectBulletHit = Instantiate<HitObjectEffect>(WeaponController.Instance.HitEffectPrefab);

            if (enemy != null)
            {
                effectBulletHit.SetEffectData((int)HitObjectEffect.Type.Bullet, other.contacts[0].point, enemy.cacheTransform);
                enemy.HitDamage(GameManager.Instance.cacheTransform.parent, Damage);
            }
            else
            {
                effectBulletHit.SetEffectData((int)HitObjectEffect.Type.Weapon, other.contacts[0].point, other.transform);
            }

            Destroy(cacheGameObject);

            wasCollided = true;
        }
    }
}
