/*
 * Runs the Pizza Rush mode. Initialize seeds the available ingredients and power-ups from the game
 * configuration, subscribes to money and end-of-stream events, and then either starts the tutorial
 * or the night timer before loading the first level. Each level load unlocks that level's
 * ingredients, recomputes the cookable recipes, adjusts time and speed, and hands freshly
 * generated streams to the PizzaStreamController. NextLevel advances through
 * RushConfiguration.Levels until the last entry and then sets FinishedConfiguration; from then on,
 * OnEndStream reloads that last level whenever its streams run out. The stage-up banner pauses
 * play, and its completion either resumes play or runs the ingredient unlock animation, whose
 * callback starts the next stream.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PizzaRushController : MonoBehaviour {

	public PizzaRushConfiguration RushConfiguration;
	public GameObject GiftPrefab;
	public NightTimer nightTimer;

	public LevelRush currentLevel;
	/// <summary>
	/// Selects the entry in RushConfiguration.Levels and never goes past the last one;
	/// _currentLevel counts NextLevel advances and feeds the banner and achievements, and it only
	/// runs ahead of this index when the index already sits on the last entry.
	/// </summary>
	public int _currentLevelIndex;
	public int _currentLevel;

	/// <summary>
	/// Counts the gifts collected during a rush and is passed to the power-up achievements.
	/// </summary>
	private int GotPowerUp;

	public List<string> AvailableIngredientsName;
	public List<Recipe> AvailableRecipes;

	public PizzaStreamController pizzaStreamController;
	public OvenController Oven;

	public List<PowerUp> AvailablePowerUps { get; private set; }
	public List<PowerUp> InitialPowerUps { get; private set; }

	/// <summary>
	/// Set by the first instance's Awake; later instances leave it unchanged.
	/// </summary>
	private static PizzaRushController instance;
	public static PizzaRushController Instance {
		get { return instance; }
	}

	/// <summary>
	/// Recipes that became cookable in the latest GetAvailableRecipes call and were not in the
	/// previous list.
	/// </summary>
	private List<Recipe> NewRecipes;

	private GameConfiguration configuration;

	/// <summary>
	/// Becomes true once the last configured level is loaded; after that NextLevel does nothing and
	/// recipes are no longer recomputed.
	/// </summary>
	public bool FinishedConfiguration;

	public bool ForceTutorial = true;
	private bool isTutorial;
	public Text LevelUpText;
	private Vector3 LevelUpTextPos;
	public Text NivelText;

	public TutorialController tutorial;
	public Button SkipButton;

	public IngredientsUnlock IngredientsUnlock;
	public IngredientController Closet;
	/// <summary>
	/// Ingredients newly made available by the latest AddNewIngredients call; its count decides how
	/// streams are installed and whether the unlock animation runs.
	/// </summary>
	private List<string> unlockedIngredients;

	private PowerUpController powerUpController;

	private GameObject gift;

	private void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	public void Initialize() {

		// configuration must be set first, because both initializers below read it.
		configuration = GameController.Instance.Configuration;

		_currentLevelIndex = 0;
		_currentLevel = 0;
		GotPowerUp = 0;

		// Ingredients come before LoadLevelRush, because GetAvailableRecipes checks recipes
		// against AvailableIngredientsName.
		InitializeAvaiableIngredients();
		InitializeAvaiablePowerUps();

		GamePlayController.Instance.OnEarnMoneyRecipe += OnEarnMoney;
		pizzaStreamController.onEndStream += OnEndStream;
		FinishedConfiguration = false;


		// The banner's resting position is cached so that every stage-up animation restarts from
		// it.
		LevelUpTextPos = LevelUpText.transform.localPosition;
		powerUpController = GamePlayController.Instance.powerUpController;
		SkipButton.gameObject.SetActive(false);

		LevelUpText.gameObject.SetActive(false);
		NivelText.gameObject.SetActive(true);

		// GameController's force flag is used once: it is copied here and cleared, so the next
		// rush is not forced.
		if (GameController.Instance.ForceTutorial) {
			ForceTutorial = true;
			GameController.Instance.ForceTutorial = false;
		}

		// The tutorial runs when forced, or when the best score is at most
		// ScoreToHideTutorialPizzaRush and levelID is below 2. In that case the night timer is not
		// started here; CallBackTutorialRush starts it.
		if (ForceTutorial || (PlayerDataManager.Instance.BestScore <= configuration.ScoreToHideTutorialPizzaRush && PlayerDataManager.Instance.levelID < 2)) {
			isTutorial = true;
			tutorial.StartTutorialRush();
			LoadLevelRush();
			if (ForceTutorial) {
				SkipButton.gameObject.SetActive(true);
			}
		} else {
			nightTimer.StartTheNight(RushConfiguration.InitialTimeDuration);
			LoadLevelRush();
		}

	}

	/// <summary>
	/// The skip button is only shown for a forced tutorial, so only then is it hidden again.
	/// </summary>
	public void CallBackTutorialEndOverlay() {
		if (ForceTutorial) {
			SkipButton.gameObject.SetActive(false);
		}
	}

	public void CallBackTutorialRush() {

		isTutorial = false;
		nightTimer.StartTheNight(RushConfiguration.InitialTimeDuration);
	}

	/// <summary>
	/// With three levels, the first call moves the index from 0 to 1, and the second moves it from
	/// 1 to 2 and sets FinishedConfiguration; further calls do nothing. With a single level, the
	/// else branch reloads level 0 on each call and the flag stays false.
	/// </summary>
	public void NextLevel() {
		if (!FinishedConfiguration) {
			_currentLevel++;

			if (_currentLevelIndex < RushConfiguration.Levels.Count - 1) {
				_currentLevelIndex++;
				LoadLevelRush();

				if (_currentLevelIndex == RushConfiguration.Levels.Count - 1) {
					FinishedConfiguration = true;
				}
			} else {
				LoadLevelRush();
			}
			GameController.Instance.Achievements.CheckPizzaRushLevelAchievements( _currentLevel );
		}
	}

	private void LoadLevelRush() {

		// The label shows the index plus one, so it stops at the number of configured levels.
		NivelText.text = LanguageManager.Get("GAME_LEVELNUM_PREFIXRESUME", _currentLevelIndex + 1);

		currentLevel = RushConfiguration.Levels[_currentLevelIndex];

		// After the configuration is finished, recipes stay frozen; the replayed level's
		// ingredients are all available already, so unlockedIngredients comes out empty.
		AddNewIngredients(currentLevel.UnlockIngredients);
		if (!FinishedConfiguration) {
			GetAvailableRecipes();
		}

		// The tutorial skips the banner, so play is not paused there.
		if (!isTutorial) {
			ShowStageUpAnimation();
		}

		// Only positive values take effect; zero leaves the time and the speed factor as they are.
		if (currentLevel.AmountTimeToAdd > 0) {
			nightTimer.AddTimeAmountRush(currentLevel.AmountTimeToAdd);
		}

		if (currentLevel.SpeedFactor > 0) {
			GamePlayController.Instance.nightTimer.SpeedFactor = currentLevel.SpeedFactor;
		}

		// The tutorial passes true to GenerateStreams and pushes the first stream by hand. With no
		// new ingredients, or after the configuration is finished, InitializeStreams starts
		// running at once. Otherwise SetStreams leaves the controller stopped until
		// CallBackUnlockIngredients calls NextStream after the unlock animation.
		if (isTutorial) {
			pizzaStreamController.SetStreams(
				currentLevel.GenerateStreams(AvailableRecipes, NewRecipes, configuration, true)
			);
			pizzaStreamController.NextStream();
		}
		else if ( unlockedIngredients.Count == 0 || FinishedConfiguration ) {
			pizzaStreamController.InitializeStreams(
				currentLevel.GenerateStreams(AvailableRecipes, NewRecipes, configuration)
			);
		} else {
			pizzaStreamController.SetStreams(
				currentLevel.GenerateStreams(AvailableRecipes, NewRecipes, configuration)
			);
		}

		// Integer division halves the count, so 5 cockroaches give 2 and 5. The third value is
		// TotalRecipes times Interval.
		if (currentLevel.CockRoachs > 0) {
			GamePlayController.Instance.cockroachController.InitCockRoachSettings(
				currentLevel.CockRoachs / 2,
				currentLevel.CockRoachs,
				currentLevel.TotalRecipes * currentLevel.Interval
			);
		}
	}

	/// <summary>
	/// The list is rebuilt on every call. A name that is already available, or repeated, is not
	/// added again, so an empty or all-known input leaves unlockedIngredients empty.
	/// </summary>
	private void AddNewIngredients(List<string> ingredients) {
		unlockedIngredients = new List<string>();
		if (ingredients.Count > 0) {
			foreach (string ingredient in ingredients) {
				if (!AvailableIngredientsName.Contains(ingredient)) {
					AvailableIngredientsName.Add(ingredient);
					unlockedIngredients.Add(ingredient);
				}
			}
		}
	}

	private void InitializeAvaiableIngredients() {
		// A copy, so the configuration's initial list is not changed. GamePlayController receives
		// this same list, so later unlocks also appear there.
		AvailableIngredientsName = new List<string>(configuration.InitialIngredientsName);
		GamePlayController.Instance.CustomIngredientsListAvaiable = AvailableIngredientsName;
	}

	public void GeneratePowerUpGift() {
		gift = GameObject.Instantiate(GiftPrefab);
		gift.transform.SetParent(transform, false);
		// The new gift is parented under this controller and receives it through Init.
		gift.GetComponent<Gift>().Init(this);
	}

	/// <summary>
	/// In a rush the power-up goes to the first free slot and the counter grows even when no slot
	/// is free; outside a rush it is stored in GamePlayController.Gift.
	/// </summary>
	public void CallBackGotGift(PowerUp gift) {
		if ( GamePlayController.Instance.isPizzaRush ) {
			powerUpController.AddPowerUp(gift);
			GotPowerUp++;
			GameController.Instance.Achievements.CheckPizzaRushPowerUpsAchievements( GotPowerUp );
		} else {
			GamePlayController.Instance.Gift.Add(gift);
		}
	}

	/// <summary>
	/// A recipe counts as cookable only if every one of its ingredient names is available. The
	/// result keeps the order of configuration.Pizzas.Recipes. If the previous list is [A] and A
	/// and B now qualify, AvailableRecipes becomes [A, B] and NewRecipes becomes [B].
	/// </summary>
	private void GetAvailableRecipes() {
		List<Recipe> prevAvailableRecipes = new List<Recipe>(AvailableRecipes);
		AvailableRecipes = new List<Recipe>();
		NewRecipes = new List<Recipe>();
		bool hasMissingIngredient;
		List<Ingredient> pizzaIngredients;

		foreach (Recipe recipe in configuration.Pizzas.Recipes) {
			hasMissingIngredient = false;
			pizzaIngredients = recipe.Ingredients(configuration);
			foreach (Ingredient ingredient in pizzaIngredients) {
				if (!AvailableIngredientsName.Contains(ingredient.Name)) {
					hasMissingIngredient = true;
				}
			}
			if (hasMissingIngredient) {
				continue;
			}

			AvailableRecipes.Add(recipe);
			if (!prevAvailableRecipes.Contains(recipe)) {
				NewRecipes.Add(recipe);
			}
		}
	}

	public void InitializeAvaiablePowerUps() {
		List<string> ids = RushConfiguration.AvailablePowerUpsIds;
		AvailablePowerUps = new List<PowerUp>(ids.Count);
		PowerUp powerUp;
		foreach (string id in ids) {
			powerUp = findPowerUpWithId(configuration, id);
			// Ids with no match in configuration.PowerUps are skipped.
			if (powerUp != null) {
				AvailablePowerUps.Add(powerUp);
			}
		}

		if (RushConfiguration.GiveOneRandomPowerUp) {
			InitialPowerUps = new List<PowerUp>(1);
			// The integer overload of Random.Range excludes its upper bound, so any available
			// power-up can be picked; this needs at least one available power-up.
			InitialPowerUps.Add(AvailablePowerUps[Random.Range(0, AvailablePowerUps.Count)]);
		} else {
			List<string> initialIds = RushConfiguration.InitialPowerUpsIds;
			InitialPowerUps = new List<PowerUp>(initialIds.Count);
			foreach (string id in initialIds) {
				powerUp = findPowerUpWithId(configuration, id);
				if (powerUp != null) {
					InitialPowerUps.Add(powerUp);
				}
			}
		}

		// GamePlayController gets its own copy of the initial list, and SetLevelPowerUps then
		// applies it.
		GamePlayController.Instance.levelPowers = new List<PowerUp>(InitialPowerUps);
		GamePlayController.Instance.SetLevelPowerUps();
	}


	/// <summary>
	/// Gameplay stays paused until callBackStageUpAnimation unpauses it or the unlock flow takes
	/// over.
	/// </summary>
	void ShowStageUpAnimation() {
		GamePlayController.Instance.Pause();
		GamePlayController.Instance.FeedBackMessage.EndAnimateMessage();
		LevelUpText.text = LanguageManager.Get("GAMEPLAY_LEVELRUSHUP", _currentLevel + 1);
		LevelUpText.gameObject.SetActive(true);
		LevelUpText.transform.localPosition = LevelUpTextPos;
		// Both tweens start now. The first slides in from +width over 0.5 s, and the second waits
		// 0.7 s before sliding out to -width over 0.5 s, so the text rests for about 0.2 s and
		// leaves at 1.2 s.
		LevelUpText.transform.DOLocalMoveX(LevelUpText.rectTransform.rect.width, 0.5f, false).From().SetEase(Ease.OutExpo);
		LevelUpText.transform.DOLocalMoveX(-LevelUpText.rectTransform.rect.width, 0.5f, false).SetEase(Ease.InExpo).SetDelay(0.7f).OnComplete(callBackStageUpAnimation);
	}

	/// <summary>
	/// The timer display is only animated when this level added time. New ingredients hand control
	/// to the unlock animation instead of unpausing.
	/// </summary>
	void callBackStageUpAnimation() {
		if (currentLevel.AmountTimeToAdd > 0) {
			nightTimer.UpdateDisplayAndAnimate();
		}

		if (unlockedIngredients.Count > 0) {
			AnimateUnlockIngredients(unlockedIngredients);
		} else {
			GamePlayController.Instance.Unpause();
		}
	}

	void AnimateUnlockIngredients(List<string> ingredients) {
		IngredientsUnlock.Init(GetComponent<RectTransform>(), ingredients);
	}

	/// <summary>
	/// Runs after the unlock animation: it refreshes the closet's categories and pushes the next
	/// stream of the level.
	/// </summary>
	public void CallBackUnlockIngredients() {
		Closet.UpdateCategory();
		GamePlayController.Instance.pizzaStreamController.NextStream();
	}

	/// <summary>
	/// Linear search that returns the first power-up whose ID matches, or null when none does.
	/// </summary>
	private PowerUp findPowerUpWithId(GameConfiguration gameConfiguration, string id) {
		foreach (PowerUp powerUp in gameConfiguration.PowerUps) {
			if (powerUp.ID == id) {
				return powerUp;
			}
		}
		return null;
	}

	/// <summary>
	/// Before the configuration is finished, stream end does nothing here; afterwards the last
	/// level is reloaded with new streams each time.
	/// </summary>
	private void OnEndStream() {
		if (FinishedConfiguration) {
			LoadLevelRush();
		}
	}

	/// <summary>
	/// The time reward grows with the recipe size: 4 ingredients at 1.5 per ingredient add 6.
	/// </summary>
	private void OnEarnMoney(Recipe pizza) {
		nightTimer.AddTimeAmountRush( pizza.IngredientsName.Count * RushConfiguration.AmountTimePizzaPerIngredient );
	}

}
