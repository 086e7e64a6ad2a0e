/*
 * A general message window with one button. initAlert sets the texts and stores an optional target
 * and method name. confirmForm runs the closing sequence, which slides the window down by the
 * current canvas height, fades the backdrop, then calls the method by name with no argument and
 * destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class windowAlert : MonoBehaviour {

    public Text button;
    public Text label;
    public GameObject currentTarget;
    public string currentCallBack;
    Image _image;
    public RectTransform window;

    #region LifeCycle ########################################################
    void Awake () {
		gameObject.SetActive(false);
		_image = GetComponent<Image>();
	}
    #endregion

    #region Public Methods ###################################################
    public void initAlert (string alertMsg, string buttonLabel, GameObject target = null, string callBack = null) {
		gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        AnimationIn();
        button.text = buttonLabel;
        label.text = alertMsg;
        currentTarget = target;
        currentCallBack = callBack;
    }

	public void confirmForm() {
		AnimationOut();
	}
    #endregion

    #region Private Methods ##################################################
    void DestroyAlert () {
        if (currentTarget)
            currentTarget.SendMessage (currentCallBack);
        
        if (gameObject)
            Destroy(gameObject);
	}

	void AnimationIn () {
        Sequence AnimationIn = DOTween.Sequence();
        AnimationIn.Append(_image.DOFade(0F, 0.3F).From());
        // The window starts one canvas height below its place and rises with an overshoot after
        // the backdrop fade, so the entry takes 0.6 s in all.
        AnimationIn.Append(window.DOLocalMoveY(-InterfaceControllerManager.Instance.currentCanvas.GetComponent<RectTransform>().rect.height, 0.3f).From().SetEase(Ease.OutBack));
    }

	void AnimationOut () {
        var AnimationOut = DOTween.Sequence();
        AnimationOut.Append(window.DOLocalMoveY(-InterfaceControllerManager.Instance.currentCanvas.GetComponent<RectTransform>().rect.height, 0.3f));
        AnimationOut.Append(_image.DOFade(0F, 0.5F));
        // Added last, so the callback runs only after both tweens have finished.
        AnimationOut.AppendCallback(DestroyAlert);
	}
    #endregion
}
