/*
 * Drives a fading queue marker for a QueueController. Activate shows it and sets how long each
 * horizontal slide takes, AnimateToTarget moves it, and Deactivate hides it. While the marker is
 * active, the controller's hurry-up events start and stop a looping color flash. The game's pause
 * and resume events pause and replay both tweens. Burn plays a clearing animation, and
 * CallBackBurn hides the marker and hands it back to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class QueueMarker : MonoBehaviour
{
    public QueueController Controller;
    private Image imageView;
    private CanvasGroup canvas;
    private Vector3 initialPos;
    private float AnimationDuration;
    private bool wasUsed;
    /// <summary>
    /// The resting local position is captured lazily, the first time it is read or the marker is
    /// activated, and is not re-captured after that.
    /// </summary>
    public Vector3 position { get { CheckInitialPos(); return initialPos; } }
    private Tweener tween;
    private Tweener tweenIOIO;
    private bool isActive;
    public Color DangerColor;
    public Color DefaultColor;

    void Awake()
    {
        imageView = GetComponent<Image>();
        canvas = GetComponent<CanvasGroup>();
        Deactivate();
        Controller.OnHurryUpQueue += AnimateFullQueue;
        Controller.OnEndHurryUpQueue += ResetAnimateFullQueue;
    }

    void Start()
    {
        GamePlayController.Instance.onGamePause += PauseSelf;
        GamePlayController.Instance.onGameResume += ResumeSelf;
    }

    void PauseSelf()
    {
        if (tween != null && tween.IsPlaying())
        {
            tween.Pause();
        }
        if (tweenIOIO != null && tweenIOIO.IsPlaying())
        {
            tweenIOIO.Pause();
        }
    }

    void ResumeSelf()
    {
        if (tween != null && !tween.IsComplete())
        {
            tween.Play();
        }
        if (tweenIOIO != null && !tweenIOIO.IsComplete())
        {
            tweenIOIO.Play();
        }
    }

    void CheckInitialPos()
    {
        if (!wasUsed)
        {
            initialPos = transform.localPosition;
            wasUsed = true;
        }
    }

    public void AnimateFullQueue()
    {
        // The null check keeps repeated hurry-up events from stacking a second looping flash, and
        // an inactive marker ignores the event entirely.
        if (isActive && tweenIOIO == null)
        {
            // Infinite yoyo loops pulse the image between its current color and DangerColor every
            // 0.5 seconds until ResetAnimateFullQueue kills the tween.
            tweenIOIO = imageView.DOColor(DangerColor, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void ResetAnimateFullQueue()
    {
        if (tweenIOIO != null)
        {
            tweenIOIO.Kill();
        }
        tweenIOIO = null;
        imageView.color = DefaultColor;
    }

    public void AnimateToTarget(float x)
    {
        // Killing the running move first makes a new target replace an in-progress slide instead
        // of competing with it.
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
        if (imageView.transform.position.x != x)
        {
            tween = imageView.transform.DOLocalMoveX(x, AnimationDuration);
        }
    }

    public void Activate(float duration)
    {
        isActive = true;
        this.AnimationDuration = duration;
        CheckInitialPos();

        canvas.alpha = 1;
    }
    public void Burn()
    {
        GetComponent<Animator>().Play("AnimaCleanOrders");
    }
    /// <summary>
    /// Hides the marker before the controller's queue-clearing logic receives it.
    /// </summary>
    public void CallBackBurn()
    {
        Deactivate();

        Controller.CallBackClearQueue(this);
    }
    public void Deactivate()
    {
        // Resetting the flash also restores DefaultColor, so a reused marker starts without the
        // danger tint.
        ResetAnimateFullQueue();
        GetComponent<Animator>().Play("Default");

        isActive = false;
        canvas.alpha = 0;
    }
}
