/*
 * Fades the attached Text to transparent and back forever, with each half-cycle lasting interval
 * seconds, and exposes Stop, Pause and Play for that tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlinkText : MonoBehaviour
{
    public float interval;
    private Tween tween;

    // Use this for initialization
    void Start()
    {
        tween = GetComponent<Text>().DOFade(0, interval).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// After Kill the tween is gone, so Pause and Play no longer affect it.
    /// </summary>
    public void Stop()
    {
        tween.Kill();
    }


    public void Pause()
    {
        tween.Pause();
    }


    public void Play()
    {
        tween.Play();
    }
}
