/*
 * A touch button that selects an ingredient category. It ignores touches while the game is paused
 * or ended, or while light-ingredient mode is on. When its category is the selected one, it grows
 * to 1.2 scale, moves in front of its siblings and stops taking input. Otherwise it returns to
 * normal scale and accepts touches again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CategoryChangerButton : MonoBehaviour
{
    public bool IsActive = true;

    public Color OnSelected;
    public Color OnDeselected;
    public IngredientController IngredientController;
    public Ingredient.IngrCategory Category;
    public AudioSource AudioSource;

    private Tween tween;

    // Use this for initialization
    void Start()
    {
        GamePlayController.Instance.onGameEnd += SelfDeactivate;
        GamePlayController.Instance.onGamePause += SelfDeactivate;
        GamePlayController.Instance.onGameResume += SelfActivate;
        // Every category switch re-runs SwitchImage, and the call below sets the starting look.
        IngredientController.onSwitchCategory += SwitchImage;
        IngredientController.OnLightIngredientEnabled += SwitchActiveForLightEnabled;
        SwitchImage();
    }

    /// <summary>
    /// Touches are blocked while light-ingredient mode is on and allowed again when it turns off.
    /// </summary>
    private void SwitchActiveForLightEnabled(bool isEnabled)
    {
        if (isEnabled)
        {
            SelfDeactivate();
        }
        else
        {
            SelfActivate();
        }
    }

    private void SelfDeactivate()
    {
        IsActive = false;
    }

    private void SelfActivate()
    {
        IsActive = true;
    }

    public void TouchEvent()
    {
        if (IsActive)
        {
            AudioSource.Play();
            IngredientController.SwitchCategory(Category);
        }
    }

    private void SwitchImage()
    {
        // Stops a running grow tween so it cannot keep scaling after the button has been reset or
        // reselected.
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill();
        }

        if (IngredientController.SelectedCategory == Category)
        {
            tween = transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.OutBack);
            // Becoming the last sibling draws this button above the others in its parent.
            transform.SetAsLastSibling();
            // The selected button takes no touches or raycasts, so it cannot be chosen again until
            // another category is picked. Both branches require a CanvasGroup on the object.
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        else
        {
            transform.localScale = Vector3.one;
            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
    }
}
