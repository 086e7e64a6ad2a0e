/*
 * Runs the rush end screen in two modes. After a finished round it reports the score, checks score
 * achievements, records a new best and animates the score before showing the ranking. Without a
 * round it shows the stored best and, when online, loads the leaderboard. Leaderboard replies
 * arrive through SocialManager events, which are subscribed in Start or on login and removed in
 * OnDestroy. Leaving through PlayAgain or Cancel can first show a "video" ad after a finished
 * round, and fully watched ads count toward an achievement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;
using Evnenix.Common.Social;

public class GameOverRushController : MonoBehaviour {
    private const string RushLeaderboardId = "RUSH_LEADERBOARD_ID_PLACEHOLDER";
    private const string RushFullAdViewAchievementId = "RUSH_FULLADVIEW_ACHIEVEMENT_ID_PLACEHOLDER";

    public GameObject       canvas;

    public GameObject       ScoreObject;
    public GameObject       CenterDisplay;
    public GameObject       Baloon;

    public Button			BtnYes;
	
    public Counter          lbl_XP;
    public Text             lbl_Score;
    public Text             lbl_Play;
    public Text             lbl_Baloon;
	
    public BlinkText        blk_record;
    public BlinkText        blk_recordBig;
	
	public Button LoginButton;

    private int score;
    private bool isNewRecord;

    public GameObject RankingPrefab;
    public GameObject RankingPrefab1st;

    public GameObject Loader;
    public GameObject RankingDisplay;
    public GameObject RankingContent;

    public GameObject Moon;

    /// <summary>
    /// True only when this screen follows a finished round; it gates the exit ad.
    /// </summary>
    private bool isGameOver;

    private SocialManager social;

    /// <summary>
    /// Blocks repeat login taps until AutenticationResponse clears it.
    /// </summary>
    private bool clickBusy;

    void Awake() {
        GameController.SetUp(canvas);

        // Invisible until InitCounter fades it in.
        CenterDisplay.GetComponent<CanvasGroup>().alpha = 0.0f;
        RankingDisplay.SetActive(false);
        Moon.SetActive(false);
        
        social = SocialManager.Instance;

    }

    void Start() {
        
        // Hidden until UpdateRankingView finds the user signed out.
        LoginButton.gameObject.SetActive(false);

        // Subscribed before any load request, and removed in OnDestroy.
        social.OnLoadLeaderboard += OnLoadRankingData;

        // Offline shows the moon without the loader; online shows the loader and requests the
        // ranking.
        if (GamePlayController.Instance == null) {
            if(Application.internetReachability == NetworkReachability.NotReachable) {
                SetScreenWithoutPointsCounter(true, false);
            } else {
                SetScreenWithoutPointsCounter(false, true);
                UpdateRankingView();
            }
            lbl_Baloon.text = LanguageManager.Get("GAMEOVER_WELCOME");
            // The balloon pops in from zero after 2.5 s.
            Baloon.transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutExpo).SetDelay(2.5f);
        } else {
            // The leaderboard loads only after the score report answers, so it follows the report,
            // whether or not it succeeded.
            social.OnScoreReported += OnReportScoreCallLeaderboard;
            social.ReportScore(GamePlayController.Instance.scoreXP, RushLeaderboardId);
            GameController.Instance.Achievements.CheckPizzaRushScoreAchievements(GamePlayController.Instance.scoreXP);

            lbl_Play.text = LanguageManager.Get("MENU_PLAY_AGAIN");
            initScreen(GamePlayController.Instance.scoreXP);
            
            // Destroyed after scoreXP has been passed to initScreen and the report.
            Destroy(GamePlayController.Instance.gameObject);
            
            isGameOver = true;

            lbl_Baloon.text = LanguageManager.Get("GAMEOVER_BETTERSCORE");
        }

    }
    
    void PlayBaloonEffect() {
        
    }

    /// <summary>
    /// Layout with no round: no score animation, the record blink hidden, the stored best shown,
    /// and the center display faded in through InitCounter.
    /// </summary>
    void SetScreenWithoutPointsCounter(bool showMoon, bool showLoader) {
        InitCounter();

        blk_record.Pause();
        blk_record.gameObject.SetActive(false);
        lbl_Score.text = PlayerDataManager.Instance.BestScore.ToString();

        lbl_Play.text = LanguageManager.Get("MENU_PLAY");

        isGameOver = false;

        ScoreObject.SetActive(false);

        if (showLoader) {
            RankingDisplay.SetActive(true);
            // From() fades the panel in from transparent over 0.5 s.
            RankingDisplay.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).From();
        }

        Loader.SetActive(showLoader);
        Moon.SetActive(showMoon);
    }

    /// <summary>
    /// Reloads the ranking whatever the report's outcome.
    /// </summary>
    private void OnReportScoreCallLeaderboard(bool success, long score) {
        UpdateRankingView();
    }

    void OnDestroy() {
        GameController.Instance.Save();
        GameController.Instance.Mixer.StopPlayer();

        // Removing a handler that was never added leaves a C# event unchanged, so all three can be
        // removed here.
        social.OnScoreReported -= OnReportScoreCallLeaderboard;
        social.OnLoadLeaderboard -= OnLoadRankingData;
        social.OnAuthenticate -= AutenticationResponse;
    }

    void OnLoadRankingData(List<LeaderboardData> leaderboard) {
        // Old rows are cleared first, so repeated loads do not stack entries.
        foreach(Transform child in RankingContent.transform) {
            Destroy(child.gameObject);
        }
        // The first entry uses the first-place prefab and the rest the normal one; SetParent with
        // false keeps each prefab's local layout.
        if (leaderboard.Count > 0) {
            GameObject item = Instantiate(RankingPrefab1st);
            item.GetComponent<RankingNode>().Init(leaderboard[0]);
            item.transform.SetParent(RankingContent.transform, false);

            for (int i = 1; i < leaderboard.Count; i++) {
                item = Instantiate(RankingPrefab);
                item.GetComponent<RankingNode>().Init(leaderboard[i]);
                item.transform.SetParent(RankingContent.transform, false);
            }
            // The loader hides only when entries arrived; an empty list leaves it showing.
            Loader.SetActive(false);
        }
    }

    public void initScreen(int xp) {
        // Strictly greater only: with a best of 500 and an xp of 500, there is no new record and
        // the small record blink is hidden.
        if (PlayerDataManager.Instance.BestScore < xp) {
            isNewRecord = true;
            PlayerDataManager.Instance.BestScore = xp;
        } else {
            blk_record.Pause();
            blk_record.gameObject.SetActive(false);
        }

        // The big blink stays hidden until OnCompleteAnimation finds a new record.
        blk_recordBig.Pause();
        blk_recordBig.gameObject.SetActive(false);

        lbl_Score.text = xp.ToString();
        score = xp;


        // The score object grows from zero after 1 s; its start triggers the XP count and its end
        // the record celebration.
        ScoreObject.transform.DOScale(Vector3.zero, 1).From().SetEase(Ease.OutBack)
        .SetDelay(1.0f).OnStart(OnStartAnimation).OnComplete(OnCompleteAnimation);
    }

    void OnCompleteAnimation() {
        // On a new record, the sound and big blink play first, and InitCounter waits 1 s.
        if (isNewRecord) {
            GetComponent<AudioSource>().Play();
            blk_recordBig.gameObject.SetActive(true);
            blk_recordBig.Play();
            Invoke("InitCounter", 1);
        } else {
            InitCounter();
        }

        RankingDisplay.SetActive(true);
        RankingDisplay.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).From();

        Baloon.transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutExpo).SetDelay(2.5f).OnComplete( () => { GetComponent<SoundEffect>().PlaySound(); } );
        
    }

    void OnStartAnimation() {
        // Counts to the score over the same 1 s as the score object's growth.
        lbl_XP.TweenTo(score, 1.0f);
    }

    public void InitCounter() {
        // The score fades out from 1 s to 2 s, and the center display fades in from 1.5 s to 2.5
        // s, so they overlap.
        ScoreObject.GetComponent<CanvasGroup>().DOFade(0, 1).SetDelay(1);

        CenterDisplay.GetComponent<CanvasGroup>().DOFade(1, 1).SetDelay(1.5f);
    }

    public void PlayAgain() {
        // Disabled so a second tap cannot start another exit.
        BtnYes.interactable = false;
        Continue();
    }


    private void UpdateRankingView() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"), null);
            return;
        }

        // The login button appears only when signed out and not busy; while sign-in is busy the
        // load is still requested.
        if (!SocialManager.Instance.IsUserAuthenticated() && !SocialManager.Instance.IsBusy) {
            this.LoginButton.gameObject.SetActive(true);
            return;
        }

        social.LoadLeaderboard(this, RushLeaderboardId, true);
    }

    public void OpenRanking() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"), null);
            return;
        }
        SocialManager.Instance.ShowLeaderboardUI(RushLeaderboardId, true);
    }

    public void LoginRequest() {
        if (!clickBusy) {
            SocialManager.Instance.ForceLogin();
            SocialManager.Instance.OnAuthenticate += AutenticationResponse;
            clickBusy = true;
        }
    }

    private void AutenticationResponse(bool response) {
        if (response) {
            this.LoginButton.gameObject.SetActive(false);
            UpdateRankingView();
        }

        // Removes itself after any answer and frees clickBusy, so a failed login can be retried.
        SocialManager.Instance.OnAuthenticate -= AutenticationResponse;
        clickBusy = false;
    }
    
    void Continue() { 
        CheckAdvertisementToShow( ResetPizzaRush );
    }
    
    public void Cancel(){
        CheckAdvertisementToShow( CallStartMenu );
    }
    
    /// <summary>
    /// The ad shows only after a finished round with the "video" zone ready; otherwise the exit
    /// runs at once with Failed, which adds no ad count.
    /// </summary>
    void CheckAdvertisementToShow(System.Action<ShowResult> method) {
        if( isGameOver && Advertisement.IsReady("video")) {

            string zoneId = "video";

            ShowOptions options = new ShowOptions();
            options.resultCallback = method;
            Advertisement.Show(zoneId, options);

        } else {
           method.Invoke( ShowResult.Failed );
        }
    }
    
    private void ResetPizzaRush(ShowResult result) {
    	InterfaceControllerManager.Instance.isPizzaRush = true; 
        InterfaceControllerManager.Instance.loadScene("main", true );
        CheckAdVisualization(result);
    }
    
    private void CallStartMenu(ShowResult result) {
        InterfaceControllerManager.Instance.loadScene("StartMenu", true );
        CheckAdVisualization(result);
    }
    
    /// <summary>
    /// Only Finished counts, so 4 to 5 watched adds the achievement; the check is exactly 5, so
    /// later views do not add it again.
    /// </summary>
    void CheckAdVisualization(ShowResult result) {
        if( result == ShowResult.Finished ) {
            PlayerDataManager.Instance.RushFullAdsWatched++;
            if( PlayerDataManager.Instance.RushFullAdsWatched == 5) {
                GameController.Instance.Achievements.AddAchievement( RushFullAdViewAchievementId );
            }
        }
    }

}
