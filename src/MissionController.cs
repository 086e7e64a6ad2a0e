/*
 * Shows either the player's active mission, with its money reward and one row per objective, or a
 * countdown until the next mission becomes available. showMission picks the branch from the
 * mission state held by PlayerDataManager. The countdown branch starts a once-per-second
 * InvokeRepeating of UpdateDisplay that lowers remainTime. When the count reaches zero, StopCount
 * fades the panel out and polls GetMission each second until a mission is active, which rebuilds
 * the panel and fades it back in. OnApplicationPause keeps remainTime in step with the wall-clock
 * time spent paused.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MissionController: MonoBehaviour {
    public GameObject noMission;
    public GameObject prefabObjectives;
    /// <summary>
    /// Rows built by the last loadObjectives call, kept so the next call can destroy them before
    /// building new ones.
    /// </summary>
    ObjetiveDisplay[] objDisplays;

    public Text time;
    public Text Money;
    public GameObject MissionHeader;

    Mission _mission;
    bool isTimerRunning;
    float remainTime;

    CanvasGroup _canvas;
  
    void Awake(){
        _canvas = GetComponent<CanvasGroup>();
        
    }
    /// <summary>
    /// The scale flag is passed through to each objective row, where it decides whether the row
    /// height is multiplied.
    /// </summary>
    public void showMission(bool scale){
        if( PlayerDataManager.Instance.StateOfMission == PlayerDataManager.MissionState.OnMission){
            noMission.SetActive(false);
            Money.gameObject.SetActive(true);
            MissionHeader.SetActive(true);
            
            //Fetch a mission
            _mission = PlayerDataManager.Instance.Mission;
                // Objectives are checked against the current configuration before the rows are
                // built, so their completed state reflects progress made so far.
                PlayerDataManager.Instance.CheckAndCompleteObjectives(GameController.Instance.Configuration);
            
            Money.text = _mission.Money.ToString();
        
            loadObjectives(scale);
        }else{
            Money.gameObject.SetActive(false);
            showTimer(PlayerDataManager.Instance.Timer.GetRemainTimeMission());
            MissionHeader.SetActive(false);
        }
    }
    System.DateTime TimePause;
    void UpdateDisplay()
    {
        if (isTimerRunning)
        {
            // Runs once per second from InvokeRepeating, so each call takes one second off the
            // count.
            remainTime -= 1;

            if (remainTime <= 0)
            {
                StopCount();
            }
            else
            {
               DisplayTime();
            }
        }
    }

    void StopCount()
    {
        isTimerRunning = false;
        CancelInvoke("UpdateDisplay");
        // Polling starts at once and repeats each second until GetMission cancels it.
        InvokeRepeating("GetMission", 0f, 1f);
        _canvas.DOFade(0f, .5f);
    }

    void GetMission(){
        if (PlayerDataManager.Instance.StateOfMission == PlayerDataManager.MissionState.OnMission)
        {
            showMission(true);
            _canvas.DOFade(1f, .5f);
            CancelInvoke("GetMission");
        }
        else 
        {
         // Polling also stops once missionID has reached the number of configured missions, so it
         // does not keep running when none are left.
         if (GameController.Instance.Configuration.Missions.Count <= PlayerDataManager.Instance.missionID)
            {
                CancelInvoke("GetMission");
            }
        }
        
    }

    void DisplayTime(){
        // Both values round up: 3700 seconds gives 62 minutes and 2 hours and shows the hours
        // text, 90 seconds gives 2 minutes and shows the minutes text, and 45 seconds shows the
        // seconds text.
        float minutes = Mathf.CeilToInt(remainTime / 60);
        float hours = Mathf.CeilToInt(minutes / 60);

        if (minutes > 60)
        {
          time.GetComponent<Text>().text =  hours != 1 ? LanguageManager.Get("MENU_MISSIONTIME_HOURS", hours) : LanguageManager.Get("MENU_MISSIONTIME_HOUR");
        }
        else if (remainTime > 60)
        {
            time.GetComponent<Text>().text = minutes != 1 ? LanguageManager.Get("MENU_MISSIONTIME_MINUTES", minutes) : LanguageManager.Get("MENU_MISSIONTIME_MINUTE");
        }
        else
        {
          time.GetComponent<Text>().text =  remainTime != 1 ? LanguageManager.Get("MENU_MISSIONTIME_SECONDS", remainTime) : LanguageManager.Get("MENU_MISSIONTIME_SECOND");
        }
    }

    void showTimer(float seconds)
    {
        InvokeRepeating("UpdateDisplay", 0f, 1f);
     
        remainTime = seconds;
        isTimerRunning = true;
    }

	void loadObjectives(bool scale){
        var completedObj = PlayerDataManager.Instance.CompletedObjectives;

        //Destroy possible old ones
        if (objDisplays != null)
        {
            foreach (ObjetiveDisplay disp in objDisplays)
            {
                UnityEngine.Object.Destroy(disp.gameObject);
            }
        }

        // The array is sized to the mission's objective list, with one display per objective in
        // list order.
        objDisplays = new ObjetiveDisplay[_mission.Objectives.Count];
        for (int i = 0; i < _mission.Objectives.Count; i++)
        {
            Objective obj = _mission.Objectives[i];
            ObjetiveDisplay dispObj = UnityEngine.Object.Instantiate(prefabObjectives).GetComponent<ObjetiveDisplay>();
            dispObj.transform.SetParent(transform, false);

            // A row counts as completed when its objective's string form is in the saved completed
            // list.
            dispObj.loadObjective(obj, completedObj.Contains(obj.ToString()), scale);

            objDisplays[i] = dispObj;
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Pause handling only applies while the countdown is running.
        if (!isTimerRunning)
            return;

        if (pause)
        {
            //Saves the DateTime when the application was paused
            TimePause = System.DateTime.Now;
        }
        else
        {
            //When the app is tab we get the current DateTime and check if the time was passed while the app was in pause 

            System.DateTime now = System.DateTime.Now;
            // The seconds that passed are taken off remainTime, so the countdown goes on from the
            // time actually left.
            int secondsLeft = (int)this.remainTime - (int)(now - TimePause).TotalSeconds;
            // Both values are cut to whole seconds: 100.0 seconds left and 30.5 seconds paused
            // gives 70.
            this.remainTime = secondsLeft;

            if (secondsLeft <= 0)
            {
                StopCount();
            }
        }
    }
}
