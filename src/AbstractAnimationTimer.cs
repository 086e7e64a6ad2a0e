/*
 * Plays a legacy Animation clip as a timer bar, scaling its speed so that one pass lasts the
 * requested duration. When the game controller raises pause it sets the speed to zero, and on
 * resume it restores OriginalSpeedFactor. Subclasses call PlayTimer to start or restart the bar
 * and Stop to end it.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public abstract class AbstractAnimationTimer: MonoBehaviour
{
    public string animationName = "TimeBar";
    public float OriginalSpeedFactor = 1;
    protected float duration;

    protected void Start()
    { 
        GamePlayController.Instance.onGamePause += Pause;
        GamePlayController.Instance.onGameResume += Resume;
    }

    public void UpdateAnimationSpeed(float speedFactor)
    {
        // Speed is factor divided by duration. For a one-second clip with duration 4 and factor 1,
        // the speed is 0.25, so the clip takes 4 seconds. PlayTimer must have set duration first,
        // because a zero duration gives an infinite speed.
        GetComponent<Animation>()[animationName].speed = speedFactor / duration;
    }

    protected void PlayTimer(float duration)
    {
        this.duration = duration;
        UpdateAnimationSpeed(OriginalSpeedFactor);

        // A clip that is already playing is rewound to its start instead of being played again.
        if (GetComponent<Animation>().isPlaying)
        {
            GetComponent<Animation>().Rewind();
        }
        else
        {
            GetComponent<Animation>().Play(animationName);
        }
    }

    protected void Pause()
    {
        if (GetComponent<Animation>().isPlaying)
        {
            UpdateAnimationSpeed(0);
        }
    }

    protected void Resume()
    {
        if (GetComponent<Animation>().isPlaying)
        {
            UpdateAnimationSpeed(OriginalSpeedFactor);
        }
    }

    protected void Stop()
    {
        GetComponent<Animation>().Stop();
    }
}
