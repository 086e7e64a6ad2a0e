/*
 * Runs the in-game tutorial flows and picks one by level ID once the gameplay controller reports
 * it is ready: slides on level 0, slides plus category highlighting on level 1, and a power-up
 * prompt on level 2. In pizza-rush mode the flow is started from outside instead. Slide callbacks
 * chain the steps, and the order differs in rush mode. The hand animation advances through
 * FirstStepsStates as pizza, oven and money events arrive, and those handlers are removed when
 * money is earned or the tutorial is skipped. _state is shared by the power-up flow and the
 * hand-animation flow.
 */
#region Using
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using DG.Tweening;
	using UnityEngine.UI;
#endregion

public class TutorialController : MonoBehaviour
{
	public PizzaController Pizza;
	public OvenController Oven;
	public IngredientController Closet;
	public QueueController Queue;
	public List<string> FirstStepsStates;
	/// <summary>
	/// In the hand animation this is 0 sauce, 1 cheese, 2 tomato and 3 oven, and it also indexes
	/// FirstStepsStates. In the power-up flow it is 0 waiting, 1 prompt shown and 2 done.
	/// </summary>
	private int _state = 0;
	public BonusBarController bonusBar;
	public GameObject overlay;
	public GameObject overlayFirstSteps;
	public GameObject overlayCockRoach;
	public GameObject block;
	public GameObject hand;

	public GameObject switchCategoryVegetables;
	public GameObject switchCategoryMeat;
	public GameObject switchCategoryOthers;

	private Tweener tween;

	private Ingredient requestIngredient;

	private List<string> ingredients;

	private GamePlayController gameplay;

	public bool ActiveTutorial = false;
	public int SecondsToActivate;

	public GameObject Abdul;
	public Text Speech;

	public PowerUpSlot PowerUpSlot1;

	void Awake()
	{
		overlayFirstSteps.SetActive(false);
		overlay.SetActive(false);
		hand.SetActive(false);
		overlayCockRoach.SetActive(false);
        block.SetActive(false);
	}
	#region Methods
	void Start()
	{
		gameplay = GamePlayController.Instance;

        // In rush mode there is no subscription, so onGameControllerIsReady never runs and
        // StartTutorialRush must start the flow.
        if (!gameplay.isPizzaRush)
        {

        
			gameplay.onGameControllerIsReady +=  onGameControllerIsReady;
		}
	}

	void onGameControllerIsReady()
	{
		if (ActiveTutorial && !gameplay.isPizzaRush)
		{
			switch (PlayerDataManager.Instance.levelID)
			{
				case 0:
					StartFirstStepsInfo();
					break;

				case 1:
					StartResourceInfo();
					break;

				case 2:
					StartPowerUpInfo();
					break;

				default:
					gameObject.SetActive(false);
					break;
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void StartTutorialRush()
	{
		StartFirstStepsInfo();

	}

	/// <summary>
	/// The block stays visible for SecondsToActivate seconds; with a value of 2, Activate hides it
	/// two seconds later.
	/// </summary>
	void InvokeActivate()
	{ 
        block.SetActive(true);
		Invoke("Activate", (float)SecondsToActivate );
	}

	void Activate()
	{
        // This drops any further pending Activate, so calling it twice in a row does not hide the
        // block again later.
        CancelInvoke("Activate");
        block.SetActive(false);
    }

    /// <summary>
    /// The block is not hidden here, so a running block timer survives a flow switch.
    /// </summary>
    void inactiveAll()
    {
		overlayFirstSteps.SetActive(false);
		overlay.SetActive(false);
		overlayCockRoach.SetActive(false);
		hand.SetActive(false);

		Abdul.SetActive(false);
	}
	public void StartFirstStepsInfo()
	{
		inactiveAll();

        if (!gameplay.isPizzaRush)
        {
			bonusBar.HideBonus();
		}

        gameplay.isTutorial = true;
		gameObject.SetActive(true);
		overlayFirstSteps.SetActive(true);
        overlayFirstSteps.GetComponent<TutorialSlider>().LoadSlide();

		// The pause is delayed by half a second. ClickOverlay and StartFirstStepsAnimation cancel
		// it, so a quick dismissal does not leave the game paused after the overlay closes.
		Invoke("DelayPause", 0.5f);
	}

	void DelayPause()
	{
		gameplay.Pause();
	}

	/// <summary>
	/// In rush mode the order is first steps, then resources, then the hand animation. Otherwise
	/// the first steps lead straight to the hand animation.
	/// </summary>
	public void CallBackFirstStepsInfo()
	{
		if (gameplay.isPizzaRush)
		{
			StartResourceInfo();
		}
		else
		{ 
			StartFirstStepsAnimation();
		}
    }

	void StartResourceInfo()
	{ 
        inactiveAll();

		gameObject.SetActive(true);
		overlay.SetActive(true);
		overlay.GetComponent<TutorialSlider>().LoadSlide();

        gameplay.isTutorial = true;

		Invoke("DelayPause", 0.5f);

		// These handlers are removed in onSwitchCategory once the player selects the category that
		// was highlighted.
		Closet.OnChangeRequestIngredient += OnChangeRequestIngredient;
		Closet.onSwitchCategory += onSwitchCategory;
	}

	void StartPowerUpInfo()
	{
		inactiveAll();
		_state = 0;

		gameplay.isTutorial = true;
		// The slot stays disabled until PowerUpInfoEvent sees enough orders.
		PowerUpSlot1.IsActive = false;
		Queue.OnEnqueueOrder += PowerUpInfoEvent;
	}

	void PowerUpInfoEvent(int pizzasInStream)
	{
		// With 2 orders queued nothing happens. At 3 or more, while still at step 0, the game
		// pauses, the slot opens and the prompt shows.
		if (pizzasInStream >= 3 && _state == 0)
		{
            gameplay.Pause();
			PowerUpSlot1.IsActive = true;

			gameObject.SetActive(true);
			hand.SetActive(true);
			GetComponent<Animator>().Play("Powerup");

			Speech.text = LanguageManager.Get("TUTORIAL_POWERUP");

			Abdul.SetActive(true);
			Abdul.GetComponent<CanvasGroup>().DOFade(0, 0.3f).From();

			// Unsubscribing makes the prompt fire once.
			Queue.OnEnqueueOrder -= PowerUpInfoEvent;
			gameplay.onPowerUpUsage += delegate (PowerUp powerup)
			{
				// Only the first power-up use after the prompt is checked. A ClearQueue use closes
				// the tutorial and unpauses. Any use moves to step 2, so later uses do nothing.
				if (_state == 1 && powerup.PowerType == PowerUp.PowerTypeCategory.ClearQueue)
				{
					gameObject.SetActive(false);
                    gameplay.Unpause();
				}
				_state = 2;
            };
			_state = 1;
		}
	}
	

	/// <summary>
	/// In rush mode the resource slides lead to the hand animation. Otherwise they just close the
	/// tutorial.
	/// </summary>
	public void CallBackResourceInfo()
	{
		if (gameplay.isPizzaRush)
		{
			StartFirstStepsAnimation();
        }
        else
		{ 
			ClickOverlay();
        }
    }

	#region Overlay Methods

	public void ClickOverlay()
	{
		CancelInvoke("DelayPause");
		gameplay.Unpause();
		overlay.SetActive(false);
		overlayCockRoach.SetActive(false);
		overlayFirstSteps.SetActive(false);
		gameObject.SetActive(false);
	}

	public void StartOverlayCockRoach()
	{
		inactiveAll();
        InvokeActivate();

        gameObject.SetActive(true);
		overlayCockRoach.SetActive(true);
		// From() makes the overlay fade in from transparent over one second.
		overlayCockRoach.GetComponent<CanvasGroup>().DOFade(0, 1).From();
		gameplay.Pause();
	}

	#endregion

	#region HandAnimation

	void OnChangeRequestIngredient(Ingredient ingredient)
	{
		// Killing the previous tween keeps only one category button pulsing at a time.
		if (tween != null) tween.Kill();

		requestIngredient = ingredient;

		if (Closet.SelectedCategory != ingredient.Category && ingredient.Category != Ingredient.IngrCategory.Uncategorized)
		{
			switch (ingredient.Category) 
			{ 
                case Ingredient.IngrCategory.Vegetable :
					// The button pulses between its scale and 1.2 every 0.3 seconds forever. Meat
					// uses 1.4 instead.
					tween = switchCategoryVegetables.transform.DOScale(new Vector3(1.2f, 1.2f), 0.3f).SetLoops(-1, LoopType.Yoyo);
					break;
				case Ingredient.IngrCategory.Meat:
					tween = switchCategoryMeat.transform.DOScale(new Vector3(1.4f, 1.4f), 0.3f).SetLoops(-1, LoopType.Yoyo);
					break;
				case Ingredient.IngrCategory.Other:
					tween = switchCategoryOthers.transform.DOScale(new Vector3(1.2f, 1.2f), 0.3f).SetLoops(-1, LoopType.Yoyo);
					break;
			}
		}
    }

	void onSwitchCategory()
	{
		if ((requestIngredient == null) || (Closet == null)) return;

		// Once the requested category is selected, the pulse stops and all three buttons scale
		// back to 1.
		if (Closet.SelectedCategory == requestIngredient.Category)
		{
            if (tween != null) tween.Kill();

			switchCategoryMeat.transform.DOScale(new Vector3(1f, 1f), 0.3f);
			switchCategoryVegetables.transform.DOScale(new Vector3(1f, 1f), 0.3f);
			switchCategoryOthers.transform.DOScale(new Vector3(1f, 1f), 0.3f);
			
			Closet.OnChangeRequestIngredient -= OnChangeRequestIngredient;
			Closet.onSwitchCategory -= onSwitchCategory;
		}
	}


	public void StartFirstStepsAnimation()
	{
		inactiveAll();
		_state = 0;

		gameObject.SetActive(true);
		hand.SetActive(true);

		if (!gameplay.isPizzaRush)
		{
			// The available-ingredient list is replaced by one holding only the tomato ingredient
			// name.
			gameplay.CustomIngredientsListAvaiable = new List<string>();
			gameplay.CustomIngredientsListAvaiable.Add(GameController.Instance.Configuration.TomatoIngredientName);
        }
        else
        { 
			gameplay.RushController.CallBackTutorialEndOverlay();
		}

		GetComponent<Animator>().Play(FirstStepsStates[_state]);
		Pizza.OnReceiveIngredient += OnPizzaReceiveIngredient;
		Pizza.OnClear += OnPizzaClear;
		Pizza.OnBurn += OnPizzaBurn;
		Oven.OnPizzaReady += OnPizzaReady;
		gameplay.OnEarnMoneyRecipe += OnEarnMoney;
		ingredients = new List<string>();
		
		// The slide flow may still have a pause scheduled, so it is cancelled before unpausing.
		CancelInvoke("DelayPause");
		gameplay.Unpause();

		Speech.text = LanguageManager.Get("TUTORIAL_STEP_01");

		Abdul.SetActive(true);
		Abdul.GetComponent<CanvasGroup>().DOFade(0,0.3f).From(); 
	}

	void OnPizzaReceiveIngredient(Ingredient ingredient)
	{
		// Every ingredient is recorded, but the step advances only when the ingredient expected at
		// the current step arrives.
		ingredients.Add(ingredient.Name);
		switch (_state)
		{
			case 0:
				if (ingredient.Name == GameController.Instance.Configuration.SauceIngredientName)
					NextFirstStepsAnimation();
				break;
			case 1:
				if (ingredient.Name == GameController.Instance.Configuration.CheeseIngredientName)
					NextFirstStepsAnimation();
				break;
			case 2:
				if (ingredient.Name == GameController.Instance.Configuration.TomatoIngredientName)
					NextFirstStepsAnimation();
				break;
		}
	}

	void OnEarnMoney(Recipe pizza)
	{
		hand.SetActive(false);

		DesactiveTutorial();

		// Oven.OnPizzaReady is not removed here, because OnPizzaReady removes itself after the
		// first ready pizza.
		Pizza.OnReceiveIngredient -= OnPizzaReceiveIngredient;
		Pizza.OnClear -= OnPizzaClear;
		Pizza.OnBurn -= OnPizzaBurn;
		gameplay.OnEarnMoneyRecipe -= OnEarnMoney;
	}

	void OnPizzaReady()
	{
		if (gameplay.isPizzaRush)
		{
			gameplay.RushController.CallBackTutorialRush();
        }
		Oven.OnPizzaReady -= OnPizzaReady;
	}

	void OnPizzaClear(bool valid)
	{
		// Clearing the pizza, valid or not, restarts at the sauce step with an empty ingredient
		// record.
		_state = 0;
		ingredients = new List<string>();
		GetComponent<Animator>().Play(FirstStepsStates[_state]);
		Speech.text = LanguageManager.Get("TUTORIAL_STEP_01");
	}

	void OnPizzaBurn()
	{
		// A burn advances only at the oven step, moving to state 4.
		if (_state == 3)
			NextFirstStepsAnimation();
	}

	void NextFirstStepsAnimation()
	{
		_state++;
		// After the increment, the step is recomputed from the first missing ingredient in the
		// order sauce, cheese, tomato. If cheese was added before sauce, the step stays at 0.
		if (!ingredients.Contains(GameController.Instance.Configuration.SauceIngredientName))
		{
			_state = 0;
			Speech.text = LanguageManager.Get("TUTORIAL_STEP_01");
		}
			
		else if (!ingredients.Contains(GameController.Instance.Configuration.CheeseIngredientName))
		{
			_state = 1;
			Speech.text = LanguageManager.Get("TUTORIAL_STEP_02");
		}
			
		else if (!ingredients.Contains(GameController.Instance.Configuration.TomatoIngredientName))
		{
			_state = 2;
			Speech.text = LanguageManager.Get("TUTORIAL_STEP_03");
		}
			
		else if (_state < 3)
		{
			_state = 3;
			Speech.text = LanguageManager.Get("TUTORIAL_STEP_04");
		}
		else
		{
			Speech.text = LanguageManager.Get("TUTORIAL_STEP_04");

		}

		// The last FirstStepsStates entry is never played. With 5 entries, states 0 to 3 play and
		// reaching 4 ends the tutorial.
		if (_state < FirstStepsStates.Count-1 )
		{
			var currentState = FirstStepsStates[_state];
			GetComponent<Animator>().Play(currentState);
			// Only the animator state named "Forno" turns on the oven line overlay.
			if (currentState == "Forno")
				gameplay.PlayOvenLinesOverlay();
			else
				gameplay.StopOvenLinesOverlay();
		}
		else
		{
			GetComponent<Animator>().Play("Default");
			gameplay.StopOvenLinesOverlay();
			gameObject.SetActive(false);
		}
    }

	

    public void SkipTutorial()
    {
		// This acts only in rush mode. It removes every pizza, oven and money handler, then
		// notifies the rush controller of both the end of the overlay and the end of the tutorial.
		if (gameplay.isPizzaRush)
		{
			gameplay.OnEarnMoneyRecipe -= OnEarnMoney;

			Pizza.OnReceiveIngredient -= OnPizzaReceiveIngredient;
			Pizza.OnClear -= OnPizzaClear;
			Pizza.OnBurn -= OnPizzaBurn;
			Oven.OnPizzaReady -= OnPizzaReady;

			gameplay.isTutorial = false;

			DesactiveTutorial();
			gameplay.RushController.CallBackTutorialEndOverlay();
			gameplay.RushController.CallBackTutorialRush();

			gameplay.Unpause();

		}
    }

	void DesactiveTutorial()
	{
		gameObject.SetActive(false);
	}
	
	#endregion

	#endregion

}
