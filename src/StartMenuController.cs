/*
 * Runs the title screen. On start it staggers DOTween entrance animations and sets up the
 * rush-mode button from a saved flag and the player's level. Its public methods are the targets of
 * the menu's buttons. Starting the story or rush mode goes through InterfaceControllerManager to
 * load a scene, and a story start also picks a one-time cutscene from PlayerPrefs. All outbound
 * links share one static helper that checks connectivity, logs an analytics event and opens the
 * localized URL.
 */
using UnityEngine;
using DG.Tweening;
using Evnenix.Common.Social; 
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class StartMenuController : MonoBehaviour {

    public GameObject canvas;
    public GameObject logo;
    public GameObject menu;
    public GameObject hero;
    public GameObject btnRushLock;
    public CanvasGroup bottom;
    public Image evnenix;
    public Button btnRush;
    public SoundEffect ConfirmSound;
    public bool HidePizzaRush = true;

    void Awake () {
        // Done in Awake so the setup with this scene's canvas happens before Start below reads
        // GameController.Instance.
        GameController.SetUp(this.canvas);
    }

    // Use this for initialization
    void Start () {
        // Cleared on every visit to this menu and set back to 1 only by startGame, so it stays 1
        // only when the last action here was starting the story.
        PlayerPrefs.SetInt("PlayedCampaingLastTime", 0);
        // From() runs each tween from the given value to the object's scene value. The hero slides
        // in from local x -500 at 0.3 s, the logo grows from zero at 0.8 s, the bottom bar and
        // logo image fade in at 1.1 s, and the menu rises from y -200 at 1.4 s.
        hero.transform.DOLocalMoveX(-500f, 1.0f, false).From()
            .SetEase(Ease.OutExpo)
            .SetDelay(0.3f);
        logo.transform.DOScale(Vector3.zero, 1).From()
            .SetEase(Ease.OutBack)
            .SetDelay(.8f);
        bottom.DOFade(0f, 0.5f).From()
            .SetDelay(1.1f);
        evnenix.DOFade(0f, 0.5f).From()
            .SetDelay(1.1f);

        menu.transform.DOLocalMoveY(-200f, 0.6f, false).From()
            .SetEase(Ease.OutExpo)
            .SetDelay(1.4f);

        // A saved EnabledPizzaRush of 1 shows the rush button at full opacity and hides its lock
        // icon; a missing key or any other value leaves both as set in the scene.
        if (HasPizzaRush()) {
            btnRush.GetComponent<CanvasGroup>().alpha = 1;
            btnRushLock.SetActive(false);
        }

        // Runs after the unlock check, so it overrides it. With HidePizzaRush on and a level below
        // the configured requirement, e.g. level 3 against 5, the button is dimmed to 0.5 and made
        // non-interactable even if the saved flag is 1.
        if (PlayerDataManager.Instance.Nivel < GameController.Instance.Configuration.RequestNivelPizzaRush && HidePizzaRush )
        {
            btnRush.GetComponent<CanvasGroup>().alpha = .5f;
            btnRush.GetComponent<CanvasGroup>().interactable = false;
        }
    }

    // Update is called once per frame
    void Update () {
        // Escape is also what the Android back key reports, so backing out of this screen closes
        // the app.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    public void startGame () {
        // Clears the rush flag that startPizzaRushLevel sets, so a previous rush start does not
        // carry over into the story.
        InterfaceControllerManager.Instance.isPizzaRush = false;
        GameController.Instance.CountStartStoryMode();
        PlayerPrefs.SetInt("PlayedCampaingLastTime", 1);
        ConfirmSound.PlaySound();
        // A missing key counts as not seen. The first story start goes to the cutscene scene and
        // records 1, so later starts go straight to the main menu.
        if (!PlayerPrefs.HasKey ("HasSeenCutscene") || PlayerPrefs.GetInt ("HasSeenCutscene") == 0)
        {
            InterfaceControllerManager.Instance.loadScene("newcutscene1", true);
            PlayerPrefs.SetInt ("HasSeenCutscene", 1);
        }
        else
            InterfaceControllerManager.Instance.loadScene("MainMenu", true);
    }

    private bool HasPizzaRush()
    {
        return (PlayerPrefs.HasKey("EnabledPizzaRush") && PlayerPrefs.GetInt("EnabledPizzaRush") == 1);
    }

    /// <summary>
    /// Plays the confirm sound only on success. When rush mode is not enabled, the player gets a
    /// localized locked notice and no scene loads.
    /// </summary>
    public void startPizzaRush () {
        if (HasPizzaRush())
        {
            startPizzaRushLevel();
            ConfirmSound.PlaySound();
        }
        else
        {
            InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("PIZZARUSH_LOCKED"));
        }
    }

    /// <summary>
    /// Shared by startPizzaRush and ForceTutorial. It sets rush mode, asks for the rush scene, then
    /// increments the saved start count and reports the new total, so a counter starting at 0 sends
    /// count 1.
    /// </summary>
    private void startPizzaRushLevel()
    {
        InterfaceControllerManager.Instance.isPizzaRush = true;
        InterfaceControllerManager.Instance.loadScene("GameOverRush", true);
        PlayerDataManager.Instance.StartPizzaRushCount++;
        Analytics.CustomEvent("startPizzaRush", new Dictionary<string, object>
        {
          { "count", PlayerDataManager.Instance.StartPizzaRushCount},
        });
    }

    /// <summary>
    /// Sets the tutorial flag and enters rush directly, without the enabled check or the confirm
    /// sound that startPizzaRush applies.
    /// </summary>
    public void ForceTutorial()
    {
        GameController.Instance.ForceTutorial = true;
        startPizzaRushLevel();
    }

    /// <summary>
    /// Instance wrapper so a UI button can bind to the static Rate.
    /// </summary>
    public void RateClick()
    {
        Rate();
    }

    /// <summary>
    /// Static so other code can open the rating link without this controller; the link comes from
    /// the localized RATE_LINK_ANDROID entry and is logged as group rate.
    /// </summary>
    public static void Rate()
    {
        CallExternalWebsite(LanguageManager.Get("RATE_LINK_ANDROID"), "rate");
    }

    public void CallAchievementsUI() {
        SocialManager.Instance.OpenAchievements();
    }

    void SetInit () {
        this.enabled = true;
    }

    public void callPopUpOptions () {
        InterfaceControllerManager.Instance.alertController.initOptionPopup();
    }

    /// <summary>
    /// Each link button looks up its target in the localization table and passes a short group name
    /// that becomes the analytics type.
    /// </summary>
    public void callEvnenixWebsite () {
        CallExternalWebsite(LanguageManager.Get("EVNENIX_SITE"), "site");
    }

    public void callEvnenixFacebook () {
        CallExternalWebsite(LanguageManager.Get("EVNENIX_FACEBOOK"), "facebook");
    }

    public void callEvnenixInstagram () {
        CallExternalWebsite(LanguageManager.Get("EVNENIX_INSTAGRAM"), "instagram");
    }

    public void callEvnenixTwitter () {
        CallExternalWebsite(LanguageManager.Get("EVNENIX_TWITTER"), "twitter");
    }

    public void callPrivacyPolicy () {
        CallExternalWebsite(LanguageManager.Get("EVNENIX_PRIVACYPOLICY"), "policy");
    }

    /// <summary>
    /// With no network it only shows the localized notice, so neither the analytics event nor
    /// OpenURL happens. Otherwise the event is logged before the URL is opened.
    /// </summary>
    static void CallExternalWebsite (string url, string socialGroup) {
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"));
        } else {
            Analytics.CustomEvent("social", new Dictionary<string, object>
            {
                { "type", socialGroup},
            });
            Application.OpenURL(url);
        }
    }
}
