/*
 * A two-button yes/no version of the message window. initAlert sets the message and both button
 * labels and stores an optional target and method name. Either button runs the slide-down and fade
 * sequence. When the sequence ends, DestroyAlert sends the boolean answer to the target method by
 * name, then destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class windowAlertGuest : MonoBehaviour {

    public Text buttonYES;
    public Text buttonNO;
    public Text label;
    public GameObject currentTarget;
    public string currentCallBack;
    public RectTransform window;
    bool response;
    Image _image;

    #region LifeCycle ########################################################
    void Awake () {
		gameObject.SetActive(false);
		_image = GetComponent<Image>();
	}
    #endregion

    #region Public Methods ###################################################
    public void initAlert (string alertMsg, string buttonLabelYES, string buttonLabelNO, GameObject target = null, string callBack = null) {
		gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        AnimationIn();
        buttonYES.text = buttonLabelYES;
        buttonNO.text = buttonLabelNO;
        label.text = alertMsg;
        currentTarget = target;
        currentCallBack = callBack;
    }

	public void confirmForm() {
        AnimationOut();
        // Set after the sequence starts, which still works because the answer is read only when
        // the sequence ends.
        response = true;
    }

    public void rejectForm()
    {
        AnimationOut();
        response = false;
    }
    #endregion

    #region Private Methods ##################################################
    void DestroyAlert () {
        if (currentTarget)
            currentTarget.SendMessage (currentCallBack,response);
        
        if (gameObject)
            Destroy(gameObject);
	}

	void AnimationIn () {
        Sequence AnimationIn = DOTween.Sequence();
        AnimationIn.Append(_image.DOFade(0F, 0.3F).From());
        AnimationIn.Append(window.DOLocalMoveY(-InterfaceControllerManager.Instance.currentCanvas.GetComponent<RectTransform>().rect.height, 0.3f).From().SetEase(Ease.OutBack));
    }

	void AnimationOut () {
        var AnimationOut = DOTween.Sequence();
        // Slides the window down by the current canvas height, then fades the backdrop, and the
        // callback is added after both.
        AnimationOut.Append(window.DOLocalMoveY(-InterfaceControllerManager.Instance.currentCanvas.GetComponent<RectTransform>().rect.height, 0.3f));
        AnimationOut.Append(_image.DOFade(0F, 0.5F));
        AnimationOut.AppendCallback(DestroyAlert);
    }
    #endregion
}
