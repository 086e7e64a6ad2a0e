/*
 * initAlert fixes the reward at once and keeps it in type, coins and powerUp, which OnVideoResult
 * reads later, so the player is paid the offer that was shown. confirmForm passes OnVideoResult to
 * Advertisement.Show as the result callback. That callback pays the reward or reports the failure,
 * and closes the window whatever the result. Closing runs a tween sequence whose last step calls
 * the opener and destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;

/// <summary>
/// Reward-video offer: coins or a power-up for watching a video. Only a finished video pays; the
/// opener is called with no arguments once it has closed.
/// </summary>
public class windowPromo : MonoBehaviour {

    /// <summary>
    /// Random is only an input: initAlert resolves it, so the type field ends up as Coins or
    /// PowerUp.
    /// </summary>
    public enum WindowPromoType { Random, Coins, PowerUp }

    public Text label;
    public Image Icon;
    public GameObject currentTarget;
    public string currentCallBack;
    public RectTransform window;
    WindowPromoType type;
    int coins;
    PowerUp powerUp;
    Image _image;

    #region LifeCycle ########################################################
    void Awake () {
		gameObject.SetActive(false);
		_image = GetComponent<Image>();
	}
    #endregion

    #region Public Methods ###################################################
    /// <summary>
    /// Random picks coins when a roll is under ChanceToWinCoinsPromoVideo, else a power-up. The
    /// coins grow by IncrementOfAmountOfCoinsPerStage for each stage (mission) reached.
    /// </summary>
    public void initAlert (WindowPromoType promoType, GameObject target = null, string callBack = null) {
        GameConfiguration configuration = GameController.Instance.Configuration;
        gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        AnimationIn();
        currentTarget = target;
        currentCallBack = callBack;

        if (promoType == WindowPromoType.Random)
            promoType = (UnityEngine.Random.value < configuration.ChanceToWinCoinsPromoVideo) ? WindowPromoType.Coins : WindowPromoType.PowerUp;
        type = promoType;

        if (type == WindowPromoType.Coins) {
            // missionID counts from zero, so with 50 coins, an increment of 10 and missionID 3 the
            // offer is 50 + 10 × 3 = 80.
            coins = configuration.AmountOfCoinsPromoVideo + configuration.IncrementOfAmountOfCoinsPerStage * PlayerDataManager.Instance.missionID;
            label.text = LanguageManager.Get("PROMO_COINS", coins);
        } else {
            // The power-up is drawn as the game-over offer draws it, clamped to the list.
            int powerUpIndex = configuration.SortablePowerUpsIndex.GetRandomValue();
            // GetRandomValue includes Max: a range of 0 to 5 over 4 power-ups can roll 5, which
            // becomes index 3, the last one.
            if (powerUpIndex >= configuration.PowerUps.Count)
                powerUpIndex = configuration.PowerUps.Count - 1;
            powerUp = configuration.PowerUps[powerUpIndex];
            Icon.sprite = powerUp.Icon;
            label.text = LanguageManager.Get("PROMO_POWERUP", LanguageManager.Get("POWERUP_" + powerUp.ID));
        }
    }

    public void confirmForm () {
        ShowOptions options = new ShowOptions();
        options.resultCallback = OnVideoResult;
        // The window stays open while the video plays; only the result callback closes it.
        Advertisement.Show(GameController.Instance.Configuration.RewardPromoVideoZone, options);
    }

	public void rejectForm () {
        AnimationOut();
    }
    #endregion

    #region Private Methods ##################################################
    void OnVideoResult (ShowResult result) {
        switch (result)
        {
            case ShowResult.Finished:
                if (type == WindowPromoType.Coins) {
                    PlayerDataManager.Instance.EarnMoney(coins);
                    NotificationController.Instance.AddNotification("NOTIFICATION_RECEIVEGOLD", LanguageManager.Get("NOTIFICATION_RECEIVEGOLD", coins), Notification.TypeOf.videoReward, true);
                } else {
                    GameController.Instance.winPowerUp(powerUp);
                    NotificationController.Instance.AddNotification("NOTIFICATION_RECEIVEPOWERUP", LanguageManager.Get("NOTIFICATION_RECEIVEPOWERUP", LanguageManager.Get("POWERUP_" + powerUp.ID)), Notification.TypeOf.videoReward, true);
                }
                // Only a finished video is counted and checked for its achievement, and the save
                // comes after the reward so it holds both.
                PlayerDataManager.Instance.WatchedVideo();
                GameController.Instance.Achievements.CheckWatchedVideosAchievements();
                GameController.Instance.Save();
                break;
            case ShowResult.Skipped:
                NotificationController.Instance.AddNotification("NOTIFICATION_VIDEO_NOT_WATCHED", LanguageManager.Get("NOTIFICATION_VIDEO_NOT_WATCHED"), Notification.TypeOf.videoReward, true);
                break;
            case ShowResult.Failed:
                NotificationController.Instance.AddNotification("NOTIFICATION_FAIL_VIDEO", LanguageManager.Get("NOTIFICATION_FAIL_VIDEO"), Notification.TypeOf.videoReward, true);
                break;
        }
        // A skipped or failed video closes the offer too, so it cannot be retried from this
        // window.
        AnimationOut();
    }

    void DestroyAlert () {
        if (currentTarget)
            currentTarget.SendMessage (currentCallBack);

        if (gameObject)
            Destroy(gameObject);
	}

	void AnimationIn () {
        Sequence AnimationIn = DOTween.Sequence();
        // Both From tweens set their start value when they are made, so the window waits a canvas
        // height below its place while the backdrop fades in for 0.3 s, then rises for 0.3 s with
        // an OutBack overshoot.
        AnimationIn.Append(_image.DOFade(0F, 0.3F).From());
        AnimationIn.Append(window.DOLocalMoveY(-InterfaceControllerManager.Instance.currentCanvas.GetComponent<RectTransform>().rect.height, 0.3f).From().SetEase(Ease.OutBack));
    }

	void AnimationOut () {
        var AnimationOut = DOTween.Sequence();
        // This runs in reverse order: the window drops for 0.3 s, the backdrop fades out for 0.5
        // s, and then DestroyAlert calls the opener and destroys the window.
        AnimationOut.Append(window.DOLocalMoveY(-InterfaceControllerManager.Instance.currentCanvas.GetComponent<RectTransform>().rect.height, 0.3f));
        AnimationOut.Append(_image.DOFade(0F, 0.5F));
        AnimationOut.AppendCallback(DestroyAlert);
    }
    #endregion
}
