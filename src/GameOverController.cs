/*
 * Drives the game-over screen. Half a second after Start it sets the money counter, animates the
 * level bar across the XP earned this round, and then grows the replay button in. It also offers
 * one random power-up, either as a rewarded video, when an ad is ready and a random roll passes,
 * or as a purchase offer. The chosen power-up stays in powerUp, so OpenVideo and callBackAlert act
 * on the one shown. PlayAgain plays the character's Continue trigger and loads MainMenu 1.5 s
 * later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;

public class GameOverController : MonoBehaviour {
    public GameObject    canvas;		


    public Animator      CharImage;
    public Button BtnYes;
    
    public LevelBarController  LevelBar;
    
    /// <summary>
    /// Shared by both offers: each assigns its own clip before its sequence plays it.
    /// </summary>
    private AudioSource  audiosource;
    
    
    public GameObject	 PowerUpVideo;
	public Text			 PowerUpVideoLabel;
	public Image		 PowerUpVideoIcone;
	/// <summary>
	/// Set by ShowPowerUpVideo or ShowAdvertise, one of which RequestVideo runs from Start; read
	/// later by OpenVideo and callBackAlert.
	/// </summary>
	private PowerUp      powerUp;
	/// <summary>
	/// Endless pulse on the video button, stopped in OpenVideo.
	/// </summary>
	private Tweener		 tweenPowerUpVideo;
    public AudioClip     soundPowerUpVideo;
    
    public GameObject     PowerUpInfo;
    public Text           PowerUpInfoLabel;
    public Text           PowerUpInfoTitle;
	public Image          PowerUpInfoIcone;
	
    public GameObject	 PowerUpAdvertise;
	public Text			 PowerUpAdvertiseLabel;
	public Text			 PowerUpAdvertiseTitle;
	public Text			 PowerUpAdvertisePrice;
	public Image		 PowerUpAdvertiseIcone;
    public AudioClip     soundPowerUpAdvertise;
	
    public Counter   Money;
     
    // Use this for initialization
    void Awake() {
        GameController.SetUp(canvas);
        // Offer panels start hidden; RequestVideo later activates either the video panel with its
        // info panel, or the purchase panel.
        PowerUpVideo.SetActive(false);
        PowerUpAdvertise.SetActive(false);
        PowerUpInfo.SetActive(false);
        audiosource = GetComponent<AudioSource>();
    }
    
    void Start() {
        
        
        // Kept at zero scale until Init grows it.
        BtnYes.transform.localScale = Vector2.zero;
        
        
        // Init runs 0.5 s after Start.
        Invoke("Init",0.5f);
        
        RequestVideo();
        
    }
    
    
	void Init() {
		
		if (GamePlayController.Instance == null) {
			Debug.LogWarning("Must have a  GamePlayController to work...");
            // With no gameplay session, the screen still shows the stored money and XP, with no XP
            // gained.
            initScreen(0, 0);
        } else {
            // Earned XP is the round's scoreXP times factorGameOverScoreWin, truncated to int; for
            // example, 250 × 1.5 gives 375.
            initScreen(0, (int)(GamePlayController.Instance.scoreXP * GameController.Instance.Configuration.factorGameOverScoreWin));
			Destroy (GamePlayController.Instance.gameObject);
		}
        
        // The button grows over 1 s, starting 1.5 s after Init (about 2 s after Start), and
        // overshoots with OutBack.
        BtnYes.transform.DOScale(Vector2.one, 1.0f)
             .SetEase(Ease.OutBack)
             .SetDelay(1.5f);
		
	}
    

    public void initScreen(int money, int xp) {
        
        // Money shows the stored balance at once, with no count animation.
        Money.setScore( PlayerDataManager.Instance.Money );
        
        // The bar starts from stored XP minus this round's xp. For example, 1000 and 375 start it
        // at 625; an xp above the stored total clamps the start at 0.
        int oldxp = Mathf.Max((PlayerDataManager.Instance.XP - xp), 0);
        
        LevelBar.ProgressAnimation( oldxp, PlayerDataManager.Instance.XP, OnLevelUp, OnLevelUp);
        
        if (GamePlayController.Instance != null) {
			Destroy (GamePlayController.Instance.gameObject);
		}
        
        GameController.Instance.Achievements.CheckGamePlayAchievements();
    }
    
    
    void OnLevelUp() {
        PlayerDataManager.Instance.CheckUpgradeNivel( GameController.Instance.Configuration );
    }
    
    
    /// <summary>
    /// Stops the mixer's player when this screen is destroyed, such as on a scene change.
    /// </summary>
    void OnDestroy() {
    	GameController.Instance.Mixer.StopPlayer();
    }
    
    
   
    public void PlayAgain() {
        // Disabled first, so repeated taps do not each schedule another ChangeLevel.
        BtnYes.interactable = false;
        
        CharImage.SetTrigger("Continue");
        // The 1.5 s delay lets the Continue animation play before the scene loads.
        Invoke("ChangeLevel", 1.5f);
    }
    
    void ChangeLevel() {    
        InterfaceControllerManager.Instance.loadScene("MainMenu", false);
    }
    
    
    
    #region power_Up
    
    void RequestVideo() {
        
        // The video needs a ready ad in the reward zone and Random.value (0–1) no greater than
        // ChanceToCallPromoVideo. A chance of 0.3 picks it about 30% of the time; otherwise the
        // purchase offer shows.
        if( Advertisement.IsReady( GameController.Instance.Configuration.RewardPromoVideoZone ) && GameController.Instance.Configuration.ChanceToCallPromoVideo >= UnityEngine.Random.value )
            ShowPowerUpVideo();
        else
            ShowAdvertise();
        
    }
    
    public void ShowPowerUpVideo() {
        
        // The random index is clamped to the last power-up, so 7 with five power-ups becomes 4.
        int powerUpIndex = GameController.Instance.Configuration.SortablePowerUpsIndex.GetRandomValue();
        
        if( powerUpIndex >= GameController.Instance.Configuration.PowerUps.Count ) {
            powerUpIndex = GameController.Instance.Configuration.PowerUps.Count - 1;
        }
        
        powerUp = GameController.Instance.Configuration.PowerUps[powerUpIndex];
        
        PowerUpVideoLabel.text = LanguageManager.Get("POWERUP_" + powerUp.ID);
		PowerUpVideoIcone.sprite = powerUp.Icon;
		
		PowerUpVideo.SetActive(true);
		
		
		PowerUpInfoTitle.text = LanguageManager.Get("POWERUP_" + powerUp.ID);
        PowerUpInfoLabel.text = powerUp.GetAbout();
		PowerUpInfoIcone.sprite = powerUp.Icon;
		
        PowerUpInfo.SetActive(true);
        
        audiosource.clip = soundPowerUpVideo;
            
        // After a 1.5 s wait, the video button shrinks from double size and fades in over 1 s,
        // starting the sound; the info panel then fades in over the next second.
        Sequence sequence = DOTween.Sequence();
            
        sequence .AppendInterval(1.5f) 
                 .Append( PowerUpVideo.transform.DOScale(new Vector2(2, 2), 1).From().SetEase(Ease.OutBack).OnStart(audiosource.Play) )
                 .Join( PowerUpVideo.GetComponent<CanvasGroup>().DOFade(0, 1).From().SetEase(Ease.OutBack) )
                 .Append( PowerUpInfo.GetComponent<CanvasGroup>().DOFade(0, 1).From().SetEase(Ease.OutBack));
       
        
        // Starts at 2.5 s, when the button has settled, and yoyos between its scale and 1.1× every
        // 0.5 s with no loop limit.
        tweenPowerUpVideo = PowerUpVideo.transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetDelay(2.5f);      
	}
    
    public void OpenVideo() {
        
        // Kill(false) stops the endless pulse where it is, without jumping to an end value.
        tweenPowerUpVideo.Kill(false);
		PowerUpVideo.SetActive(false);
        
        // Read before the ad, for the success notification.
        var powerUpName = LanguageManager.Get("POWERUP_" + powerUp.ID);
        
        ShowOptions options = new ShowOptions();
        // Each result posts a notification; only a finished video grants the power-up.
        options.resultCallback = (ShowResult results) => {
            switch (results)
            {
                case ShowResult.Failed:
                    NotificationController.Instance.AddNotification("NOTIFICATION_FAIL_VIDEO", LanguageManager.Get("NOTIFICATION_FAIL_VIDEO"),  Notification.TypeOf.videoReward, true);
                    break;
                case ShowResult.Finished:
                    NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKPOWERUP_VIDEO", LanguageManager.Get("NOTIFICATION_RECEIVEPOWERUP", powerUpName),  Notification.TypeOf.videoReward, true);
                    GameController.Instance.winPowerUp(powerUp);
                    break;
                case ShowResult.Skipped:
                    NotificationController.Instance.AddNotification("NOTIFICATION_VIDEO_NOT_WATCHED", LanguageManager.Get("NOTIFICATION_VIDEO_NOT_WATCHED"),  Notification.TypeOf.videoReward, true);
                    break;
            }
        };
        
        Advertisement.Show(GameController.Instance.Configuration.RewardPromoVideoZone, options);
    }
    
    
    public void ShowAdvertise() {
        
        int powerUpIndex = GameController.Instance.Configuration.SortablePowerUpsIndex.GetRandomValue();
        
        // Same clamped random pick as the video offer.
        if( powerUpIndex >= GameController.Instance.Configuration.PowerUps.Count ) {
            powerUpIndex = GameController.Instance.Configuration.PowerUps.Count - 1;
        }
        
        powerUp = GameController.Instance.Configuration.PowerUps[powerUpIndex];
        
        var powerupitemname = LanguageManager.Get("POWERUP_" + powerUp.ID);
        
        audiosource.clip = soundPowerUpAdvertise;
        
		PowerUpAdvertisePrice.text = powerUp.Price.ToString();
        PowerUpAdvertiseTitle.text = LanguageManager.Get("POWERUP_ADVERTISETITLE",powerupitemname);
		PowerUpAdvertiseLabel.text = powerUp.GetAbout();
		PowerUpAdvertiseIcone.sprite = powerUp.Icon;
		
		PowerUpAdvertise.SetActive(true);
        
        
        // After 1.5 s, the panel fades in over 1 s while its rotation shakes, and the sound starts
        // with the fade.
        Sequence sequence = DOTween.Sequence();
            
        sequence .AppendInterval(1.5f)
                 .Append( PowerUpAdvertise.GetComponent<CanvasGroup>().DOFade(0, 1).From().SetEase(Ease.OutBack).OnStart(audiosource.Play) )
                 .Join( PowerUpAdvertise.transform.DOShakeRotation(1,30,10,10, true) );
                     
	}
	
	public void BuyPowerUp() {
		
        // The alert is handed this object and the name callBackAlert, which receives the player's
        // choice as a bool.
        InterfaceControllerManager.Instance.alertController.initAlertWindowGuest( LanguageManager.Get("GUEST_BILLINGCONFIRM"), LanguageManager.Get("GUEST_BUY"), LanguageManager.Get("GUEST_CANCEL"), gameObject, "callBackAlert");
        
		
	}
	
	
	public void callBackAlert(bool b) {
        
        // Declining does nothing.
        if(b) {
            
            // A false return from unlockPowerUp is taken as too little money and brings up the
            // no-money alert.
            if( GameController.Instance.unlockPowerUp(powerUp) ) {
                            
                PowerUpAdvertise.GetComponent<CanvasGroup>().DOFade(0, 1).SetEase(Ease.InOutExpo);
                // Counts the money label to the new stored balance over 1 s.
                Money.TweenTo(PlayerDataManager.Instance.Money, 1);
                // The notification ID carries the power-up ID, giving each power-up its own entry.
                NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKPOWERUP_" + powerUp.ID, LanguageManager.Get("NOTIFICATION_UNLOCKPOWERUP"), Notification.TypeOf.unlockNewRecipe, true);
                
            } else {
                
                InterfaceControllerManager.Instance.alertController.initNoMoneyAlert( LanguageManager.Get("ERROR_NOTENOUGHTMONEY") );
                
            }
		
		}
		
	}
	
	
	#endregion
}
