/*
 * Plays the Blink animator state after a random wait taken from maxTime and minimumTime. Blink
 * itself schedules nothing, so EndBlink must be called to return to Default and schedule the next
 * blink.
 */
using UnityEngine;

public class BlinkRandom : MonoBehaviour
{
    public float maxTime;
    public float minimumTime;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        RandomBlink();
    }

    private void RandomBlink()
    {
        float timerToBlink = Random.Range(maxTime, minimumTime);
        Invoke("Blink", timerToBlink);
    }

    private void Blink()
    {
        animator.Play("Blink");
    }

    public void EndBlink()
    {
        animator.Play("Default");
        RandomBlink();
    }
}
