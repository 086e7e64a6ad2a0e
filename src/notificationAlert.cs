/*
 * A one-time alert. initAlert shows the message and starts a sequence that fades it in with a
 * sound, holds it for two seconds and fades it out. It then sends the optional callback to the
 * target and destroys the alert's GameObject.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class notificationAlert : MonoBehaviour {

    public GameObject currentTarget;
    public string currentCallBack;
    public Text label;
	// Use this for initialization
	void Awake () {
        this.gameObject.SetActive(false);
    }

    public void initAlert (string alertMsg, GameObject target = null, string callBack = null) {
        this.gameObject.SetActive(true);
        this.AnimationIn();
        this.label.text = alertMsg;
        this.currentTarget = target;
        this.currentCallBack = callBack;
    }

    private void DestroyAlert () {

        // Unity's null check also treats a destroyed target as absent, so no message is sent to
        // it.
        if (this.currentTarget != null) {
            this.currentTarget.SendMessage(this.currentCallBack);
        }
        if (this.gameObject != null) {
            Destroy(this.gameObject);
        }
    }

    private void AnimationIn () {
        Sequence myNotificationAnim = DOTween.Sequence();

        myNotificationAnim
            .Append(
                this.GetComponent<CanvasGroup>().DOFade(0, 0.5f).From()
                .OnStart(this.PlayAlertSound)
            )
            .Append(
                this.GetComponent<CanvasGroup>().DOFade(0, 0.5f)
                .SetDelay(2.0f)
            )
            .AppendCallback(this.DestroyAlert);
    }

    private void PlayAlertSound () {
        GetComponent<AudioSource>().Play();
    }
}
