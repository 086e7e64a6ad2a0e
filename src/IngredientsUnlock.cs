/*
 * Shows a box that drops in, opens by itself and presents newly unlocked ingredient icons one
 * after another before fading away. Awake records the resting position and hides the object; Init
 * pauses gameplay, resets position, alpha and state, then drops the box to mid-height and calls
 * GetItens when the drop ends. GetItens fades the box and starts AnimateIngredients, which spawns
 * a fading, growing icon for each ingredient it finds, staggered half a second apart. The last
 * sequence triggers AnimateOut, and DestroyTransition then unpauses, notifies the rush controller
 * and hides the object for reuse.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

public class IngredientsUnlock : MonoBehaviour
{

    public GameObject box;
    private Vector2 startPosition;
    private Vector2 endPosition;
    public Sprite LEFT;
    public Sprite RIGHT;
    private RectTransform rect;
    public AudioClip InSound;
    public AudioClip OutSound;
    public bool IsActive = true;

    private SoundEffect soundeffect;
    private AudioSource itemSound;
    public GameObject ingredientPrefab;
    private Tween tween;

    private List<string> ingredientsToUnlock;

    private CanvasGroup canvas;
    private RectTransform rectTransform;
    private bool isEmpty = true;

    private void Awake()
    {
        soundeffect = GetComponent<SoundEffect>();
        itemSound = GetComponent<AudioSource>();
        canvas = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
        startPosition = rectTransform.anchoredPosition;
        gameObject.SetActive(false);
    }

    public void Init(RectTransform main,
        List<string> ingredients)
    {
        GamePlayController.Instance.Pause();
        // Stops a pulse or fade still running from an earlier showing, since the object is reused
        // rather than destroyed.
        if (tween != null && tween.IsPlaying())
            tween.Kill();
        rectTransform.anchoredPosition = startPosition;
        endPosition = new Vector2(startPosition.x, main.rect.height / 2);
        box.GetComponent<CanvasGroup>().alpha = 1;
        canvas.alpha = 1;
        gameObject.SetActive(true);
        ingredientsToUnlock = ingredients;
        soundeffect.audioClip = InSound;
        soundeffect.PlaySound();
        transform.DOScale(new Vector2(2, 2),
            0.5f).From();
        rectTransform.DOAnchorPos(endPosition,
            1f).SetEase(Ease.OutBounce).OnComplete(GetItens);
        isEmpty = false;
    }

    private void AnimateBox()
    {
        tween = box.transform.DOScale(new Vector3(1.1f, 1.1f),0.5f)
            .SetLoops(-1, LoopType.Yoyo);
    }

    public void GetItens()
    {
        if (!isEmpty)
        {
            isEmpty = true;
            itemSound.Play();
            tween.Kill();
            // The box fade waits half a second; its OnStart launches the icon sequences as the
            // fade begins.
            tween = box.GetComponent<CanvasGroup>().DOFade(0,0.2f).SetDelay(.5f).OnStart(AnimateIngredients);
        }
    }

    private void AnimateIngredients()
    {
        var i = 0;

        PizzaConfiguration pizzaConf = GameController.Instance.Configuration.Pizzas;

        Ingredient ingredient;
        foreach (string ingredientName in ingredientsToUnlock) {

            ingredient = pizzaConf.FindIngredient(ingredientName);

            if (ingredient != null) {

	            var ingr=
					Instantiate(ingredientPrefab);
				ingr .transform.SetParent(
		            transform, false);
		        	ingr.GetComponent<Image>().sprite = ingredient.MenuIcon;

				var seq = DOTween.Sequence();
				seq.Append(ingr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).From());
				seq.Append(ingr.transform.DOScale(new Vector3(2, 2), 0.5f));
				seq.Join(ingr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetDelay(0.3f));
				seq.OnComplete(() => Destroy(ingr));
				// Example with three names: the icons start at 0, 0.5 and 1 s, and the third
				// sequence, reached with i at 2, gets AnimateOut appended.
				seq.PrependInterval(i * 0.5f);
				if (i < ingredientsToUnlock.Count - 1) {
					i++;
				} 
				else 
				{
					seq.AppendCallback(AnimateOut);
				}
			}
        }
    }

    private void AnimateOut()
    {
        tween = canvas.DOFade(0,1f).OnComplete(DestroyTransition);
    }

    private void DestroyTransition()
    {
        GamePlayController.Instance.Unpause();
        GamePlayController.Instance.RushController.CallBackUnlockIngredients();
        gameObject.SetActive(false);
    }
}
