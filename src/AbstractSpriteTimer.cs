/*
 * Drives an Image's fillAmount from 0 to 1, or from 1 to 0 when fillIn is false, across
 * SpeedFactor times Duration seconds, one frame at a time. It stops advancing while the game is
 * paused or ended and continues on resume. At the boundary it stops and calls the subclass's
 * OnTimerStop. It can also run a callback once, when the remaining time drops to a set threshold.
 * Subclasses start it by setting IsPlaying to true, and Reset puts the value back at the start of
 * its direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractSpriteTimer : MonoBehaviour
{
    #region Public attributes

    public float Duration;
    public Image SpriteOverlay;

    protected abstract void OnTimerStop();
    public float SpeedFactor = 1;
    /// <summary>
    /// Captured in Start so that ReleaseOriginalSpeed can undo any later change to SpeedFactor.
    /// </summary>
    private float originalSpeedFactor;
    private float currentValue;
    private bool isReporting;
    private Action OnReport;
    private float timeLeft;
    public bool fillIn = true;

    public bool IsPlaying
    {
        get;
        protected set;
    }

    public bool isActive
    {
        get;
        protected set;
    }
    #endregion

    #region Behaviour control methods

    private void Awake()
    {
        IsPlaying = false;
    }

    // Use this for initialization
    void Start()
    {
        isActive = true;
        originalSpeedFactor = SpeedFactor;

        GamePlayController.Instance.onGamePause += Pause;
        GamePlayController.Instance.onGameEnd += Pause;
        GamePlayController.Instance.onGameResume += Resume;

        Reset();
    }

    /// <summary>
    /// Arms a single report: the callback runs once and isReporting is then cleared. The same
    /// callback is returned to the caller.
    /// </summary>
    public System.Action ReportOnTimeLeft(float timeLeft, System.Action callback)
    {
        this.timeLeft = timeLeft;
        isReporting = true;
        OnReport = callback;
        return OnReport;
    }

    protected void Pause()
    {
        isActive = false;
    }


    protected void Resume()
    {
        isActive = true;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!IsPlaying || !isActive)
        {
            return;
        }

        // The step is deltaTime over SpeedFactor times Duration, so a larger SpeedFactor slows the
        // timer. With Duration 10 and SpeedFactor 1.5, a full sweep takes 15 seconds.
        if (fillIn)
            currentValue += Time.deltaTime / (SpeedFactor * Duration);
        else
            currentValue -= Time.deltaTime / (SpeedFactor * Duration);

        if (fillIn && currentValue >= 1)
        {
            currentValue = 1;
            IsPlaying = false;
            OnTimerStop();
        }
        else
        if (!fillIn && currentValue <= 0)
        {
            currentValue = 0;
            IsPlaying = false;
            OnTimerStop();
        }
        else if (isReporting && (fillIn ? 1 - currentValue : currentValue) * SpeedFactor * Duration <= timeLeft)
        {
            if (OnReport != null)
            {
                OnReport();
            }
            isReporting = false;
        }

        SpriteOverlay.fillAmount = currentValue;
    }

    protected void Reset()
    {
        if (fillIn)
        {
            currentValue = 0;
            SpriteOverlay.fillAmount = 0;
        }
        else
        {
            currentValue = 1;
            SpriteOverlay.fillAmount = 1;
        }
    }

    public void ReleaseOriginalSpeed()
    {
        SpeedFactor = originalSpeedFactor;
    }

    /// <summary>
    /// Converts seconds into a fraction of Duration, leaving SpeedFactor out, and clamps only at 1.
    /// The overlay is not redrawn here; UpdateFill or the next Update does that.
    /// </summary>
    public void AddTimeAmount(float amount)
    {
        currentValue += amount / Duration;
        if (currentValue > 1)
        {
            currentValue = 1;
        }
    }

    public void UpdateFill()
    {
        SpriteOverlay.fillAmount = currentValue;
    }

    #endregion
}
