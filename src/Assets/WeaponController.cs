/*
 * A singleton that shows the selected weapon and carries out attacks. Each weapon model is a child
 * of WeaponCamera named by its item ID. Selecting an item hides every child, shows the matching
 * one and refreshes the state bar and ammo counter. Melee attacks raycast here, while ranged ones
 * go to the RangedWeaponController on the shown model, which reads the item's stats through the
 * properties at the end. Melee hits and ranged shots that fire wear the item's State down.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using NuclearSunset.Behaviour.Inventory.Types;
using NuclearSunset.Behaviour.Inventory;
using Random = UnityEngine.Random;

public class WeaponController : MyBehaviour
{
    private const float distMeleeWeapon = 1.5f;
    private const float timeBetweenAttackAndHit = 0.05f;

    public static WeaponController Instance { get; private set; }

    public Transform WeaponCamera;
    [SerializeField]
    private HitObjectEffect hitEffectPrefab;

    [SerializeField, Header("Audio clips (melee)")] 
    private AudioClip[] clipsSwing;
    [SerializeField]
    private AudioClip[] audioClipsHit;

    private GameObject visibleWeapon;
    private Item switchedItem;

    private int layerMask;
    private float timeNextAttack;

    private void Awake()
    {
        Instance = this;
        HideAllWeapons();
    }

    private void Start()
    {
        layerMask = LayerMask.GetMask("Default", "Cave", "NPC");
    }

    public HitObjectEffect HitEffectPrefab { get { return hitEffectPrefab; } }

    public void HideAllWeapons()
    {
        for (int i = 0; i < WeaponCamera.childCount; i++)
        {
            WeaponCamera.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void SetActiveWeaponMesh(Item nowItem)
    {
        HideAllWeapons();
        GameUIManager.Instance.SetBreakMessageVisible(false);
        switchedItem = nowItem;
        if (nowItem != null)
        {
            // Find looks the child up by name, so the item's ID must match a child of
            // WeaponCamera.
            visibleWeapon = WeaponCamera.Find(nowItem.ID).gameObject;
            GameUIManager.Instance.WeaponStateValue = nowItem.State;
            visibleWeapon.SetActive(true);
        }
        UpdateAmmoCounter();
    }

    public void HideWeapon(Item hided)
    {
        if (hided == switchedItem)
        {
            HideAllWeapons();
            switchedItem = null;
        }
        GameUIManager.Instance.SetBreakMessageVisible(false);
        UpdateAmmoCounter();
    }

    public bool CapableChangeSlot
    {
        get { return ItemsManager.Instance.ItemsInInventory.ItemInSlot1 != null && ItemsManager.Instance.ItemsInInventory.ItemInSlot2 != null; }
    }

    public void ChangeSlot()
    {
        if (CapableChangeSlot)
        {
            // Switching needs both slots filled. Slot 1's item switches to slot 2, and nothing
            // selected or any other item switches to slot 1.
            if (switchedItem == null) SetActiveWeaponMesh(ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>());
            else if(switchedItem == ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>())
            {
                SetActiveWeaponMesh(ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>());
            }
            else
            {
                SetActiveWeaponMesh(ItemsManager.Instance.ItemsInInventory.ItemInSlot1.GetComponent<Item>());
            }
        }
    }

    public void SetSlot(int index)
    {
        GameObject itemOnSlot = null;
        // Any index other than 1 or 2 leaves itemOnSlot null, so the weapon stays as it is while
        // slot buttons still refresh.
        switch (index)
        {
            case 1:
                itemOnSlot = ItemsManager.Instance.ItemsInInventory.ItemInSlot1;
                break;
            case 2:
                itemOnSlot = ItemsManager.Instance.ItemsInInventory.ItemInSlot2;
                break;
        }
        if (itemOnSlot != null)
        {
            SetActiveWeaponMesh(itemOnSlot.GetComponent<Item>());
        }
        GameUIManager.Instance.UpdateSlotButtonVisible();
    }

    public void ActionAttack()
    {
        if (!GameManager.Instance.FreezeGame && visibleWeapon != null && switchedItem != null)
        {
            if (switchedItem is Melee)
            {
                MeleeAttack();
            }
            else
            {
                WeaponCamera.Find(switchedItem.ID).GetComponent<RangedWeaponController>().MakeShot();
            }
        }
    }

    public void BreakWeapon()
    {
        // Each call removes 0.005 to 0.01 of State, so a weapon at 1 lasts about 100 to 200 uses
        // before reaching zero.
        switchedItem.State -= Random.Range(0.005f, 0.01f);
    }

    public int CurrentSlot
    {
        get
        {
            int result = 1;
            // Returns 2 only when the selected item is slot 2's item, and 1 otherwise, including
            // when nothing is selected.
            if (ItemsManager.Instance.ItemsInInventory.ItemInSlot2 != null && switchedItem == ItemsManager.Instance.ItemsInInventory.ItemInSlot2.GetComponent<Item>()) result = 2;
            return result;
        }
    }

    private IEnumerator TimerNextAttack()
    {
        float weaponInterval = (switchedItem as Weapon).Interval;
        // The cooldown grows as the player's Interval stat falls. A 1-second weapon with Interval
        // 40 waits 1 + 1 × 0.5 × 0.6 = 1.3 s, and Interval 100 waits exactly 1 s.
        timeNextAttack = weaponInterval + weaponInterval * 0.5f*((100 - PlayerStats.Instance.Interval) / 100f);
        while (timeNextAttack > 0f)
        {
            timeNextAttack -= Time.deltaTime;
            yield return null;
        }
        // Zero is the ready value MeleeAttack tests, so the timer is snapped to it after
        // overshooting below zero.
        timeNextAttack = 0f;
    }

    private void MeleeAttack()
    {
        if (timeNextAttack == 0f)
        {
            // Stops every coroutine on this behaviour, including a hit sound still pending from an
            // earlier swing.
            StopAllCoroutines();
            StartCoroutine(TimerNextAttack());
            visibleWeapon.GetComponent<Animator>().Play("Attack");
            AudioManager.Instance.PlaySFXClip(clipsSwing[Random.Range(0, clipsSwing.Length)]);
        }
        else return;
        // The swing, sound and cooldown happen even on a miss. Only a hit within 1.5 units on
        // Default, Cave or NPC deals damage and wears the weapon.
        Ray attackRay = WeaponCamera.GetComponentInChildren<Camera>().ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
        RaycastHit hit;
        if (Physics.Raycast(attackRay, out hit, distMeleeWeapon, layerMask))
        {
            StartCoroutine(CoroutineSoundMeleeHit());
            Transform enemy = hit.transform;

            HitObjectEffect effectMeleeHit = Instantiate<HitObjectEffect>(HitEffectPrefab);

            if (enemy.GetComponent<NPCController>() != null)
            {
                // Damage scales with condition: 20 base damage at State 0.75 rounds to 15.
                enemy.GetComponent<NPCController>().HitDamage(cacheTransform.parent, Mathf.RoundToInt((switchedItem as Weapon).Damage * switchedItem.State));

                effectMeleeHit.SetEffectData((int)HitObjectEffect.Type.Bullet, hit.point, enemy);
            }
            else
            {
                effectMeleeHit.SetEffectData((int)HitObjectEffect.Type.Weapon, hit.point, enemy);
            }
            BreakWeapon();
            GameUIManager.Instance.WeaponStateValue = switchedItem.State;
        }
    }

    private IEnumerator CoroutineSoundMeleeHit()
    {
        yield return new WaitForSeconds(timeBetweenAttackAndHit);
        AudioManager.Instance.PlaySFXClip(audioClipsHit[Random.Range(0, audioClipsHit.Length)]);
    }

    /// <summary>
    /// These read the selected item through as-casts, so they hold only while an item of the
    /// matching type is selected. Otherwise the cast yields null and the access throws.
    /// </summary>
    public float DeviationAngle{ get { return (switchedItem as Ranged).Accuracy; } }
    public float Interval { get { return (switchedItem as Weapon).Interval; } }

    public void UpdateAmmoCounter()
    {
        string ammoID = null;
        if (switchedItem != null)
        {
            if(switchedItem is Ranged)
            {
                ammoID = AmmoID;
            }
        }
        // A null ammo ID is passed when nothing is selected or the item is not ranged.
        GameUIManager.Instance.UpdateCountAmmo(ammoID);
    }

    public string AmmoID { get { return (switchedItem as Ranged).Ammo; } }
    public float State { get { return switchedItem.State; } }
    public int Damage { get { return (switchedItem as Weapon).Damage; } }
    public AudioClip RandomAttackClip { get { return (switchedItem as Ranged).GetRandomClip(); } }
}
