/*
 * Auto-aims the player at the nearest living NPC that is aggressive toward the player. A
 * once-per-second search picks a target only when none is held. It then starts a per-frame
 * coroutine that pitches the camera and yaws the body toward the target's AutoRotatePoint,
 * skipping frames while MoveControl reports manual rotation. The target is dropped when it dies or
 * leaves distanceToRotate, and the next search can pick a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NuclearSunset.Behaviour.Inventory;

public class RotateToEnemy : MyBehaviour 
{
    private const float checkInterval = 1f;

    public static RotateToEnemy Instance { get; private set; }

    [SerializeField] private float distanceToRotate;
    [SerializeField] private Transform camera;

    private NPCController targetEnemy;

    private void Start()
    {
        Instance = this;
        StartCoroutine(WaitEnemy());
    }

    private IEnumerator WaitEnemy()
    {
        while(true)
        {
            // Searching only without a target keeps a single RotatingToEnemy coroutine running at
            // a time.
            if (targetEnemy == null)
            {
                List<NPCController> enemies = new List<NPCController>(FindObjectsOfType<NPCController>());
                enemies = enemies.FindAll((enemy) => enemy.AgressiveToPlayer && enemy.Health > 0);
                enemies = enemies.FindAll((enemy) => Vector3.Distance(cacheTransform.position, enemy.cacheTransform.position) <= distanceToRotate);
                if (enemies.Count > 0)
                {
                    if (enemies.Count > 1)
                        enemies.Sort((enemy1, enemy2) => Vector3.Distance(enemy1.cacheTransform.position, cacheTransform.position).CompareTo(Vector3.Distance(enemy2.cacheTransform.position, cacheTransform.position)));
                    targetEnemy = enemies[0];
                    StartCoroutine(RotatingToEnemy());
                }
            }
            yield return new WaitForSeconds(checkInterval);
        }
    }

    private IEnumerator RotatingToEnemy()
    {
        while (targetEnemy != null)
        {
            if (targetEnemy.Health <= 0 || Vector3.Distance(targetEnemy.cacheTransform.position, cacheTransform.position) > distanceToRotate)
            {
                targetEnemy = null;
                break;
            }
            
            if (!MoveControl.Instance.NowRotating)
            {
                Vector3 centerPosition = targetEnemy.AutoRotatePoint.position;
                Quaternion newRotCamera = Quaternion.LookRotation(centerPosition - camera.position);
                Quaternion newRotCapsule = Quaternion.LookRotation(centerPosition - cacheTransform.position);

                // Only the camera's pitch and the body's yaw are taken from the look rotations;
                // their other Euler angles are kept.
                Vector3 cameraEuler = camera.rotation.eulerAngles;
                cameraEuler.x = newRotCamera.eulerAngles.x;
                camera.rotation = Quaternion.Euler(cameraEuler);

                Vector3 capsuleEuler = cacheTransform.rotation.eulerAngles;
                capsuleEuler.y = newRotCapsule.eulerAngles.y;
                cacheTransform.rotation = Quaternion.Euler(capsuleEuler);
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
