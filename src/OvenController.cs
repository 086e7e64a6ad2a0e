/*
 * Runs the oven of a gameplay scene. On Start it instantiates an oven prefab, chosen at random
 * from the pizza rush configuration or else taken from the player's oven improvement or the
 * default one, and reads capacity and cooking time from that prefab's OvenConfiguration. The pizza
 * controller calls CheckForPizza when a pizza is swiped in: the assembled pizza is compared with
 * the queue's current recipe, a valid one goes to a free OvenTimer or is scored at once, and the
 * queue advances. A timer calls TimerStopped when it ends, which frees the spot and saves the
 * score. The controller also keeps per-pizza achievement flags and run counters, and stops
 * accepting pizzas while the game is paused or over.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class OvenController : MonoBehaviour {
    private OvenAnimator ovenAnimator;

    private GameController gameController;

    public PizzaController pizza;

    public QueueController Queue;

    public GameObject TimersParent;

    public List<OvenTimer> timers;

    private List<Recipe> pizzasInsideOven;

    public GameObject Coin;

    public GameObject OvenContainer;

    public Action OnPizzaReady;

    public AudioSource soundeffect;

    public BonusBarController bonusBar;

    private Tween timersTween;

    public bool IsActive = true;

    /// <summary>
    /// Index of the feedback message shown when a pizza is refused.
    /// </summary>
    public int FullQueueMessageIndex = 4;

    // Use this for initialization
    void Awake() {
        gameController = GameController.Instance;
    }

    void Start() {
        BakedPizzas = 0;
        SequenceRecipes = 0;
        HasNoErrors = true;
        ResetPizzaAchievements();

        // The integer overload of Random.Range excludes its upper bound, so any of the configured
        // oven prefabs can be picked.
        if (GamePlayController.Instance.isPizzaRush) {
            int randomOvenIndex = UnityEngine.Random.Range(0, GamePlayController.Instance.RushController.RushConfiguration.Ovens.Count);
            OvenObject = Instantiate(GamePlayController.Instance.RushController.RushConfiguration.Ovens[randomOvenIndex]);
        } else {
            // Falls back to the configured default when no oven improvement is displayed for the
            // player.
            Improvement ovenI = CheckForOvenImprovement();
            if (ovenI == null) {
                ovenI = gameController.Configuration.Improvements[gameController.Configuration.DefaultOvenImprovementIndex];
            }
            OvenObject = Instantiate(ovenI.Prefab);
        }
        OvenObject.transform.SetParent(OvenContainer.transform, false);
        ovenAnimator = OvenObject.GetComponent<OvenAnimator>();
        OvenConfiguration ovenConfig = OvenObject.GetComponent<OvenConfiguration>();
        PizzasSimultaneously = ovenConfig.PizzasSimultaneously;
        DurationToCook = ovenConfig.DurationToCook;

        // An oven holds no more pizzas than it has timers.
        if (timers.Count < PizzasSimultaneously) {
            PizzasSimultaneously = timers.Count;
        }
        pizzasInsideOven = new List<Recipe>(PizzasSimultaneously);

        // Timers past the capacity are hidden; for example, with 4 timers and a capacity of 2,
        // timers 2 and 3 are deactivated.
        int i = 0;
        foreach (OvenTimer forninho in timers) {
            if (i >= PizzasSimultaneously)
                forninho.gameObject.SetActive(false);
            i++;
        }

        // Pause and game end both make CheckForPizza refuse every pizza until a resume.
        GamePlayController.Instance.onGameEnd += SelfDeactivate;
        GamePlayController.Instance.onGamePause += SelfDeactivate;
        GamePlayController.Instance.onGameResume += SelfActivate;
    }

    void SelfDeactivate() {
        IsActive = false;
    }

    void SelfActivate() {
        IsActive = true;
    }

    /// <summary>
    /// Returns the first improvement, in configuration order, that is both displayed for the player
    /// and of oven type, or null if none is.
    /// </summary>
    Improvement CheckForOvenImprovement() {
        foreach (Improvement improvement in GameController.Instance.Configuration.Improvements) {
            if (PlayerDataManager.Instance.DisplayImprovements.Contains(improvement.ID))
                if (improvement.Type == Improvement.TypeOf.Oven)
                    return improvement;
        }
        return null;
    }

    public float DurationToCook { get; private set; }
    public int PizzasSimultaneously { get; private set; }
    public GameObject OvenObject { get; private set; }

    public int BakedPizzas { get; private set; }
    public int SequenceRecipes { get; private set; }
    public bool HasUsedAllMeats { get; private set; }
    public bool HasUsedAllVegetables { get; private set; }
    public bool HasUsedAllOthers { get; private set; }
    public bool HasUsedAllIngredients { get; private set; }
    public bool HasMade8IngredienstPizza { get; private set; }
    public bool HasMade10IngredienstPizza { get; private set; }
    public bool HasNoErrors { get; private set; }

    #region options for putting a pizza in the oven. One instant and one normal animated. In any case, several checks are made.
    public PizzaCheck CheckForPizza(bool instant = false) {
        // The && binds tighter than ||, so a pizza is refused whenever the oven is inactive, but
        // capacity only counts for a non-instant bake.
        if (!IsActive || !instant && pizzasInsideOven.Count >= PizzasSimultaneously) {
            GamePlayController.Instance.FeedBackMessage.AnimateMessage(FullQueueMessageIndex);
            soundeffect.Play();
            // A new shake starts only when the previous one has finished, so repeated refusals do
            // not pile up tweens.
            if (timersTween == null || !timersTween.IsActive()) {
                timersTween = TimersParent.transform.DOShakePosition(1, 40, 10, 90, false, true).SetAutoKill();
                TimersParent.transform.DOShakeScale(1, 0.15f, 10, 90, true);
            }

            return PizzaCheck.FullOven;
        } else if (Queue.CurrentRecipe != null) {
            GamePlayController.Instance.StopOvenLinesOverlay();
            // Zero or more means every recipe ingredient is on the pizza; extra ingredients are
            // allowed.
            if (CheckCurrentPizza() >= 0) {
                if (instant) {
                    GamePlayController.Instance.SaveScore(Queue.CurrentRecipe, pizza.GetCost());
                } else {
                    OvenTimer timer = GetFirstAvaiableTimer();
                    pizzasInsideOven.Add(Queue.CurrentRecipe);
                    timer.StartTimer(DurationToCook, Queue.CurrentRecipe, pizza.GetCost(), this);
                }
                // The queue advances only after the current recipe has been scored or handed to a
                // timer, because both read Queue.CurrentRecipe.
                Queue.Next();
                return PizzaCheck.ValidPizza;
            } else if (pizza.ListOfIngredients.Count > 0) {
                HasNoErrors = false;
                pizza.AnimateWrongPizza();
                bonusBar.Zero();
                SequenceRecipes = 0;
                return PizzaCheck.WrongPizza;
            }
        }
        return PizzaCheck.EmptyPizza;
    }
    #endregion

    public OvenTimer GetFirstAvaiableTimer() {
        for (int i = 0; i < timers.Count; i++) {
            if (!timers[i].IsBusy)
                return timers[i];
        }
        return null;
	}

    /// <summary>
    /// The streak counter only grows, and its achievements are only checked, in pizza rush.
    /// </summary>
    public void ReportBakedPizza() {
        BakedPizzas++;
        if (GamePlayController.Instance.isPizzaRush) {
            SequenceRecipes++;
            GameController.Instance.Achievements.CheckSequenceRecipesAchievements(SequenceRecipes);
        }
    }

    public int CheckCurrentPizza(bool checkAchievements = true) {
        return CheckPizza(Queue.CurrentRecipe, checkAchievements);
    }

    /// <summary>
    /// Returns how many ingredients the pizza has beyond the recipe, or -1 if any recipe ingredient
    /// is missing; e.g. a 3-ingredient recipe matched on a pizza with 4 ingredients gives 1.
    /// </summary>
    int CheckPizza(Recipe recipe, bool checkAchievements) {
        // ListOfIngredients returns a copy of the pizza's list.
        List<Ingredient> listOfIngredientInPizza = pizza.ListOfIngredients;
        bool hasIngredients = true;

        foreach (string ingredientName in recipe.IngredientsName) {
            if (!listOfIngredientInPizza.Exists(i => i.Name == ingredientName)) {
                hasIngredients = false;
                break;
            }
        }

        if (hasIngredients) {
            if (checkAchievements)
                CheckPizzaAchievements(listOfIngredientInPizza, recipe);
            return listOfIngredientInPizza.Count - recipe.IngredientsName.Count;
        } else {
            if (checkAchievements)
                ResetPizzaAchievements();
        }
        return -1;
    }

    /// <summary>
    /// Only sets flags; they stay set over later correct pizzas and are cleared by
    /// ResetPizzaAchievements when a check fails. The thresholds are 8 ingredients on an
    /// 8-ingredient recipe, 10 ingredients on any recipe, 8 of a single category, or 26 in total.
    /// </summary>
    void CheckPizzaAchievements(List<Ingredient> listOfIngredientsInPizza, Recipe recipe) {
        int numberOfMeats = 0;
        int numberOfVegetables = 0;
        int numberOfOthers = 0;

        foreach (Ingredient ingredient in listOfIngredientsInPizza) {
            switch (ingredient.Category) {
                case Ingredient.IngrCategory.Meat:
                    numberOfMeats++;
                    break;
                case Ingredient.IngrCategory.Vegetable:
                    numberOfVegetables++;
                    break;
                case Ingredient.IngrCategory.Other:
                    numberOfOthers++;
                    break;
            }
        }

        if (listOfIngredientsInPizza.Count == 8 && recipe.IngredientsName.Count == 8)
            HasMade8IngredienstPizza = true;
        if (listOfIngredientsInPizza.Count == 10)
            HasMade10IngredienstPizza = true;
        if (numberOfMeats == 8)
            HasUsedAllMeats = true;
        if (numberOfVegetables == 8)
            HasUsedAllVegetables = true;
        if (numberOfOthers == 8)
            HasUsedAllOthers = true;
        if (listOfIngredientsInPizza.Count == 26)
            HasUsedAllIngredients = true;
    }

    /// <summary>
    /// Clears only the per-pizza flags; BakedPizzas, SequenceRecipes and HasNoErrors are left as
    /// they are.
    /// </summary>
    void ResetPizzaAchievements() {
        HasUsedAllMeats = false;
        HasUsedAllVegetables = false;
        HasUsedAllOthers = false;
        HasUsedAllIngredients = false;
        HasMade8IngredienstPizza = false;
        HasMade10IngredienstPizza = false;
    }

    /// <summary>
    /// List.Remove drops only the first matching recipe, so one pizza leaves the oven per stopped
    /// timer even if two share a recipe.
    /// </summary>
    public void TimerStopped(Recipe pizza, int cost) {
        pizzasInsideOven.Remove(pizza);
        GamePlayController.Instance.SaveScore(pizza, cost);
    }

    public bool IsEmpty() {
        return pizzasInsideOven.Count == 0;
    }

    public void SetReadyPizzaOvenState() {
        ovenAnimator.SetHighLighting();
    }

    public void PlayBurnState() {
        ovenAnimator.PlayBurnState();
        ovenAnimator.SetLowLighting();
    }

    public enum PizzaCheck { FullOven, WrongPizza, EmptyPizza, ValidPizza }
}
