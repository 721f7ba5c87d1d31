/*
 * Logs each scene's name to Google Analytics when it starts, keeps one session open across scenes
 * and app pauses, and forwards typed game events, with the last instance to wake reachable through
 * Instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnalyticsHelper : MyBehaviour {
    [SerializeField]
    private GoogleAnalyticsV4 googleAnalytics;

    public static AnalyticsHelper Instance { get; private set; }
    /// <summary>
    /// Static, so it survives scene loads and a later instance's Start does not restart a session
    /// that is already running.
    /// </summary>
    private static bool sessionStarted = false;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        googleAnalytics.LogScreen(SceneManager.GetActiveScene().name);
        if (!sessionStarted) {
            googleAnalytics.StartSession();
            sessionStarted = true;
        }
    }

    public void OnApplicationPause(bool pause) {
        if (pause) {
            googleAnalytics.StopSession();
            sessionStarted = false;
        } else {
            sessionStarted = true;
            googleAnalytics.StartSession();
        }
    }

    public void SendEvent(EventType type, string name, object value) {
        // Value is sent as text through ToString, so it must not be null.
        googleAnalytics.LogEvent(type.ToString(), name, value.ToString(), 0);
    }

    public enum EventType {
        Ads,
        BuyItem,
        Story
    }

    public enum EventNameAds {
        Bonuses,
        FreeExp,
        Mandatory
    }
}
