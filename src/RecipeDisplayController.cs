/*
 * Shows the recipe at the top of the order queue as a row of ingredient slots and scores how the
 * player's drops match it. When the game announces a new top recipe, the stored recipe is drawn as
 * an icon plus slots. Each ingredient the pizza then receives is matched against the recipe order
 * to pick a combo sound, feed the bonus bar, tick a slot and highlight the next ingredient in the
 * closet. A wrong ingredient lowers the displayed profit. A burn hides the panel, then AnimateShow
 * rebuilds it from the stored recipe unless the queue has ended.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.Analytics;

public class RecipeDisplayController : MonoBehaviour
{
    public List<GameObject> Slots;
    public PizzaController Pizza;
    public BonusBarController BonusBar;
    public Text currentNameText;
    public Text PizzaProfit;
    public Text MoneyLossText;

    public IngredientController Closet;
    public GameObject RecipeImage;
    public RectTransform Mask;
    public CanvasGroup Canvas;
    public Animator AnimatorBurn;
    public AudioSource DropSound;
    public AudioSource DropComboSound;
    public AudioClip[] DropSoundComboClips;
    public ParticleSystem OnDropParticle;

    private Recipe currentRecipe;
    /// <summary>
    /// Position in the recipe's ingredient list that counts as an in-order drop. It skips past
    /// ingredients already on the pizza.
    /// </summary>
    private int expectedIngredientIndex;
    private Vector2 RecipeSizeDelta;
    private bool isToAnimateMoney;
    /// <summary>
    /// Set by the empty-queue, end-queue and game-end events. It stops AnimateShow from rebuilding
    /// the panel, and in pizza rush it triggers a reshow when the next recipe arrives.
    /// </summary>
    bool EndQueue;
    /// <summary>
    /// Built once with SetAutoKill(false), so later wrong drops restart the same sequence instead
    /// of creating a new one.
    /// </summary>
    Sequence MoneyLossSequence;

    void Start()
    {
        GamePlayController.Instance.onPizzaGetOnQueueTop += SetPizzaDisplay;
        GamePlayController.Instance.onGameEndQueue += OnEndQueue;
        GamePlayController.Instance.onGameEmptyQueue += OnEmptyQueue;
        GamePlayController.Instance.onGameEnd += OnGameEnded;

        Pizza.OnClear += OnPizzaClear;
        Pizza.OnBurn += AnimateBurn;
        // The original mask size, which AnimateShow restores after AnimateBurn stretches the mask
        // height to 400.
        RecipeSizeDelta = Mask.sizeDelta;

        this.isToAnimateMoney = true;
        if (GamePlayController.Instance.isPizzaRush)
        {
            this.isToAnimateMoney = false;
            this.PizzaProfit.gameObject.SetActive(false);
        }

        if (GamePlayController.Instance.isEditorMode)
        {
            SetupForEditorMode();
            Pizza.OnReceiveIngredient += OnPizzaReceiveIngredientEditorMode;
        }
        else
        {
            Pizza.OnReceiveIngredient += OnPizzaReceiveIngredient;
        }
    }

    void OnPizzaClear(bool valid)
    {
        // Only an invalid clear resets the row: it restores the profit, unticks every slot and
        // sets the expected index back to the first ingredient.
        if (valid)
        {
            return;
        }
        if (currentRecipe != null)
        {
            PizzaProfit.text = currentRecipe.GetProfit(GameController.Instance.Configuration).ToString();
        }
        for (var i = 0; i < Slots.Count; i++)
        {
            Slots[i].transform.localScale = Vector3.one;
            Slots[i].GetComponent<SlotRecipeController>().KillTween();
            Slots[i].GetComponent<SlotRecipeController>().Activate();
        }
        expectedIngredientIndex = 0;
    }

    public void SetLightOnOvenIfCompleted()
    {
    }

    public void UnSetLightOnOvenIfCompleted()
    {
    }

    private void SetupForEditorMode()
    {
        for (var i = 0; i < Slots.Count; i++)
        {
            Slots[i].SetActive(false);
        }
    }

    private void OnPizzaReceiveIngredientEditorMode(Ingredient ingredient)
    {
        for (var i = 0; i < Slots.Count; i++)
        {
            // Fills the first hidden slot, so the row records dropped ingredients in drop order.
            // Once every slot is visible, further drops are not shown.
            if (!Slots[i].activeSelf)
            {
                Slots[i].GetComponent<Image>().sprite = ingredient.RecipeIcon;
                Slots[i].GetComponent<SlotRecipeController>().CurrentIngredient = ingredient;
                Slots[i].GetComponent<SlotRecipeController>().Activate();
                Slots[i].SetActive(true);
                break;
            }
        }
    }

    void OnPizzaReceiveIngredient(Ingredient ingredient)
    {
        List<Ingredient> ingredients = currentRecipe.Ingredients(GameController.Instance.Configuration);
        int ingredientPos = ingredients.IndexOf(ingredient);
        if (ingredientPos >= 0)
        {
            if (ingredientPos == expectedIngredientIndex)
            {
                // The offset makes the last ingredient always use clip 7. With 5 ingredients,
                // index 0 plays clip 3 and index 4 plays clip 7.
                DropComboSound.clip = DropSoundComboClips[expectedIngredientIndex + 8 - ingredients.Count];
                DropComboSound.Play();
                DropSound.Play();
                // Advances past the matched ingredient and any later ones already on the pizza.
                // With recipe A,B,C and C already placed, dropping B moves the index from 1 to 3.
                do
                {
                    expectedIngredientIndex += 1;
                } while (expectedIngredientIndex < ingredients.Count && Pizza.ListOfIngredients.Contains(ingredients[expectedIngredientIndex]));
                BonusBar.CountCombo();
            }
            else
            {
                DropSound.Play();
                BonusBar.Zero();
            }
            OnDropParticle.Play();
            // Slot i holds recipe ingredient i, as filled by UpdatePizzaDisplay. When an
            // ingredient appears twice, IndexOf finds the first occurrence, so that slot is the
            // one ticked.
            Slots[ingredientPos].GetComponent<SlotRecipeController>().Desactivate();
            ShowNextIngredient();
        }
        else
        {
            DropSound.Play();
            BonusBar.Zero();
            ShowMoneyLoss(ingredient);
        }
    }

    void ShowMoneyLoss(Ingredient ingredient)
    {
        // In pizza rush the profit text is hidden, so the loss is neither animated nor subtracted.
        if (!isToAnimateMoney)return;
        if (MoneyLossSequence == null)
        {
            MoneyLossSequence = DOTween.Sequence();
            MoneyLossSequence
                .Append(MoneyLossText.GetComponent<CanvasGroup>().DOFade(1,0.1f))
                .Join(MoneyLossText.transform.DOScale(1.5f, 0.6f))
                .Join(MoneyLossText.GetComponent<RectTransform>().DOAnchorPosY(20, 1).SetRelative())

                .AppendInterval(0.1f)
                .Append(MoneyLossText.GetComponent<CanvasGroup>().DOFade(0, 0.1f))
                .Join(MoneyLossText.transform.DOScale(1, 0.2f))
                .Join(MoneyLossText.GetComponent<RectTransform>().DOAnchorPosY(-20, 0.2f).SetRelative())
                .SetAutoKill(false);
        }else
        {
            MoneyLossSequence.Restart();
        }    
        // Profit is parsed back from the displayed text and floored at zero. With cost 4, a profit
        // of 10 becomes 6, then 2, then 0.
        this.PizzaProfit.text = Mathf.Max(int.Parse(this.PizzaProfit.text) - ingredient.CostPerUse, 0).ToString();
        this.MoneyLossText.text = "-" + ingredient.CostPerUse;

    }

    void OnEmptyQueue()
    {
        EndQueue = true;
    }

    void OnEndQueue()
    {
        EndQueue = true;
    }

    void SetPizzaDisplay(Recipe recipe)
    {
        // Only the first recipe is drawn immediately. Later recipes are only stored until
        // AnimateShow runs after a burn or a pizza-rush reshow.
        if (currentRecipe == null)
        {
            UpdatePizzaDisplay(recipe);
        }
        currentRecipe = recipe;
        if (EndQueue && GamePlayController.Instance.isPizzaRush)
        {
            EndQueue = false;
            AnimateShow();
        }

    }

    void UpdatePizzaDisplay(Recipe recipe)
    {
        GenerateIconBy(recipe);
        
        expectedIngredientIndex = 0;
        PizzaProfit.text = recipe.GetProfit(GameController.Instance.Configuration).ToString();
        {
            int i = 0;
            for (; i < Slots.Count; i++)
            {
                List<Ingredient> ingredients = recipe.Ingredients(GameController.Instance.Configuration);
                if (i < ingredients.Count)
                {
                    Slots[i].GetComponent<Image>().sprite = ingredients[i].RecipeIcon;
                    Slots[i].GetComponent<SlotRecipeController>().CurrentIngredient = ingredients[i];
                    Slots[i].SetActive(true);
                }
                else
                {
                    Slots[i].SetActive(false);
                }
                Slots[i].transform.localScale = Vector3.one;
                Slots[i].GetComponent<SlotRecipeController>().Activate();
            }
        }
        ShowNextIngredient();
        // The pizza is released only after the slots and highlight are ready.
        Pizza.ReleaseBusy();
    }

    public void GenerateIconBy(Recipe recipe)
    {
        // Old icon children are destroyed so the new stretched icon is the only child.
        foreach (Transform Graphic in RecipeImage.transform)
        {
            Destroy(Graphic.gameObject);
        }

        RectTransform nextPizzaIcon = recipe.CreateIcon();
        nextPizzaIcon.SetParent(RecipeImage.GetComponent<RectTransform>(), false);
        nextPizzaIcon.AutoStretch();
    }

    public void AnimateBurn()
    {
        AnimatorBurn.Play("Burn");
        
        Mask.DOSizeDelta(new Vector2(RecipeSizeDelta.x, 400), 0.5f);

        // The fade starts after the 0.5 s mask stretch and then calls AnimateShow. That call does
        // nothing once EndQueue is set, so at game end the panel stays hidden.
        Canvas.DOFade(0, 0.2f).SetDelay(0.5f).OnComplete(AnimateShow);
    }

    public void AnimateShow()
    {
        if (!EndQueue && currentRecipe != null)
        {
            UpdatePizzaDisplay(currentRecipe);

            AnimatorBurn.Play("Default");

            Mask.sizeDelta = RecipeSizeDelta;

            Canvas.DOFade(1, 0.2f);
            Canvas.transform.DOShakePosition(0.5f, 1, 10);
        }
    }

    void OnGameEnded()
    {
        EndQueue = true;
        AnimateBurn();
    }

    /// <summary>
    /// Highlights the first visible, unticked slot and returns its ingredient. If every slot is
    /// ticked, it turns off the closet light and returns null. The isAnimating check keeps a slot
    /// that is already pulsing from re-selecting its ingredient in the closet on each drop.
    /// </summary>
    public Ingredient ShowNextIngredient()
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            SlotRecipeController scrollSlot = Slots[i].GetComponent<SlotRecipeController>();

            if (scrollSlot.gameObject.activeSelf && !scrollSlot.isChecked)
            {
                if (!scrollSlot.isAnimating)
                {
                    scrollSlot.AnimateScale();
                    Closet.SelectIngredient(scrollSlot.CurrentIngredient);
                }
                return scrollSlot.CurrentIngredient;
            }
        }
        Closet.UnSetLightForCurrentRecipe();
        return null;
    }
}
