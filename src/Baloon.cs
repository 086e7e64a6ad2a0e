/*
 * Shows a speech balloon. Talk localizes the text, pops the balloon in, starts the mouth animation
 * and talk sound, and types the text out over a time based on its length. When typing ends it
 * stops the mouth, plays the after sound, and after delay seconds asks the stage controller for
 * the next talk. FillTalk skips the typing, Hide cancels everything pending, and UnsetMain stops
 * the follow-up call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Baloon : MonoBehaviour
{
    public Text label;
    public string text;
    public Animator mouth;
    public float delay;

    private float duration;
    private TalkStageController main;

    public bool isCompleted;
    public bool startedTalking;
    private Sequence mySequence;
    public AudioSource AfterBallonSound;
    public AudioSource DuringTalkSound;

    public float textVelocity = 1f;
    public float VoicePitch = 1f;

    private string talkText;

    private void Awake()
    {
        gameObject.SetActive(false);
        label.text = string.Empty;
    }

    public void Talk(TalkStageController controller)
    {
        talkText = LanguageManager.Get(text);
        // Two fixed steps per character, divided by textVelocity. For 30 characters, a
        // fixedDeltaTime of 0.02 and velocity 1, the typing takes 1.2 seconds.
        duration = (talkText.Length * 2) * Time.fixedDeltaTime / textVelocity;
        main = controller;
        isCompleted = false;
        startedTalking = false;
        gameObject.SetActive(true);

        mySequence = DOTween.Sequence();
        // From makes the balloon scale up from zero to its current scale.
        mySequence.Append(transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack));
        mySequence.AppendCallback(StartTalking);
        mySequence.Append(label.DOText(talkText, duration).SetEase(Ease.Linear));
        mySequence.AppendCallback(StopTalking);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        CancelInvoke("CallBack");
        if (mySequence != null)
        {
            mySequence.Kill();
        }

        if (AfterBallonSound != null && AfterBallonSound.isPlaying)
        {
            AfterBallonSound.Stop();
            AfterBallonSound.DOFade(0, 0.1f).OnComplete(() =>
            {
                AfterBallonSound.Stop();
            });
        }

        if (DuringTalkSound != null && DuringTalkSound.isPlaying)
        {
            DuringTalkSound.DOFade(0, 0.1f).OnComplete(() =>
            {
                DuringTalkSound.Stop();
            });
        }
    }

    private void StartTalking()
    {
        mouth.Play("Talk");

        if (DuringTalkSound != null)
        {
            DuringTalkSound.pitch = VoicePitch;
            DuringTalkSound.volume = 0;
            DuringTalkSound.DOFade(1, 0.1f);
            DuringTalkSound.Play();
        }

        startedTalking = true;
    }

    public void FillTalk()
    {
        if (mySequence != null)
        {
            // Subtracts the time already spent, including the pop-in, so the wait before the next
            // talk stays close to what full typing would have taken. Kill(false) ends the sequence
            // without completing it, so its StopTalking callback does not also fire.
            duration -= mySequence.Elapsed(true);
            mySequence.Kill(false);
        }

        if (!startedTalking)
        {
            startedTalking = true;
            // If the skip happens during the pop-in, the killed sequence leaves the scale partway,
            // so it is brought back to one here.
            transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }

        label.text = talkText;
        StopTalking(duration + delay);
    }

    private void StopTalking()
    {
        StopTalking(delay);
    }

    private void StopTalking(float completeDelay)
    {
        isCompleted = true;
        mouth.Play("Default");
        // Scheduled by method name so that Hide can cancel it with CancelInvoke("CallBack").
        Invoke("CallBack", completeDelay);

        if (DuringTalkSound != null && DuringTalkSound.isPlaying)
        {
            DuringTalkSound.DOFade(0, 0.1f).OnComplete(() =>
            {
                DuringTalkSound.Stop();
            });
        }

        if (AfterBallonSound != null)
        {
            AfterBallonSound.Play();
        }
    }

    public void UnsetMain()
    {
        main = null;
    }

    /// <summary>
    /// After UnsetMain, the delayed callback does nothing.
    /// </summary>
    private void CallBack()
    {
        if (main != null)
        {
            main.CallNextTalk();
        }
    }
}
