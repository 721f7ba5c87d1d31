/*
 * Runs a sleep that lasts sleepLength real seconds, timed with DateTime.Now, while the game is
 * frozen and a progress bar fills. When it ends, it advances game time by eight hours, refreshes
 * the sky, records the wake time and applies sleep effects. Entering the sleep zone offers the
 * button only when enough game hours have passed since the last sleep.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SleepManager : MyBehaviour {
    public static SleepManager Instance { get; private set; }

    [SerializeField] private float sleepLength;//in seconds
    [SerializeField] private GameObject sleepEffect;

    private bool isSleep;
    private DateTime startSleepTime;
    private DateTime endSleepTime;

    private DateTime lastSleepDate;

    private void Awake()
    {
        Instance = this;
    }

    public void StartSleep()
    {
        GameUIManager.Instance.SetSleepButtonVisible(false);

        isSleep = true;
        GameManager.Instance.FreezeGame = true;
        sleepEffect.SetActive(true);
        startSleepTime = DateTime.Now;
        endSleepTime = startSleepTime.AddSeconds(sleepLength);
    }

    private void Update()
    {
        DoSleep();
    }

    private void DoSleep()
    {
        if (isSleep)
        {
            if (DateTime.Now >= endSleepTime)
            {
                sleepEffect.SetActive(false);
                isSleep = false;
                GameManager.Instance.FreezeGame = false;

                GameTimeManager.Instance.GameTime = GameTimeManager.Instance.GameTime.AddHours(8);
                GameTimeManager.Instance.SetSkyboxAndColorByCurrentTimeOfDay();

                lastSleepDate = GameTimeManager.Instance.GameTime;
                // Health goes through the PlayerStats setter, so it is capped at 100: 70 + 50 ends
                // at 100.
                PlayerStats.Instance.Health += 50;
                PlayerStats.Instance.Agility /= 2f;
            }
            else
            {
                SetProgressBarValue();
            }
        }
    }

    private void SetProgressBarValue()
    {
        // This is the fraction of time left. With sleepLength 10 and 4 seconds remaining, val is
        // 0.4 and the fill is 0.6.
        double val = (endSleepTime - DateTime.Now).TotalSeconds / (endSleepTime - startSleepTime).TotalSeconds;
        sleepEffect.transform.Find("ProgressBar").GetComponent<Image>().fillAmount = 1f - (float)val;
    }

    private bool CapableSleep
    {
        // Before any sleep, lastSleepDate is the default DateTime, so the elapsed hours are large
        // and sleep is allowed.
        get { return (GameTimeManager.Instance.GameTime - lastSleepDate).TotalHours >= PlayerStats.Instance.MinGameHoursForSleep; }
    }

    public void EnterToSleepZone()
    {
        if (CapableSleep)
        {
            GameUIManager.Instance.SetSleepButtonVisible(true);
        }
        else
        {
            GameUIManager.Instance.SetUnaviableSleepTextVisible(true);
        }
    }

    public void ExitFromSleepZone()
    {
        GameUIManager.Instance.SetUnaviableSleepTextVisible(false);
        GameUIManager.Instance.SetSleepButtonVisible(false);
    }
}
