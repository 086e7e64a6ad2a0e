/*
 * Shows a detail pop-up for one Improvement and returns the player's buy decision to whoever
 * opened it. initAlert fills the name, description, bonus and price texts from the Improvement and
 * localized strings, shows the lock overlay when its required stage is above the player's mission,
 * and plays the fade and scale-in. A buy goes through a second confirmation window, whose answer
 * comes back to callBackAlert, while rejectForm answers false directly. Either path stores the
 * answer in response and starts the closing tween, and when the fade completes DestroyAlert sends
 * the answer to the caller's target method by name, then destroys the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class popupImprovement : MonoBehaviour {

	public UnityEngine.UI.Text Name;
	public UnityEngine.UI.Text About;
    public UnityEngine.UI.Text Bonus;
    public UnityEngine.UI.Text Price;
    public UnityEngine.UI.Image Icon;
    public GameObject window;
    public GameObject locked;

    public Improvement id;
    public string currentCallBack;
    public GameObject currentTarget;
    public GameObject Btn;

    /// <summary>
    /// The answer for the caller, set just before AnimationOut so that DestroyAlert can read it
    /// once the fade ends.
    /// </summary>
    bool response;
    Image _image;

    #region LifeCycle ########################################################
    /// <summary>
    /// The pop-up starts hidden until initAlert activates it, and _image is the backdrop that fades
    /// in and out.
    /// </summary>
    void Awake () {
		gameObject.SetActive(false);
		_image = GetComponent<Image>();
	}
    #endregion

    #region Public Methods ###################################################
    public void initAlert (Improvement reference, GameObject target = null, string callBack = null) {
        this.id = reference;
        gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        this.Icon.sprite = this.id.Icon;
        this.Name.text = LanguageManager.Get("IMPROVEMENT_"+this.id.ID);
		// Oven improvements add capacity and cooking-time text, read from the OvenConfiguration on
		// their prefab.
		if(id.Type == Improvement.TypeOf.Oven){
			OvenConfiguration oven = this.id.Prefab.GetComponent<OvenConfiguration>();
			this.About.text = LanguageManager.Get("IMPROVEMENT_ABOUT_"+this.id.ID) + LanguageManager.Get("IMPROVEMENT_OVEN_DEFINITION",oven.PizzasSimultaneously,oven.DurationToCook);
		}else{
			this.About.text = LanguageManager.Get("IMPROVEMENT_ABOUT_"+this.id.ID);
		}
        this.currentTarget = target;
        this.currentCallBack = callBack;

        if (id.StageRequired > PlayerDataManager.Instance.missionID)
            this.locked.SetActive(true);
        else
            this.locked.SetActive(false);

        // An improvement that is already active hides the buy button and the price.
        if (reference.IsActive) {
            Btn.SetActive(false);
            Price.gameObject.SetActive(false);
        } else {
            Btn.SetActive(true);
            this.Price.text = LanguageManager.Format("{0:N0}",reference.Price);
        }

		// Ovens show no bonus line; other improvements show the fixed profit and the interval that
		// GetTime formats.
		if (id.Type == Improvement.TypeOf.Oven) {
			Bonus.gameObject.SetActive (false);
		} else {
			this.Bonus.text = LanguageManager.Get ("BONUS_IMPROVEMENT", id.FixedProfit, GetTime ());
		}
        AnimationIn();
    }

    /// <summary>
    /// Turns TurnsToProfit times the configured TimeToFixedProfit into a localized duration.
    /// seconds / 60 is integer division, so the value is already truncated before CeilToInt: 150 s
    /// gives minute 2. Hours appear only when minute is above 60, so 7200 s gives hour 2, while
    /// exactly 3600 s gives minute 60 and takes the minutes branch. Totals of 60 s or less are
    /// shown in seconds.
    /// </summary>
    string GetTime(){
        int seconds = id.TurnsToProfit * GameController.Instance.Configuration.TimeToFixedProfit;
        float minute = Mathf.CeilToInt(seconds / 60);
        float hour = Mathf.FloorToInt(minute / 60);
        string time;
        if (minute > 60)
        {
            if (hour == 1)
            {
                time = LanguageManager.Get("BONUS_HOUR");
            }
            else
            {
                time = LanguageManager.Get("BONUS_HOURS", hour);
            }
        }
        else if (seconds > 60)
        {
            if (minute == 1)
            {
                time = LanguageManager.Get("BONUS_MINUTE");
            }
            else
            {
                time = LanguageManager.Get("BONUS_MINUTES", minute);
            }
        }else
        {
            if (seconds == 1)
            {
                time = LanguageManager.Get("BONUS_SECOND");
            }
            else
            {
                time = LanguageManager.Get("BONUS_SECONDS", seconds);
            }
        }
        return time;
    }

    public void confirmForm ()
    {
        // Players whose missionID has reached StageRequired get the buy confirmation, which
        // answers through SendMessage to callBackAlert on this object. Other players get a notice
        // naming the required stage, and the pop-up stays open.
        if (PlayerDataManager.Instance.missionID >= id.StageRequired){   
            InterfaceControllerManager.Instance.alertController.initAlertWindowGuest(LanguageManager.Get("GUEST_BILLINGCONFIRM"), LanguageManager.Get("GUEST_BUY"), LanguageManager.Get("GUEST_CANCEL"), gameObject, "callBackAlert");
        }else {
            InterfaceControllerManager.Instance.alertController.initAlertWindow(string.Format(LanguageManager.Get("NOTIFICATION_STAGEREQUEST"), id.StageRequired), LanguageManager.Get("GUEST_CONFIRMATION"));
        }
	}

    public void callBackAlert(bool isBuying)
    {
        response = isBuying;
        AnimationOut();
    }

	public void rejectForm() {
        response = false;
		AnimationOut();
	}
    #endregion

    #region Private Methods ##################################################
    void DestroyAlert () {
        if (currentTarget)
            currentTarget.SendMessage (currentCallBack, response);
        
        if (gameObject)
            Destroy(gameObject);
	}

	void AnimationIn () {
		// From() tweens from the given values to the current ones, so the backdrop fades in from
		// zero alpha and the window grows from zero size with an overshoot.
		_image.DOFade(0F,0.3F).From();
        window.transform.DOScale(Vector3.zero,0.5F).From().SetEase(Ease.OutBack);
	}

	void AnimationOut () {
        // Shrinks the window while the backdrop fades, and DestroyAlert runs only when the 0.5 s
        // fade completes.
        window.transform.DOScale(Vector3.zero, 0.3F);
		_image.DOFade(0F,0.5F).OnComplete(DestroyAlert);
	}
    #endregion


}
