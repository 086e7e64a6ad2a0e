using UnityEngine;

/// <summary>
/// Classe que contém o tempo para o player ir dormir, e os contadores do horário de Happy Hour
/// </summary>
public class TimerData : MonoBehaviour
{
    /// <summary>
    /// Variavel que define o tempo para o player ir dormir (tempo dado para o player liberar mais slots)
    /// </summary>
    System.DateTime TimestampReleaseNewMission;
    /// <summary>
    /// Variavel que define o próximo lucro da pizzaria
    /// </summary>
    System.DateTime TimestoProfitPizzaria;

    /// <summary>
    /// variavel que impede do timer de profit se acionar infinitamente
    /// </summary>
    public bool isScheduledProfit = false;
    /// <summary>
    /// num de lucros que deverão ser somados da ultima vez
    /// </summary>
    public int countProfitRequired = 0;
    #region GameConfig
    private GameConfiguration configuration;
    #endregion

    /// <summary>
    /// Keeps this object alive across scene loads, so the pending Invoke timers for mission unlock
    /// and profit keep running.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // Reminders scheduled on the last pause are cleared on start, so none fire while the game
        // is open.
        NotificationController.Instance.ClearMobileScheduledNotifications();
    }

    public void SetUp(GameConfiguration configuration)
    {
        this.configuration = configuration;
    }

    #region misión
    public void LoadDataMission(long NextMissionTime)
    {
        // Zero or less means no unlock is pending, so nothing is scheduled.
        if (NextMissionTime > 0)
        {
            ScheduleMissionUnlock(NextMissionTime);
        }
    }

    /// <summary>
    /// cronometra o tempo antes de retirar o player da pizzaria e atrasar o start da missão
    /// </summary>
    /// <param name="seconds"></param>
    public void ScheduleMissionUnlock(int seconds)
    {
        // The timestamp is set before the branch, so GetReleaseNewMissionTime returns it even when
        // the unlock runs at once.
        TimestampReleaseNewMission = System.DateTime.Now.AddSeconds(seconds);

        // Zero or negative seconds unlock right away and never enter WaitingForTimer.
        if (seconds <= 0)
        {
            CallMethod();
        }
        else
        {
            PlayerDataManager.Instance.StateOfMission = PlayerDataManager.MissionState.WaitingForTimer;
            // The state is set first so that GetRemainTimeMission reports the countdown while the
            // Invoke is pending.
            Invoke("CallMethod", seconds);
        }
    }

    public void ScheduleMissionUnlock(long targetTime)
    {
        // targetTime is a FileTime, the same form GetReleaseNewMissionTime returns. Targets
        // already in the past only set the deadline, and GetRemainTimeMission unlocks at its first
        // call. The cast truncates, so 4.9 s becomes 4 s.
        TimestampReleaseNewMission = System.DateTime.FromFileTime(targetTime);
        double seconds = (System.DateTime.FromFileTime(targetTime) - System.DateTime.Now).TotalSeconds;
        if (seconds > 0)
            ScheduleMissionUnlock((int)seconds);
    }

    void CallMethod()
    {
        PlayerDataManager.Instance.UnlockNextMission(configuration);
    }

    public long GetReleaseNewMissionTime()
    {
        return TimestampReleaseNewMission.ToFileTime();
    }

    public int GetRemainTimeMission()
    {
        if (PlayerDataManager.Instance.StateOfMission == PlayerDataManager.MissionState.WaitingForTimer)
        {
            System.DateTime now = System.DateTime.Now;

            double seconds = (TimestampReleaseNewMission - now).TotalSeconds;

            // Polling also unlocks once the deadline has passed, so the unlock does not rely only
            // on the Invoke firing.
            if (seconds <= 0)
            {
                CallMethod();
                return 0;
            }

            return (int)seconds;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Reminders are scheduled relative to the moment of pausing. The new-mission reminder is added
    /// only while an unlock timer is running.
    /// </summary>
    private void ScheduleFeedBackNotification()
    {
        if (PlayerDataManager.Instance.StateOfMission == PlayerDataManager.MissionState.WaitingForTimer)
            NotificationController.Instance.AddMobileNotification(LanguageManager.Get("NOTIFICATION_TITLE"), LanguageManager.Get("NOTIFICATION_NEWMISSION"), TimestampReleaseNewMission, false);

        // Adicionar Notificações
        System.DateTime in15Minutes = System.DateTime.Now.AddMinutes(15);
        System.DateTime in1Hour = System.DateTime.Now.AddHours(1);
        System.DateTime in23Hours30Minutes = System.DateTime.Now.AddHours(23).AddMinutes(30);
        System.DateTime in2Days = System.DateTime.Now.AddDays(2);
        System.DateTime in7Days = System.DateTime.Now.AddDays(7);

        NotificationController NC = NotificationController.Instance;

        string title = LanguageManager.Get("NOTIFICATION_TITLE");

        // Only when the one-hour mark falls between 07:00 and 21:59 (Hour 7 to 21).
        if (in1Hour.Hour < 22 && in1Hour.Hour > 6)
        {
            //pipoca, 15 min ou 60 min de backup
            if (UnityEngine.Random.value < 0.4f)
                NC.AddMobileNotification(title, LanguageManager.Get("NOTIFICATION_1HOUR", PlayerDataManager.Instance.PredictProfifImprovements(GameController.Instance.Configuration, 4)), in1Hour, false);
            else if (UnityEngine.Random.value > 0.8f)
                NC.AddMobileNotification(title, LanguageManager.Get("NOTIFICATION_1HOUR", PlayerDataManager.Instance.PredictProfifImprovements(GameController.Instance.Configuration, 1)), in15Minutes, false);
        }

        if (UnityEngine.Random.value < 0.8f)
        {
            // The int Range excludes its upper bound, so the key suffix is 0, 1 or 2.
            NC.AddMobileNotification(title, LanguageManager.Get("NOTIFICATION_1DAY_" + UnityEngine.Random.Range(0, 3)), in23Hours30Minutes, false);
        }

        NC.AddMobileNotification(title, LanguageManager.Get("NOTIFICATION_2DAY_" + UnityEngine.Random.Range(0, 3)), in2Days, false);
        NC.AddMobileNotification(title, LanguageManager.Get("NOTIFICATION_WEEK_" + UnityEngine.Random.Range(0, 3)), in7Days, true);
    }

    void OnApplicationPause(bool pause)
    {
        // This runs on both pause and resume, so resuming drops pending reminders and pausing
        // again does not duplicate them.
        NotificationController.Instance.ClearMobileScheduledNotifications();

        // Mission 1 and below get no reminders.
        if (pause && PlayerDataManager.Instance.missionID > 1) // missãozinha de tutorial sai
        {
            ScheduleFeedBackNotification();
            // Saved so that a launch after the app was killed in the background cancels them in Start.
            GameController.Instance.Save();
        }
    }
    #endregion

    #region PIZZARIA

    public void LoadDataProfit(long NextProfitTime)
    {
        if (NextProfitTime > 0)
        {
            // A stored FileTime resumes the old deadline. Without one, a full interval starts from
            // now.
            ReScheduleNextProfit(NextProfitTime);
        }
        else
            ScheduleNextProfit(configuration.TimeToFixedProfit);
    }

    /// <summary>
    /// Chamado nos menus e no EndGameScreen para ter uma segunda garantia que acionou a flag
    /// </summary>
    public void CallNextProfitScheduler()
    {
        // The flag stops a second Invoke from being stacked on top of a running one.
        if (isScheduledProfit)
            return;

        // Any pending count of overdue profits is cleared before a new interval starts.
        if(countProfitRequired > 0)
        {
            countProfitRequired = 0;
        }

        ScheduleNextProfit(configuration.TimeToFixedProfit);

    }

    /// <summary>
    /// Continua o timer de ScheduleNextProfit quando o game for aberto, soma o lucro devido ao tempo de inatividade.
    /// </summary>
    /// <param name="targetTime"></param>
    private void ReScheduleNextProfit(long targetTime)
    {
        double seconds = (System.DateTime.FromFileTime(targetTime) - System.DateTime.Now).TotalSeconds;
        if (seconds > 0)
            ScheduleNextProfit((int)seconds);
        else
        {
            // seconds is negative here. Example: with an interval of 600 s and a deadline 1500 s
            // ago, -(-1500/600) truncates to 2, and +1 for the deadline itself gives 3. No timer
            // is started, so isScheduledProfit stays false until CallNextProfitScheduler runs.
            countProfitRequired = -(int)(seconds / configuration.TimeToFixedProfit);
            countProfitRequired++;
        }
    }

    private void ScheduleNextProfit(int seconds)
    {
        isScheduledProfit = true;
        TimestoProfitPizzaria = System.DateTime.Now.AddSeconds(seconds);
        Invoke("CallProfit", seconds);
    }

    void CallProfit()
    {
        // CallProfit can also be reached from GetRemainTimeToProfit. Cancelling the pending Invoke
        // stops the same interval from paying twice.
        CancelInvoke("CallProfit");
        isScheduledProfit = false;
        PlayerDataManager.Instance.CountProfit(configuration, 1);
        // The next interval counts from this call, so a payout triggered by polling restarts the
        // cycle at the time of polling.
        ScheduleNextProfit(configuration.TimeToFixedProfit);
    }    

    public long GetNextProfitTime()
    {
        return TimestoProfitPizzaria.ToFileTime();
    }

    public int GetRemainTimeToProfit()
    {
        if (isScheduledProfit)
        {
            System.DateTime now = System.DateTime.Now;

            double seconds = (TimestoProfitPizzaria - now).TotalSeconds;

            if (seconds <= 0)
            {
                CallProfit();
                return 0;
            }
            return (int)seconds;
        }
        else
        {
            return 0;
        }
    }
    #endregion

}
