/*
 * Pops a gift box into the play area, lets the player open it, and hands a randomly chosen
 * power-up to the rush controller. Init pauses gameplay, plays the drop-in sound and animation and
 * picks the prize at once; AnimateBox then pulses the box until GetItens opens it. Opening kills
 * the pulse and runs AnimateOut, whose delayed tweens show the prize icon through ShowIcon and end
 * in DestroyGift, which reports the prize, unpauses and destroys the object. The isEmpty flag is
 * false only between Init and the first GetItens, which keeps the box from being opened twice.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Gift: MonoBehaviour
{
    public GameObject box;
    public Image icon;
    public AudioClip InSound;
    public AudioClip OutSound;


    private PizzaRushController _parent;

    public bool IsActive = true;
    /// <summary>
    /// Starts true so a tap before Init does nothing; Init clears it and GetItens sets it again.
    /// </summary>
    private bool isEmpty = true;
    private SoundEffect soundEffect;
    private AudioSource itemSound;
    private Tween tween;
    private PowerUp gift;
    private RectTransform MainRect;

    private void Awake()
    {
        soundEffect = GetComponent<SoundEffect>();
        itemSound = GetComponent<AudioSource>();
        icon.gameObject.SetActive(false);
    }

    public void Init(PizzaRushController main)
    {
        // Gameplay stays paused until DestroyGift runs Unpause, so the whole out-animation
        // must reach its OnComplete.
        GamePlayController.Instance.Pause();
        MainRect = main.GetComponent<RectTransform>();
        soundEffect.audioClip = InSound;
        soundEffect.PlaySound();

        // From makes the box shrink from twice its size to its current scale while it drops to a
        // point 250 units above the center of the parent's rect.
        transform.DOScale(new Vector2(2, 2),
            0.5f).From();
        transform.DOLocalMove(
            new Vector2(MainRect.rect.width / 2,
                MainRect.rect.height / 2 + 250),
            1f).SetEase(Ease.OutBounce).OnComplete(AnimateBox);
        GetSomeGift();
        isEmpty = false;
        _parent = main;
    }

    private void GetSomeGift()
    {
        var index = 0;
        if (GamePlayController.Instance.isPizzaRush)
        {
            // Random.Range with ints excludes the max, so index always falls inside the list.
            index = Random.Range(0,
                PizzaRushController.Instance.AvailablePowerUps.Count);
            gift =
                PizzaRushController.Instance.AvailablePowerUps[index];
        }
        else
        {
            var gifts = GameController.Instance.Configuration.PowerUps;
            index = Random.Range(0, gifts.Count);
            gift = gifts[index];
        }
    }

    private void AnimateBox()
    {
        // A tap during the drop-in has opened the box already: it pulses no more.
        if (isEmpty)
            return;
        tween = box.transform.DOScale(new Vector3(1.1f, 1.1f),
            0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    public void GetItens()
    {
        if (!isEmpty)
        {
            isEmpty = true;
            itemSound.Play();
            tween.Kill();
            AnimateOut();
            box.SetActive(false);
        }
    }

    private void AnimateOut()
    {
        icon.gameObject.SetActive(true);
        box.SetActive(false);
        icon.DOFade(0, 0.5f).From();
        // Timeline: the icon fades in over 0.5 s, at 1 s the object starts growing to twice its
        // size and ShowIcon swaps in the prize sprite, the icon fades out from 1.5 s, and the
        // slide starts at 1.7 s, so DestroyGift fires at about 2.2 s.
        transform.DOScale(new Vector2(2, 2), 1f).SetDelay(1).OnStart(ShowIcon);
        transform.DOLocalMove(
                new Vector2(MainRect.rect.width / 2 - 200, 0),
                0.5f)
            .SetDelay(1.7f).SetEase(Ease.OutExpo).OnComplete(
                DestroyGift);
        icon.DOFade(0, .4f).SetDelay(1.5f);
    }

    private void ShowIcon()
    {
        icon.GetComponent<Animator>().Stop();
        icon.sprite = gift.Icon;
        soundEffect.audioClip = OutSound;
        soundEffect.PlaySound();
    }

    private void DestroyGift()
    {
        _parent.CallBackGotGift(gift);
        GamePlayController.Instance.Unpause();
        Destroy(gameObject);
    }
}
