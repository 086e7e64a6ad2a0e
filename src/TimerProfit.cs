/*
 * Shows a countdown to the next fixed profit as text and a fill bar. The remaining seconds come
 * from PlayerDataManager's timer, and a repeating invoke removes one each second. When the count
 * reaches zero, the display resets and a new countdown is read. Pause and resume subtract the
 * wall-clock time spent away, so the count does not stall while the app is in the background.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimerProfit : MonoBehaviour {
    public Image Progress;
    public Text time;

    private bool isTimerRunning;

    /* Fields for timer handling. */
    private float remainTime;

    /* Date that the app paused */
    private DateTime TimePause;

    void Start () {
        this.StartTimer ();
    }

    private void StartTimer () {
            showTimer(PlayerDataManager.Instance.Timer.GetRemainTimeToProfit());
    }

    /// <summary>
    /// Shows 0 seconds and a full bar, cancels the ticks, then starts over with the remaining time
    /// reported at that moment.
    /// </summary>
    private void StopCount () {
        isTimerRunning = false;
        time.GetComponent<Text>().text = LanguageManager.Get("MENU_MISSIONTIME_SECONDS", 0);
        Progress.fillAmount = 1;
        CancelInvoke("UpdateDisplay");
        StartTimer ();
    }

    void UpdateDisplay () {

        if (isTimerRunning) {

            remainTime--;

            if (remainTime <= 0)	//if we have finished the timer
            {
                this.StopCount ();
            }
            else				//otherwise continue with it!
            {
                DisplayTime();
            }
        }
    }


    void DisplayTime () {
        // Both values round up. 3700 s gives ceil(61.7) = 62 minutes, which is over 60, so
        // ceil(62/60) = 2 hours are shown; 90 s shows 2 minutes; 60 s or less shows seconds.
        float minutes = Mathf.CeilToInt(remainTime / 60);
        float hours = Mathf.CeilToInt(minutes / 60);

        if (minutes > 60)
        {
            time.GetComponent<Text>().text = hours != 1?LanguageManager.Get("MENU_MISSIONTIME_HOURS", hours):LanguageManager.Get("MENU_MISSIONTIME_HOUR");
        }else if (remainTime > 60)
        {
            time.GetComponent<Text>().text = minutes != 1 ? LanguageManager.Get("MENU_MISSIONTIME_MINUTES", minutes) : LanguageManager.Get("MENU_MISSIONTIME_MINUTE");
        }else
        {
            time.GetComponent<Text>().text = remainTime != 1?LanguageManager.Get("MENU_MISSIONTIME_SECONDS", remainTime):LanguageManager.Get("MENU_MISSIONTIME_SECOND");
        }
        // Fraction of the configured period already elapsed, e.g. 150 s left of 600 fills 0.75.
        Progress.fillAmount = (GameController.Instance.Configuration.TimeToFixedProfit - remainTime) / GameController.Instance.Configuration.TimeToFixedProfit;
    }

    //display the remaining time in the timer given the amount of seconds left
    private void showTimer(float seconds) {
        // The first tick runs after this call returns, so remainTime and the flag set below are
        // ready for it.
        InvokeRepeating("UpdateDisplay", 0, 1);
        remainTime = seconds;
        isTimerRunning = true;
    }

    /* Get time before app went to be paused. */
    void OnApplicationPause(bool pause) {

        if (!isTimerRunning)
        {
            return;
        }

        if (pause) {
            TimePause = DateTime.Now;
        }
        /* Otherwise, calculate remainig time and refresh UI on Timer. */
        else {
            var now = DateTime.Now;
            var difference = now - TimePause;
			// Both values are truncated to whole seconds: 300.0 left after 125.7 s away leaves
			// 175.
			int secondsLeft = (int) remainTime - (int)difference.TotalSeconds;

            if (secondsLeft <= 0)
            {
                this.StopCount();
            }
            else
            {
                remainTime = secondsLeft;
                DisplayTime();
            }
        }
    }
}
