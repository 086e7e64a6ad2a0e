/*
 * Builds the ingredient, power-up and recipe lists of a menu from the game configuration and marks
 * which ingredients the player owns. It also refreshes the points, money and level labels every
 * frame. Awake hands the canvas to GameController before Start builds the lists, and the
 * ingredient pass can raise a tutorial overlay over one locked ingredient. getMorePoints opens the
 * store only while a network is reachable.
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;

public class GetItensController : MonoBehaviour {

	public GameObject IngredientsScrollPlane;
	public GameObject PowerUpsScrollPlane;
	public GameObject RecipesCoverFlowPlane;
	public GameObject preFabIngredients;
	public GameObject preFabIngredientsTutorial;
	public GameObject preFabPowerUps;
	public GameObject preFabRecipes;

	public ScrollRectCenter IngredientsScrollContainer;

	public Text lblCookingPoints;
	public Text lblMoney;
	public Text lblLevel;
    public GameObject canvas;
	public ScrollRectCarousel recipesCarousel;
	public GameObject Overlay;

	private const int ingredientOffset = 292;
	public float PizzasOffset = 400;
	private const int ingredientScreenShowSize = 1168;

	public Button GetMoreCoins;


    private void Awake()
    {
        // Runs in Awake so the canvas reaches GameController before Start builds nodes from its
        // configuration.
        GameController.SetUp(canvas);
    }
    void Start () {

		buildNodes ();

		// Players on mission 1 or below never see the coin button. Otherwise it pulses between
		// normal size and 1.1 times every half second, endlessly, but only if a network is
		// reachable at start.
		if (PlayerDataManager.Instance.missionID <= 1) {
			GetMoreCoins.gameObject.SetActive(false);
		} else if (Application.internetReachability != NetworkReachability.NotReachable) {
			GetMoreCoins.transform.DOScale(Vector3.one*1.1f,0.5f).SetLoops(-1,LoopType.Yoyo);
		}
	}
 
	void Update () {

		lblCookingPoints.text = PlayerDataManager.Instance.CoockingPoints.ToString();
        lblMoney.text = LanguageManager.Format("{0:N0}",PlayerDataManager.Instance.Money);
        lblLevel.text = LanguageManager.Get("GAME_LEVELNUM_PREFIX", PlayerDataManager.Instance.Nivel);

      if (Input.GetKeyDown(KeyCode.Escape)) {
        	goBack ();
      }
 	}

	/// <summary>
	/// Centers the list on the given ingredient, then lays a copy of that node over it on the
	/// current canvas at the same world position. The copy fades in over one second after a
	/// one-second delay.
	/// </summary>
	private void InitTutorialGetIngredient(IngredientsNode curIngr){

		GameObject overlay = Instantiate (Overlay);

        OverlayTutorial ovTutorial = overlay.GetComponent<OverlayTutorial>();

        overlay.transform.SetParent (InterfaceControllerManager.Instance.currentCanvas.transform,false);

		// faz o scroll se mover ate o ingrediente certo
		IngredientsScrollContainer.CenterToItem(curIngr.GetComponent<RectTransform>());
		// instancia o prefab do ingrediente igual a da lista de ingredientes


		GameObject tutorialNodeObject = Instantiate(preFabIngredientsTutorial);
		IngredientsNode tutorialNode = tutorialNodeObject.GetComponent<IngredientsNode>();
		tutorialNode.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform,false);
		// seta a posição do Ingrediente pra igual ao da lista de ingrediente
		tutorialNode.gameObject.transform.position = curIngr.gameObject.transform.position;

		tutorialNode.buildNode(curIngr.id);

		// faz brilhar o ingrediente
		tutorialNode.GetComponent<CanvasGroup>().DOFade(0, 1).From().SetDelay(1);


	}

	private void buildNodes() {
        NotificationController.Instance.RequestAllQueueNotification();
		float totalIngsLength = 0;
		bool isLockedIng = false;
		// Building Ingredients Nodes
		foreach (Ingredient ingredient in GameController.Instance.Configuration.Pizzas.Ingredients) {
			GameObject obj = Instantiate(preFabIngredients);
			IngredientsNode node = obj.GetComponent<IngredientsNode>();

			// Writes the result onto the shared configuration object.
			ingredient.IsAvaiable = isAvaiableIngredient(ingredient);
			// Only the leading run of owned ingredients is measured, because any owned ones after
			// the first unowned one add nothing. Owned, owned, locked, owned gives 584.
			if(ingredient.IsAvaiable && !isLockedIng) {
				totalIngsLength += ingredientOffset;
			} else {
				isLockedIng = true;
			}

			node.transform.SetParent(IngredientsScrollPlane.transform, false);
			node.buildNode(ingredient);

			// The tutorial fires only on level 2 and only while that ingredient is still unowned.
			if(PlayerDataManager.Instance.levelID == 2 && ingredient.Name == "Manjericao" && !ingredient.IsAvaiable) {
				InitTutorialGetIngredient(node);
			}
		}

		// Once the owned run fills the 1168-wide view (four 292-wide nodes), the content slides
		// left so the last owned ingredient ends at the right edge. Five owned give x = -292.
		if(totalIngsLength >= ingredientScreenShowSize) {
			RectTransform ingContentRT = IngredientsScrollPlane.GetComponent<RectTransform>();
			Vector2 newPos = ingContentRT.anchoredPosition;
			newPos.x = ingredientScreenShowSize - totalIngsLength;
			ingContentRT.anchoredPosition = newPos;
		}

		// Building PowerUps Nodes
		foreach (PowerUp powerup in GameController.Instance.Configuration.PowerUps) {
			GameObject obj = Instantiate(preFabPowerUps);
			PowerUpNode node = obj.GetComponent<PowerUpNode>();
			node.transform.SetParent(PowerUpsScrollPlane.transform, false);
			node.buildNode(powerup, checkAmountPowerUp(powerup));
		}

		// Building Recipes Nodes
		int j = 0;
		foreach (Recipe recipe in GameController.Instance.Configuration.Pizzas.Recipes) {
			GameObject obj = Instantiate(preFabRecipes);
			RecipeNode node = obj.GetComponent<RecipeNode>();

			RectTransform rect = node.GetComponent<RectTransform>();
			// Position is set before parenting, and SetParent with false keeps local values, so
			// recipe j sits at j * PizzasOffset.
			rect.anchoredPosition = new Vector2(j * PizzasOffset, 0);

			node.transform.SetParent(RecipesCoverFlowPlane.transform, false);
			node.buildNode(recipe);
			j++;
		}
		RectTransform content = RecipesCoverFlowPlane.GetComponent<RectTransform>();
		// Content width matches the laid-out recipes, so three recipes at 400 give 1200. The
		// carousel is set up only after that.
		content.sizeDelta = new Vector2 (j * PizzasOffset, content.sizeDelta.y);
		recipesCarousel.SetUp ();
	}

	/**
	 * Check if number of instances of a powerup in the available power ups list
	 * @return int amount of the powerup
	 */
	private int checkAmountPowerUp(PowerUp powerup) {
		int amount = 0;
		// Each matching ID counts once, so duplicates add up to the owned amount.
		foreach(string id in PlayerDataManager.Instance.AvailablePowerUpsIds) {
			if(id == powerup.ID) {
				amount++;
			}
		}
		return amount;
	}

	private bool isAvaiableIngredient(Ingredient ingredient){
		foreach (Ingredient available in PlayerDataManager.Instance.AvailableIngredients) {
			// Ownership is matched by name, not by object identity.
			if(available.Name == ingredient.Name){
				return true;
			}
		}
		return false;
	}

	public void goBack() {
		InterfaceControllerManager.Instance.goBack("UseSkillPointsMenu");
	}

	public void getMorePoints(){
		if(Application.internetReachability == NetworkReachability.NotReachable){
            InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"), null, null);
			return;
		}
		InterfaceControllerManager.Instance.loadScene("StoreMoneyMenu", true);
	}
}
