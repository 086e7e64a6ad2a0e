/*
 * Gift popup for a power-up. initAlert shows it with a fade, a popping gift and an endless pulse
 * on the gift image. OpenGift stops the pulse and plays the reveal. When the icon's fade ends,
 * confirmForm grants the power-up and shrinks and fades the popup, which then sends the optional
 * callback to the target and destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class popupGift : MonoBehaviour {

    public Image Icon;
    private CanvasGroup _canvas;
    public PowerUp id;
    public string currentCallBack;
    public GameObject currentTarget;
    public GameObject Gift;
    public GameObject GiftImage;
    public GameObject Cover;
    public CanvasGroup Titles;
    private Tweener tween;

    void Awake()
    {
        this._canvas = GetComponent<CanvasGroup>();
    }

    public void initAlert (PowerUp reference, GameObject target = null, string callBack = null) {
        this.id = reference;
        this.gameObject.SetActive(true);
        this.GetComponent<AudioSource>().Play();
        this.Icon.sprite = id.Icon;
        this.currentTarget = target;
        this.currentCallBack = callBack;
        this.AnimationIn();
        Gift.transform.DOScale(Vector3.zero, 0.5f).From()
            .SetEase(Ease.OutBack)
            .SetDelay(0.3f);

        // Kept so OpenGift can kill it, since a loop count of -1 never ends on its own.
        tween = GiftImage.transform.DOScale(new Vector3(1.1f,1.1f), 0.5f)
            .SetDelay(1)
            .SetLoops(-1, LoopType.Yoyo);
    }

    public void OpenGift()
    {
        tween.Kill();
        Cover.transform.DOLocalMoveY(400, 0.5f, false);
        Titles.DOFade(0, 0.5f);
        Icon.transform.DOScale(new Vector3(2,2), 0.5f).SetDelay(0.6f);
        Icon.DOFade(0, 1).SetDelay(0.5f).SetDelay(0.6f).OnComplete(confirmForm);
    }

    public void confirmForm () {
        GameController.Instance.winPowerUp(id);
        this.AnimationOut();
    }

    private void DestroyAlert () {
        // A destroyed or missing target is skipped by Unity's object bool check.
        if (this.currentTarget)
        {
            this.currentTarget.SendMessage(this.currentCallBack);
        }
        if (this.gameObject)
        {
            Destroy(this.gameObject);
        }
    }

    private void AnimationIn () {
        this._canvas.DOFade(0, 0.3f).From();
    }

    private void AnimationOut () {
        this.Gift.transform.DOScale(Vector3.zero, 0.3f);
        this._canvas.DOFade(0, 0.5f)
            .OnComplete(DestroyAlert);
    }
}
