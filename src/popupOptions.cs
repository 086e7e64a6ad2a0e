/*
 * AlertController instantiates this window under the current canvas and calls initAlert, which
 * stores the opener and callback name, matches the two off-markers to PlayerDataManager and plays
 * the entry tweens. The toggles change and save settings while the window is open. confirmForm
 * starts the exit tweens, and the end of the fade calls the opener and then destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Options pop-up: music and sound effects on or off, applied to the mixer and saved at once; the
/// opener is called with no arguments once it has closed.
/// </summary>
public class popupOptions : MonoBehaviour {

    public GameObject window;
    public GameObject MusicOff;
    public GameObject SoundFxOff;
    public string currentCallBack;
    public GameObject currentTarget;

    Image _image;

    #region LifeCycle ########################################################
    void Awake () {
		// Hidden as soon as it is created; only initAlert shows it again.
		gameObject.SetActive(false);
		_image = GetComponent<Image>();
	}
    #endregion

    #region Public Methods ###################################################
    public void initAlert (GameObject target = null, string callBack = null) {
        gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        currentTarget = target;
        currentCallBack = callBack;
        UpdateToggles();
        AnimationIn();
    }

    public void ToggleMusic () {
        // The flag is flipped first so the mixer and the markers read the new value, and the save
        // follows at once.
        PlayerDataManager.Instance.Music = !PlayerDataManager.Instance.Music;
        GameController.Instance.Mixer.ChangeMusicVolume(PlayerDataManager.Instance.Music);
        UpdateToggles();
        GameController.Instance.Save();
    }

    public void ToggleSoundFx () {
        PlayerDataManager.Instance.SoundFx = !PlayerDataManager.Instance.SoundFx;
        GameController.Instance.Mixer.ChangeSoundFxVolume(PlayerDataManager.Instance.SoundFx);
        UpdateToggles();
        GameController.Instance.Save();
    }

    public void confirmForm () {
        AnimationOut();
    }
    #endregion

    #region Private Methods ##################################################
    void UpdateToggles () {
        MusicOff.SetActive(!PlayerDataManager.Instance.Music);
        SoundFxOff.SetActive(!PlayerDataManager.Instance.SoundFx);
    }

    void DestroyAlert () {
        // A missing or destroyed opener gets no call; SendMessage reaches a method of that name on
        // any of its components, private ones too.
        if (currentTarget)
            currentTarget.SendMessage(currentCallBack);

        if (gameObject)
            Destroy(gameObject);
    }

    void AnimationIn () {
        _image.DOFade(0F, 0.3F).From();
        window.transform.DOScale(Vector3.zero, 0.5F).From().SetEase(Ease.OutBack);
    }

    void AnimationOut () {
        window.transform.DOScale(Vector3.zero, 0.3F);
        // The scale and the fade run side by side, and the end of the longer 0.5 s fade closes the
        // window.
        _image.DOFade(0F, 0.5F).OnComplete(DestroyAlert);
    }
    #endregion
}
