/*
 * Holds the player's survival and progression numbers as a singleton assigned in Awake. Each frame
 * hunger ticks down over time, and once hunger reaches zero, health ticks down instead. Setters
 * clamp their values and push changes to GameUIManager. The Health setter also plays a hurt sound,
 * raises HealthChanged and opens the dead screen at zero. Accumulated scores roll over into
 * levels, and each level grants free points.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStats : MyBehaviour
{
    public delegate void SimpleDelegate();
    public event SimpleDelegate HealthChanged;

    public static readonly int[] CountOfScoresToUpLevel = { 10, 50, 100, 200 };
    public static readonly int CountFreeScoresForNewLevel = 10;

    public static PlayerStats Instance { get; private set; }

    [SerializeField, Header("Dynamics")] private float agilityForGameMinute;
    [SerializeField] private int minGameHoursForSleep;

    public float AgilityForGameMinute { get { return agilityForGameMinute; } }

    public int MinGameHoursForSleep { get { return minGameHoursForSleep; } }

    private const int countHealthFromStartLowHealthEffect = 20;
    private const float hungerDecreaseInterval = 15f;
    private const float hungerIntervalHealthDecrease = 15f;

    private int health;
    private int hunger;
    private float agility;
    private int interval;

    private int money;
    private int scoresToNextLevel;

    private int level;
    private int accuracy;
    private int freeScores;
    private List<int> levelsIncreasedFreeScoresForAds;

    private float hungerTimer = 0f;
    private float healthDecrease = 0f;

    private void Awake()
    {
        Instance = this;
    }


    private void Update()
    {
        HungerUpdate();
    }

    public void SetStartMoney(int value)
    {
        money = value;
    }

    private void HungerUpdate()
    {
        // Hunger drops by 1 every 15 seconds. The check runs before the increment, so the drop
        // lands on the first frame after 15 s have built up.
        if (hungerTimer >= hungerDecreaseInterval)
        {
            hungerTimer = 0f;
            Hunger--;
        }
        else
        {
            hungerTimer += Time.deltaTime;
        }

        // While starving, health drops by 1 every 15 seconds. The starvation timer resets whenever
        // hunger is above zero, so eating restarts the full wait.
        if (Hunger == 0)
        {
            if (healthDecrease >= hungerIntervalHealthDecrease)
            {
                healthDecrease = 0f;
                Health--;
            }
            else
            {
                healthDecrease += Time.deltaTime;
            }
        }
        else healthDecrease = 0f;
    }

    [SerializeField, Header("Audio clips")] private AudioClip[] clipsBlow;

    public int Health
    {
        get { return health; }
        set
        {
            // Only a decrease plays a random blow clip; raising or keeping health is silent.
            if (health > value)
            {
                AudioManager.Instance.PlaySFXClip(clipsBlow[Random.Range(0, clipsBlow.Length)]);
            }
            health = value;
            // Zero or below freezes the game and shows the dead screen. The clamp after this caps
            // anything over 100, so 80 + 50 becomes 100, and the bar receives health / 100.
            if (health <= 0)
            {
                health = 0;
                GameManager.Instance.FreezeGame = true;
                GameUIManager.Instance.DeadScreenVisible = true;
            }
            health = Mathf.Clamp(health, 0, 100);
            LowHealthEffect();
            GameUIManager.Instance.HealthLineValue = health / 100f;
            if (HealthChanged != null)
            {
                HealthChanged();
            }
        }
    }
    public int Hunger
    {
        get { return hunger; }
        set
        {
            hunger = Mathf.Clamp(value, 0, 100);
            GameUIManager.Instance.HungerIconVisible = hunger <= 10;
        }
    }

    public float Agility
    {
        get { return agility; }
        set
        {
            agility = Mathf.Clamp(value, 0, 100);
        }
    }

    private void LowHealthEffect()
    {
        // The blood overlay is on at 20 health or less.
        GameUIManager.Instance.BloodHitVisible = (health <= countHealthFromStartLowHealthEffect) ? true : false;
    }

    public void HitDamage(int countDamage)
    {
        float value = countDamage;
        // Protection is subtracted as a flat amount and floored at zero. For 30 damage,
        // ProtectionPercent 12 costs 18 health, while 35 costs none. The damage animation and
        // outfit wear still run either way.
        value = Mathf.Clamp(value - ItemsManager.Instance.ProtectionPercent, 0, float.PositiveInfinity);
        Health -= Mathf.RoundToInt(value);
        GameUIManager.Instance.ShowDamageAnimation();
        ItemsManager.Instance.TakeDamageOutfit();
    }
    public int Interval
    {
        get { return interval; }
        set { interval = Mathf.Clamp(value, 0, 100); }
    }

    public int Money
    {
        get { return money; }
        set
        {
            money = value;
            money = Mathf.Clamp(money, 0, 1000000);
        }
    }

    public int ScoresToNextLevel
    {
        get { return scoresToNextLevel; }
        set
        {
            // Example: at level 1 with 8 scores, setting 15 shows +7 and meets the need of 10. It
            // keeps 5, reaches level 2 and adds 10 free scores. Only one level is gained per set,
            // even if the leftover already exceeds the next need.
            int needScores = NeedScoresToUpLevel;
            GameUIManager.Instance.ShowAddedScoresMessage(value - scoresToNextLevel);
            if (value >= needScores)
            {
                scoresToNextLevel = value - needScores;
                GameUIManager.Instance.ShowNewLevelMessage();
                Level++;
                FreeScores += CountFreeScoresForNewLevel;
                GameUIManager.Instance.UpdateFreeExperience();
            }
            else
            {
                scoresToNextLevel = value;
            }
        }
    }

    public int NeedScoresToUpLevel
    {
        // Level is clamped to 1..4 before indexing. Level 0 therefore also needs 10, and every
        // level from 4 up needs 200.
        get { return CountOfScoresToUpLevel[Mathf.Clamp(Level, 1, CountOfScoresToUpLevel.Length) - 1]; }
    }

    public bool GetOnThisLevelIncreasedFreeScoresForAds
    {
        // This and SetIncreasedFreeScoresForAdsOnThisLevel use the list assigned through
        // LevelsIncreasedFreeScoresForAds, so that setter must run first.
        get { return levelsIncreasedFreeScoresForAds.Contains(Level); }
    }

    public void SetIncreasedFreeScoresForAdsOnThisLevel()
    {
        levelsIncreasedFreeScoresForAds.Add(Level);
    }

    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    public int Accuracy
    {
        get { return accuracy; }
        set { accuracy = value; }
    }

    public int FreeScores
    {
        get { return freeScores; }
        set { freeScores = value; }
    }

    public List<int> LevelsIncreasedFreeScoresForAds
    {
        get { return levelsIncreasedFreeScoresForAds; }
        set { levelsIncreasedFreeScoresForAds = value; }
    }
}
