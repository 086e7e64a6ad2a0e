/*
 * Fades a tutorial overlay in when it starts and out on Hide, calling caller-supplied callbacks
 * when the fade-in begins and when the fade-out ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class OverlayTutorial : MonoBehaviour {

    CanvasGroup canvas;
    public Text textMessage;
    public GameObject referenceToObject;


    void Awake()
    {
        canvas = GetComponent<CanvasGroup>();
    }

    void Start()
    {
        // From() runs the fade from alpha 0 up to the current value; the start callback is read
        // here, so it must be assigned before Start runs.
        canvas.DOFade(0f, 1f).From().SetDelay(.1f).OnStart(tweenStartCallback);
    }

    public void Hide(){
        canvas.DOFade(0f, 1f).SetDelay(.5f).OnComplete(tweenEndCallback);
    }

    public TweenCallback tweenStartCallback { get; set; }
    public TweenCallback tweenEndCallback { get; set; }
}
