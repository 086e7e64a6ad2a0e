/*
 * Marks one recipe ingredient slot: a checked flag with a check mark, plus a 1.3x scale pulse that
 * flags it as the next ingredient.
 */
using UnityEngine;
using DG.Tweening;

public class SlotRecipeController : MonoBehaviour {

	public bool isChecked;
    public bool isAnimating;
	public Ingredient CurrentIngredient;
	public GameObject check;
    private Tweener tweenAnimate;
	// Use this for initialization
	void Start () {
        isChecked = false;
	    check.SetActive(false);
	}

    public void Activate()
    {
        check.SetActive(false);
        isChecked = false;
        if (tweenAnimate != null)
        {
            tweenAnimate.Kill();
            
        }
        isAnimating = false;
    }

    public void Desactivate()
    {
        check.SetActive(true);
        isChecked = true;
        if (tweenAnimate != null)
        {
            tweenAnimate.Kill();
            // The slot shrinks back to normal size over 0.5 s only when a pulse tween existed.
            transform.gameObject.transform.DOScale(new Vector3(1, 1), 0.5f);
        }
        isAnimating = false;
	}

    public void AnimateScale()
    {
        // Repeated calls do nothing until Activate or Desactivate clears the flag, so only one
        // pulse runs at a time.
        if (isAnimating)
        {
            return;
        }
        isAnimating = true;
        tweenAnimate = transform.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f), 0.5f);
    }
    
    public void KillTween()
    {
        if (tweenAnimate != null)
        {
            tweenAnimate.Kill();
        }
    }
}
