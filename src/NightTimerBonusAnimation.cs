/*
 * Animates a bonus-time bar that grows from the timer's current fill to full, then flies a bonus
 * label to the coin display and hands the bonus to GamePlayController. Start wires the game's
 * pause and resume events to the IsActive flag and, outside pizza rush, hides the object. Update
 * keeps the container width tied to Timer.fillAmount while active and animating. Animate starts
 * the fill and resize tweens, whose start and end callbacks show the effects and then apply the
 * bonus. CountTimeRush plays a short flash, and only one such flash tween runs at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NightTimerBonusAnimation : MonoBehaviour {

    public Image Timer;
    public AudioClip CounterSound;
    public AudioClip DoneSound;
    private AudioSource audiosource;
    public Image ProgressSprite;
    public RectTransform Container;
    public GameObject combo;
    public GameObject Coin;
    public GameObject Hit;
    public float Delay;

    int bonus;
    float duration;
    bool IsActive;
    bool IsAnimating;
    Vector2 size;
    float initialWidth;
  
    Tween tween ;

    CanvasGroup canvas;
    void Start()
    {
        size = Container.sizeDelta;
        initialWidth = Container.rect.width;
        canvas = GetComponent<CanvasGroup>();
        audiosource = GetComponent<AudioSource>();
     
        GamePlayController.Instance.onGamePause += SelfDeactivate;
        GamePlayController.Instance.onGameResume += SelfActivate;

        SelfActivate();
        // In pizza rush the bar stays enabled but invisible, so it tracks the timer from the
        // start.
        if (GamePlayController.Instance.isPizzaRush)
        {
            IsAnimating = true;
            canvas.alpha = 0f;

        }
        else
        {
            gameObject.SetActive(false);
        }
    }


    void Update()
    {
        if (IsActive)
        {
            // A negative width offset shrinks the container by the emptied share of the timer:
            // with initialWidth 200 and fillAmount 0.75 the offset is -50.
            if (IsAnimating)
                Container.sizeDelta = new Vector2(-(initialWidth * (1 - Timer.fillAmount)), size.y);
        }
        
    }
    void SelfDeactivate()
    {
        IsActive = false;
    }

    void SelfActivate()
    {
        IsActive = true;
    }


    public void UpdateAnimationPosition()
    {
        Container.sizeDelta = new Vector2(-(initialWidth * (1 - Timer.fillAmount)), size.y);
    }
    public void Animate(int value)
    {
        bonus = value;

        float add = initialWidth * (1 - Timer.fillAmount);
        Container.sizeDelta = new Vector2(-add, size.y);

        // Duration scales with the share still to fill and is capped at one second: fill 0.5 gives
        // 0.75 s, while fill 0.2 would give 1.2 s and is cut to 1 s.
        duration = 1.5f * (1-Timer.fillAmount);

        if (duration > 1f)
            duration = 1f;
     
        // Both tweens share Delay and duration, so the fill and the container width finish
        // together.
        ProgressSprite.DOFillAmount(1, duration).SetDelay(Delay).OnStart(ShowAnimationParticles).OnComplete(HideAnimationParticles);
        Container.DOSizeDelta(new Vector2(size.x, size.y), duration).SetDelay(Delay);

    }

    void ShowAnimationParticles()
    {
        // The object may have been deactivated in Start, so it is enabled again before the
        // animator plays.
        gameObject.SetActive(true);

        GetComponent<Animator>().Play("AnimaBarra");
        audiosource.clip = CounterSound;
        audiosource.Play();
    }


    void HideAnimationParticles()
    {
        audiosource.clip = DoneSound;
        audiosource.Play();
        canvas.DOFade(0f, .2f);
        GameObject bonusLabel = Instantiate(combo);
        bonusLabel.GetComponent<Text>().text = LanguageManager.Get("GAME_BONUSTIME", bonus);
        bonusLabel.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);
        bonusLabel.transform.position = Hit.transform.position;

        bonusLabel.transform.localScale = new Vector3(.8f, .8f);
        bonusLabel.transform.DOScale(Vector3.zero, 1f).SetEase(Ease.InExpo);
        // The bonus is applied only once the label has reached the coin, through SetBonnusXp.
        bonusLabel.transform.DOMove(Coin.transform.position, 1f).SetEase(Ease.InExpo).OnComplete(SetBonnusXp);
    }

    void SetBonnusXp()
    {
        GamePlayController.Instance.SetBonusTime(bonus);
        GamePlayController.Instance.EndSetBonus();
    }

    public void CountTimeRush()
    {
        // A non-null tween means a flash is still running, so further calls are ignored until
        // KillCountTimeRushTween clears it.
        if (tween == null)
        {
            GetComponent<Animator>().Play("AnimaBarra");
            canvas.alpha = 1f;
            tween = canvas.DOFade(0f, .2f).SetDelay(.2f).OnComplete(KillCountTimeRushTween);
        }

    }
    void KillCountTimeRushTween()
    {
        tween = null;
    }
}
