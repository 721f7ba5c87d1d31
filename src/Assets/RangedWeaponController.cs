/*
 * Drives one ranged weapon model. A shot request passes several guards and then rolls a break
 * chance. If the weapon holds, the shot spends ammo, plays the attack animators, launches a bullet
 * partway through the animation and then runs a cooldown. A broken weapon fires nothing; the next
 * request plays a fix animation and clears the break when it ends. shotingAnimationPlaying,
 * fixingBreak and a nonzero intervalTimer together block overlapping shots.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RangedWeaponController : MyBehaviour
{
    [SerializeField] private Transform startPivot;
    [SerializeField] private Transform bulletPrefab;

    [SerializeField, Header("Animations")] private float normalizedTimeToStartBullet;
    [SerializeField] private Animator animatorIdle;
    [SerializeField] private Animator[] animatorsAttack;

    [SerializeField] private Renderer arrowMeshRenderer;

    private bool shotingAnimationPlaying = false;

    private float intervalTimer;

    private bool weaponBroken = false;
    private bool fixingBreak = false;

    /// <summary>
    /// Runs each time the model is shown again, so flags from an interrupted shot or fix are reset.
    /// An unfixed break keeps its message.
    /// </summary>
    private void OnEnable()
    {
        if (GameUIManager.Instance != null) GameUIManager.Instance.SetBreakMessageVisible(weaponBroken);
        if (arrowMeshRenderer != null) arrowMeshRenderer.enabled = false;
        shotingAnimationPlaying = fixingBreak = false;
        intervalTimer = 0f;
        animatorIdle.enabled = true;
    }

    public void MakeShot()
    {
        // A nonzero intervalTimer means the cooldown coroutine is still counting.
        if (intervalTimer != 0f || shotingAnimationPlaying || fixingBreak || ItemsManager.Instance.GetCountAmmoOnBelt(WeaponController.Instance.AmmoID) == 0) return;
        if (weaponBroken)
        {
            StartCoroutine(WaitFix());
        }
        else if(!CheckBreak())
        {
            WeaponController.Instance.BreakWeapon();
            animatorIdle.enabled = false;
            shotingAnimationPlaying = true;
            ItemsManager.Instance.RemoveOneAmmo(WeaponController.Instance.AmmoID);
            for (int i = 0, imax = animatorsAttack.Length; i < imax; i++)
            {
                animatorsAttack[i].Play("Attack");
            }
            StartCoroutine(WaitLaunchBullet());
        }
    }

    private IEnumerator WaitLaunchBullet()
    {
        if(arrowMeshRenderer != null)
        {
            arrowMeshRenderer.enabled = true;
        }
        // Waiting one frame lets the animators enter Attack before its normalized time is read.
        yield return new WaitForEndOfFrame();
        
        while (animatorsAttack[0].GetCurrentAnimatorStateInfo(0).normalizedTime < normalizedTimeToStartBullet)
        {
            yield return new WaitForEndOfFrame();
        }
        LaunchBullet();
        while (animatorsAttack[0].GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return new WaitForEndOfFrame();
        }
        // The cooldown must start before the flag clears. The coroutine adds one frame's time
        // before yielding, so with Interval above zero, intervalTimer is already nonzero when
        // shotingAnimationPlaying drops.
        StartCoroutine(StartCheckInterval());
        animatorIdle.enabled = true;
        shotingAnimationPlaying = false;
    }

    private IEnumerator StartCheckInterval()
    {
        if (intervalTimer == 0f)
        {
            float currentInterval = WeaponController.Instance.Interval;
            while (intervalTimer < currentInterval)
            {
                intervalTimer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            intervalTimer = 0f;
        }
    }

    private void LaunchBullet()
    {
        if (arrowMeshRenderer != null)
        {
            arrowMeshRenderer.enabled = false;
        }

        AudioManager.Instance.PlaySFXClip(WeaponController.Instance.RandomAttackClip);

        // Spread shrinks as accuracy rises. A 10-degree DeviationAngle with Accuracy 70 gives at
        // most 3 degrees per axis, and Accuracy 100 fires straight.
        float maxDeviationAngle = WeaponController.Instance.DeviationAngle * ((100 - PlayerStats.Instance.Accuracy) / 100f);
        float angleHorizontal = UnityEngine.Random.Range(-maxDeviationAngle, maxDeviationAngle);
        float angleVertical = UnityEngine.Random.Range(-maxDeviationAngle, maxDeviationAngle);
        startPivot.localRotation = Quaternion.Euler(new Vector3(angleHorizontal, angleVertical, 0f));
        Transform bullet = Instantiate<Transform>(bulletPrefab);
        bullet.GetComponent<PlayerBullet>().Damage = WeaponController.Instance.Damage;
        bullet.position = startPivot.position;
        bullet.rotation = startPivot.rotation;
    }

    private bool CheckBreak()
    {
        // Break odds come from weapon state. State 1 gives chance 10, so a break (index 0) comes
        // up 1 time in 10. State 0.25 gives 3, so 1 in 3. State 0.1 or less always breaks, since
        // Random.Range(0, 1) and Random.Range(0, 0) both return 0.
        int chance = Mathf.CeilToInt(WeaponController.Instance.State * 10f);
        int index = UnityEngine.Random.Range(0, chance);

        weaponBroken = (index == 0) ? true : false;
        if (weaponBroken)
        {
            GameUIManager.Instance.SetBreakMessageVisible(true);
        }
        return weaponBroken;
    }

    private IEnumerator WaitFix()
    {
        if (!fixingBreak)
        {
            fixingBreak = true;
            animatorIdle.Play("Fix");
            yield return new WaitForEndOfFrame();
            // Waits until the idle animator leaves the Fix state, meaning the fix clip has
            // finished.
            int fixStateHash = Animator.StringToHash("Fix");
            while (animatorIdle.GetCurrentAnimatorStateInfo(0).shortNameHash == fixStateHash)
            {
                yield return new WaitForEndOfFrame();
            }
            GameUIManager.Instance.SetBreakMessageVisible(false);
            weaponBroken = false;
            fixingBreak = false;
        }
    }
}
