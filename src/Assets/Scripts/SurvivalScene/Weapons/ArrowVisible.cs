/*
 * Shows the arrow mesh only while the belt holds ammo of the current weapon's AmmoID, checked
 * every half second. OnLaunchArrow hides it at once and suspends the check until OnStartIdle
 * re-enables it.
 */
using System.Collections;
using UnityEngine;

public class ArrowVisible : MyBehaviour {
    bool endShoting;

    void OnEnable () {
        // Resets to true on enable so a launch cut short by disabling the object cannot leave the
        // arrow hidden.
        endShoting = true;
        StartCoroutine(CheckVisibleByAmmo());
    }

    void OnDisable () {
        Debug.Log("Stop");
        StopAllCoroutines();
    }

    public void OnStartIdle () {
        endShoting = true;
    }

    public void OnLaunchArrow () {
        endShoting = false;
        cacheRenderer.enabled = false;
    }

    IEnumerator CheckVisibleByAmmo () {
        while (true) {
            if (endShoting) {
                cacheRenderer.enabled = ItemsManager.Instance.GetCountAmmoOnBelt(WeaponController.Instance.AmmoID) > 0;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
