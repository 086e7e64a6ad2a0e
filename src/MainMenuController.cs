/*
 * Drives the main menu scene. Awake sets up the game controller with the canvas and hides the
 * new-floor banner. Start reads player data to fill the money, level and XP labels and slides the
 * pizzeria into place, scrolling further with fireworks and a new-floor banner after a stage-up.
 * It then picks a layout and at most one tutorial or unlock overlay from levelID, missionID and
 * levelInMission. UpdateLabels is subscribed to player status changes and AutenticationResponse to
 * sign-in events, and OnDestroy removes both. The zoom button toggles between the full interface
 * and the pizzeria view through isInterfaceVisible, with clickBusy blocking repeat clicks until
 * the tweens finish.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Evnenix.Common.Social;
using UnityEngine.EventSystems;
using Evnenix.Common;

public class MainMenuController : MonoBehaviour
{
	public bool HideInterfaceOnFirstLevels = true;
	/// <summary>
	/// When true, startNight skips the power-up window for levelID 0 and 1 and loads the "main"
	/// level directly.
	/// </summary>
	public bool HidePowerUpGuestOnFirstLevels = true;

	public Counter Money;
	public Counter MoneyCenter;

	public UnityEngine.UI.Text lblNivel;
	public UnityEngine.UI.Text lblCookingPoints;
	public UnityEngine.UI.Text lblNight;
	public UnityEngine.UI.Text lblNextLevel;

	public ShowableRectTransform btnZoom;
	public Sprite ZoomOnSprite;
	public Sprite ZoomOffSprite;

	public GameObject btnGetResources;
	public GameObject btnBuyItem;
	public GameObject btnSlide;

	public CanvasGroup btnStartContainer;

	public UnityEngine.UI.Slider progressToNextLevel;
	public ShowableRectTransform progressDisplay;

	public GameObject canvas;
	public GameObject center;
	public ShowableRectTransform TopInterface;
	public ShowableRectTransform btnExit;
	public GameObject OverlayLeft;
	public GameObject OverlayRight;
	public GameObject OverlayUnlockPizzaRush;
	public GameObject GetResourcesButton;

	public LogoAnimation Logo;
	public PizzariaController Pizzaria;
	public UnityEngine.UI.Text PostSocialText;
	public windowPowerUp powerUpWindow;
	public GameObject MoreCoins;

	public float FireworksDiff;
	public GameObject Fireworks;
	public GameObject NewFloor;

	public AudioSource YeahAudioSource;

	public RectTransform TopHorizontalLayoutTransform;
	public RectTransform StoreHorizontalLayoutTransform;

	/// <summary>
	/// Looping shine tween on the login button's material; it is killed when the login button is
	/// pressed and when this menu is destroyed.
	/// </summary>
	private Tween postSocialTween;
	/// <summary>
	/// True while the center group, exit button and progress bar are shown. zoomPizzeria flips it,
	/// and ChangeTopInterface reads it to choose which layout to apply; a new-floor start sets it
	/// false.
	/// </summary>
	private bool isInterfaceVisible;
	public bool ForceAnimateNewFloor = false;

	/// <summary>
	/// Pulse on the zoom button, started by CheckButtonsAnimation and killed on the first zoom
	/// click.
	/// </summary>
	private Tween bntZoomTween;

	/// <summary>
	/// Base delay in seconds that the entry animations stagger from: the center fades in at 0.3 +
	/// 0.3 = 0.6s and the start container at 0.9s.
	/// </summary>
	private const float initialDelay = 0.3f;
	/// <summary>
	/// Cleared only for the oven tutorial, so ChangeBuyItemButtonParent moves the real buy button
	/// without leaving a copy behind.
	/// </summary>
	private bool IsToCreateInstanceOfBuyButton = true;

	void Awake()
	{
		// Runs in Awake so that GameController.Instance is ready before Start reads its
		// configuration.
		GameController.SetUp(canvas);

		NewFloor.SetActive(false);
	}

	// Use this for initialization
	private void Start()
	{
		PlayerDataManager pdm = PlayerDataManager.Instance;

		// Players at mission 0 or 1 don't get the buy-coins button, and purchases are preloaded
		// only when the button is shown.
		if(pdm.missionID <= 1){
			MoreCoins.SetActive(false);
		}else{
			Purchaser.PreLoad();
		}

		this.SetupInfo(GameController.Instance.Configuration);

		isInterfaceVisible = true;

		float finalYPos = 0f;
		bool animateNewFloor = false;

		// After a stage-up the pizzeria moves by its floor position and the new-floor banner plays
		// when the move ends. For example, with GetPosition 800 and FireworksDiff 100, the
		// fireworks sit at y 900 and the pizzeria moves to y -800.
		if(InterfaceControllerManager.Instance.stageUp)
		{
			finalYPos = Pizzaria.GetComponent<PizzariaController>().GetPosition();

			Vector3 pos = Fireworks.transform.localPosition;
			pos.y = finalYPos + FireworksDiff;
			Fireworks.transform.localPosition = pos;

			Pizzaria.GetComponent<RectTransform>().DOLocalMoveY(-finalYPos, 2).SetEase(Ease.InOutExpo).OnComplete(AnimateNewFloor);
			animateNewFloor = true;
		}else{
			Fireworks.SetActive(false);
			Pizzaria.GetComponent<RectTransform>().DOLocalMoveY(finalYPos, 2).SetEase(Ease.InOutExpo);
		}

		// Cleared so that a later return to this menu doesn't replay the stage-up scroll.
		InterfaceControllerManager.Instance.stageUp = false;
		this.Money.setScore(PlayerDataManager.Instance.Money);
		// levelID picks the layout. Level 0 is the minimal first-play view, level 1 adds the XP
		// bar, level 2 is the default view plus the ingredient tutorial while "Manjericao" is
		// unavailable, level 3 keeps the slide button, and later levels add one mission-dependent
		// overlay.
		switch (pdm.levelID)
		{
			case 0:
				StartFirstPlayDisplay();
				break;
			case 1:
				StartXPInfoDisplay();
				break;
			case 2:
				if(!pdm.AvailableIngredientsName.Contains("Manjericao"))
				{
					InitTutorialGetIngredient();
				}
				StartDefaultDisplay(false, false);
				break;
			case 3:
				StartDefaultDisplay(animateNewFloor, false, true);
				break;
			default:
				if (pdm.missionID == 0 || (pdm.missionID == 1 && pdm.levelInMission == 0))
				{
					this.StartDefaultDisplay(animateNewFloor, showTip: false);
				}
				else
				{
					this.StartDefaultDisplay(animateNewFloor);
				}

				// Only the first matching branch runs. For example, at mission 3, levelInMission
				// 2, with the buy-coin tutorial not yet shown, that tutorial runs and the Pizza
				// Rush unlock waits for a later visit.
				if(pdm.missionID == 1 && pdm.levelInMission == 0)
				{
					bool isImproveLvl1Active = GameController.Instance.Configuration.Improvements.Find(imp => imp.ID == "lvl1_display_1").IsActive;
					if(!isImproveLvl1Active)
					{
						InitTutorialImprovement("TUTORIAL_IMPROVEMENT");
					}
				}
				else if (pdm.missionID == 1 && pdm.levelInMission == 1)
				{
					if(Pizzaria.MoneyBag.activeSelf)
					{
						this.InitTutorialTip();
					}
				}
				else if (pdm.missionID >= 1 && pdm.levelInMission >= 2
					&& !PlayerDataManager.Instance.HasShownBuyCoinTutorial)
				{
					InitTutorialBuyCoins();
					// The flag is set at once, so the tutorial appears only once even if the
					// player leaves before finishing it.
					PlayerDataManager.Instance.HasShownBuyCoinTutorial = true;
				}
				else if (pdm.missionID == 2 && pdm.levelInMission == 0) 
				{
					bool isOvenBuyed = GameController.Instance.Configuration.Improvements.Find(imp => imp.ID == "DefaultOvenLVL2").IsActive;
					if(!isOvenBuyed)
					{
						IsToCreateInstanceOfBuyButton = false;
						InitTutorialImprovement("TUTORIAL_OVEN");
					}
				}
				else if (pdm.missionID >= 3
					&& !PlayerPrefs.HasKey("EnabledPizzaRush")
					&& pdm.levelInMission > 0)
				{
					// The key only records that the unlock was shown. Setting it before the
					// overlay appears keeps this branch from running again.
					PlayerPrefs.SetInt("EnabledPizzaRush", 1);
					InitUnlockPizzaRush();
				}

				break;
		}

		UpdatePostText();

		// AutenticationResponse removes itself after its first call, so this subscription covers
		// one sign-in result.
		SocialManager.Instance.OnAuthenticate += AutenticationResponse;

		pdm.OnChangeStatus += this.UpdateLabels;
		GameController.Instance.Achievements.CheckGameProgressAchievements();
		GameController.Instance.Save();

		// The night starts on its own only when the mission is incomplete, the manager's power-up
		// flag is set and no new-floor animation is playing.
		if(!pdm.CheckCompletedMission(GameController.Instance.Configuration) 
			&& InterfaceControllerManager.Instance.isWindowPowerUpActive
			&& !animateNewFloor)
		{
			startNight();
		}
		if(pdm.StateOfMission == PlayerDataManager.MissionState.PlayingCutscene)
			NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKMISSION_" + pdm.Mission.ID, pdm.Mission.ID, Notification.TypeOf.missionCompleted);
		NotificationController.Instance.RequestAllQueueNotification();

		// A one-shot message, cleared after it is shown so that it appears once.
		if(!string.IsNullOrEmpty(pdm.UpdateMessage)){
			InterfaceControllerManager.Instance.alertController.initAlertWindow(pdm.UpdateMessage, LanguageManager.Get("MENU_OK"));
			pdm.UpdateMessage = string.Empty;
		}
	}

	void UpdatePostText()
	{
		if(PostSocialText == null) return;

		UnityEngine.UI.Image bgBtnSocial = PostSocialText.transform.parent.GetComponent<UnityEngine.UI.Image>();

		// A signed-in player sees their name on the default material. Otherwise a per-call copy of
		// the shine material pulses _ShineWidth from 0.7 to 0.1 and back every 0.3s, leaving the
		// shared asset untouched.
		if(SocialManager.Instance.IsUserAuthenticated())
		{
			PostSocialText.text = LanguageManager.Get("USER_NAME_POST", SocialManager.Instance.localUser.userName);
			bgBtnSocial.material = null;
		}else{
			PostSocialText.text = LanguageManager.Get("LOGIN");
			var mat = Object.Instantiate(GameController.Instance.GameResources.SpriteLightMaterial);
			mat.SetFloat("_ShineWidth", 0.7f);
			postSocialTween = mat.DOFloat(0.1f, "_ShineWidth", initialDelay).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

			Sprite sprite = bgBtnSocial.sprite;
			// _Rect receives the sprite's bounds in its texture as fractions. For example, a rect
			// from (256,0) to (512,128) in a 1024x512 texture gives (0.25, 0, 0.5, 0.25).
			var xMin = sprite.textureRect.min.x / sprite.texture.width;
			var yMin = sprite.textureRect.min.y / sprite.texture.height;
			var xMax = sprite.textureRect.max.x / sprite.texture.width;
			var yMax = sprite.textureRect.max.y / sprite.texture.height;
			var rect = new Vector4(xMin, yMin, xMax, yMax);
			mat.SetVector("_Rect", rect);

			bgBtnSocial.material = mat;
		}
	}

	void OnDestroy()
	{
		// Unsubscribing stops the player-data and sign-in events from calling into this destroyed
		// menu.
		PlayerDataManager.Instance.OnChangeStatus -= this.UpdateLabels;
		SocialManager.Instance.OnAuthenticate -= AutenticationResponse;

		if(postSocialTween != null)
		{
			postSocialTween.Kill();
		}
	}

	public void ScrollPizzaria(Vector2 pos)
	{
		// The first scroll of the pizzeria hides the slide hint button.
		if (btnSlide.activeSelf)
		{
			btnSlide.SetActive(false);
		}
	}

	/// <summary>
	/// A button pulses to 1.1 scale, back and forth every 0.5s with no end, while the game
	/// controller reports something buyable or an improvement on higher floors. The resources and
	/// buy buttons pulse their child at index 1. Only the zoom tween is kept, so that the first
	/// zoom click can stop it.
	/// </summary>
	void CheckButtonsAnimation()
	{
		var gameController = GameController.Instance;

		if (gameController.HasIngredientThatPlayerCanBuy())
		{
			GetResourcesButton.transform.GetChild(1).DOScale(Vector3.one * 1.1f, .5f).SetLoops(-1, LoopType.Yoyo);
		}
		if (gameController.HasRecommendedImprovementThatPlayerCanBuy())
		{
			btnBuyItem.transform.GetChild(1).DOScale(Vector3.one * 1.1f, .5f).SetLoops(-1, LoopType.Yoyo);
		}
		if (gameController.HasImprovementOnHigherFloors())
		{
			bntZoomTween = btnZoom.transform.DOScale(Vector3.one * 1.1f, .5f).SetLoops(-1, LoopType.Yoyo);
		}
	}

	void InitUnlockPizzaRush()
	{
		GameController.Instance.Achievements.ChecUnlockPizzaRushAchievements();

		var go = GameObject.Instantiate(OverlayUnlockPizzaRush);
		// worldPositionStays false makes the overlay take its layout from the canvas.
		go.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);
	}

	void InitTutorialGetIngredient()
	{
		var overlay = GameObject.Instantiate(OverlayLeft).GetComponent<OverlayTutorial>();
		// When the overlay's tween starts, the resources button moves to the canvas top level so
		// that it draws above the overlay.
		overlay.tweenStartCallback = ChangeGetResourcesButtonParent;
		overlay.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);
	}

	void ChangeGetResourcesButtonParent()
	{
		// worldPositionStays true keeps the button at its screen position while it changes parent.
		GetResourcesButton.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, true);
	}

	void InitTutorial(string textKey, TweenCallback startCallback){
		this.StartCoroutine(_InitTutorial(textKey, startCallback));
	}

	void InitTutorialImprovement(string textKey){
		InitTutorial(textKey, ChangeBuyItemButtonParent);
	}

	void InitTutorialBuyCoins(){
		this.StartCoroutine(_InitTutorial("TUTORIAL_BUY_COINS", ChangeMoreCoinsButtonParent));
	}

	/// <summary>
	/// Waits one second, creates the left overlay, then sets its text key and start callback before
	/// attaching it to the canvas.
	/// </summary>
	IEnumerator _InitTutorial (string textKey, TweenCallback startCallback) {
		yield return new WaitForSeconds(1f);

		var overlay = GameObject.Instantiate(OverlayLeft).GetComponent<OverlayTutorial>();

		overlay.tweenStartCallback = startCallback;

		overlay.textMessage.GetComponent<TextMultilanguage>().key = textKey;
		overlay.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);
	}

	void ChangeBuyItemButtonParent()
	{
		// A copy takes the button's original place in the store layout while the real button moves
		// above the overlay.
		if(IsToCreateInstanceOfBuyButton)
			GameObject.Instantiate(btnBuyItem).transform.SetParent(btnBuyItem.transform.parent, false);
		
		btnBuyItem.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, true);
	}

	void ChangeMoreCoinsButtonParent(){
		MoreCoins.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, true);
	}

	/// <summary>
	/// The tip overlay opens on the right, and its start callback lifts the money bag above it. A
	/// PointerDown entry added to the bag's EventTrigger closes the overlay when the bag is tapped,
	/// so MoneyBag needs an EventTrigger component.
	/// </summary>
	void InitTutorialTip()
	{
		var overlay = GameObject.Instantiate(OverlayRight).GetComponent<OverlayTutorial>();
		overlay.tweenStartCallback = ChangePizzeriaTipParent;
		overlay.textMessage.GetComponent<TextMultilanguage>().key = "TUTORIAL_TIP";
		overlay.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);

		var trigger = Pizzaria.MoneyBag.GetComponent<EventTrigger>();
		var entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback = new EventTrigger.TriggerEvent();
		UnityEngine.Events.UnityAction<BaseEventData> callback = delegate(BaseEventData arg) {
			
			// The overlay may already have been destroyed; Unity's overloaded null check also
			// covers destroyed objects.
			if(overlay != null && overlay.gameObject != null)
				Destroy(overlay.gameObject);

		};
		entry.callback.AddListener(callback);
		trigger.triggers.Add(entry);
	}

	void ChangePizzeriaTipParent()
	{
		var rt = Pizzaria.MoneyBag.GetComponent<RectTransform>();
		rt.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);
		// The bag is reparented with worldPositionStays false, so this fixed anchored position
		// places it relative to the canvas.
		rt.anchoredPosition = new Vector2(-540, 175);
	}

	void StartFirstPlayDisplay()
	{
		btnExit.Show(initialDelay);
		GetResourcesButton.SetActive(false);
		btnBuyItem.SetActive(false);

		MoneyCenter.gameObject.SetActive(false);

		// From() grows the center from zero scale to its set scale, starting after 0.6s.
		center.transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack).SetDelay(initialDelay + 0.3f);
		btnSlide.SetActive(false);
	}

	void StartXPInfoDisplay()
	{
		btnExit.Show(initialDelay);
		btnGetResources.SetActive(false);
		btnBuyItem.SetActive(false);
		progressDisplay.Show(initialDelay);

		center.transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack).SetDelay(initialDelay + 0.3f);
		btnSlide.SetActive(false);
	}

	/// <summary>
	/// isNewFloor opens in the zoomed view: the center is hidden and ignores input, the zoom sprite
	/// is switched, and ChangeTopInterface moves the buy button into the top row. Otherwise the
	/// full interface fades in stage by stage. In both branches CheckButtonsAnimation runs when a
	/// show or fade tween completes.
	/// </summary>
	void StartDefaultDisplay(bool isNewFloor, bool showTip = true, bool showSlide = false)
	{
		MoneyCenter.gameObject.SetActive(false);

		btnZoom.Show(initialDelay + 0.3f + 0.1f);

		//Animate button Zoom alpha
		(btnZoom.GetComponent<CanvasGroup>()).DOFade(0f, 0.5f).From().SetEase(Ease.OutExpo).SetDelay(initialDelay + 0.3f + 0.1f);

		if(isNewFloor){
			isInterfaceVisible = false;
			
			var groupCenter = center.GetComponent<CanvasGroup>();
			groupCenter.alpha = 0f;
			groupCenter.interactable = false;
			groupCenter.blocksRaycasts = false;
			
			btnZoom.GetComponent<UnityEngine.UI.Image>().sprite = ZoomOnSprite;

			TopInterface.Show(initialDelay).OnComplete(CheckButtonsAnimation);
			// isInterfaceVisible is already false here, so this hides the top interface and moves
			// the buy button into the top row.
			ChangeTopInterface();
		}else{
			btnExit.Show(initialDelay);
			progressDisplay.Show(initialDelay);

			TopInterface.Show(initialDelay);

			// animate containers alpha and scale
			center.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).From().SetEase(Ease.OutExpo).SetDelay(initialDelay + 0.3f).OnComplete(CheckButtonsAnimation);
			btnStartContainer.DOFade(0f, 0.5f).From().SetEase(Ease.OutExpo).SetDelay(initialDelay + 0.3f + 0.3f);
			(btnStartContainer.transform).DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack).SetDelay(initialDelay + 0.3f + 0.3f);
		}

		if (!showSlide)
		{
			btnSlide.SetActive(false);
		}
	}

	void SetupInfo(GameConfiguration configuration)
	{
		// The level-up check runs before the labels are filled, so they show the updated Nivel.
		PlayerDataManager.Instance.CheckUpgradeNivel(configuration);

		this.Money.setScore(PlayerDataManager.Instance.Money);
		MoneyCenter.setScore(PlayerDataManager.Instance.Money);

		// levelID counts from zero, so it is shown plus one.
		lblNight.text = LanguageManager.Get("GAME_LEVEL_PREFIX", PlayerDataManager.Instance.levelID + 1);
		lblCookingPoints.text = PlayerDataManager.Instance.CoockingPoints.ToString();

		bool isMaster;
		// The bar spans XP from the previous Nivel's XPRequest to the next one's. For example,
		// with 100 and 250 and XP 180, the bar sits at 80 of 150 and the label shows 70 remaining.
		// At master level the bar is full and the label is hidden.
		var nextLevel = GameController.Instance.Configuration.GetNivel(PlayerDataManager.Instance.Nivel, out isMaster);
		if (!isMaster)
		{
			progressToNextLevel.minValue = GameController.Instance.Configuration.GetNivel(PlayerDataManager.Instance.Nivel - 1, out isMaster).XPRequest;
			progressToNextLevel.maxValue = nextLevel.XPRequest;

			lblNivel.text = LanguageManager.Get("GAME_LEVELNUM_PREFIX", PlayerDataManager.Instance.Nivel);
			lblNextLevel.text = LanguageManager.Get("MENU_FORNEXTLEVEL", nextLevel.XPRequest - PlayerDataManager.Instance.XP);
			progressToNextLevel.value = PlayerDataManager.Instance.XP;
		}else{
			lblNivel.text = LanguageManager.Get("GAME_LEVELNUM_PREFIX", "MAX");
			lblNextLevel.gameObject.SetActive(false);
			progressToNextLevel.minValue = 0;
			progressToNextLevel.maxValue = 100;
			progressToNextLevel.value = 100;
		}
	}

	public void UpdateLabels()
	{
		// Tweens whichever counter is active. The first-play and default layouts hide MoneyCenter,
		// while the level 1 layout leaves it active.
		if(MoneyCenter.gameObject.activeSelf)
		{
			MoneyCenter.TweenTo(PlayerDataManager.Instance.Money, 1f);
		}else{
			Money.TweenTo(PlayerDataManager.Instance.Money, 1f);
		}
	}


	void Update()
	{
		// Escape, which Unity also raises for the Android back button, returns to the start menu.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			InterfaceControllerManager.Instance.loadScene("StartMenu");
		}
	}

	public void startNight()
	{
		// The level is set first, and HidePowerUpGuestOnFirstLevels decides between the power-up
		// window and loading "main" directly.
		PlayerDataManager.Instance.SetLevel(GameController.Instance.Configuration);
		if(PlayerDataManager.Instance.levelID >1 || !HidePowerUpGuestOnFirstLevels)
		{
			powerUpWindow.AnimationIn();	
		}else{
			InterfaceControllerManager.Instance.loadlevel("main", Logo);
		}
	}

	bool clickBusy;
	public void zoomPizzeria()
	{
		// clickBusy is cleared only by ReleaseClickBusy when the start-container scale tween ends,
		// 0.6s delay plus 0.5s, so about 1.1s after the click.
		if(clickBusy) return;
		clickBusy = true;

		if(bntZoomTween != null){
			// Only CheckButtonsAnimation starts this pulse, so it stops here for the rest of the
			// scene.
			bntZoomTween.Kill(true);
		}

		if(isInterfaceVisible)
		{
			btnZoom.GetComponent<UnityEngine.UI.Image>().sprite = ZoomOnSprite;

			btnExit.Hide(0.0f);
			progressDisplay.Hide(0.0f);

			// When hiding, ChangeTopInterface runs after the 0.5s center fade and reads
			// isInterfaceVisible, which is false by then.
			center.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetEase(Ease.OutExpo).OnComplete(ChangeTopInterface);
			btnStartContainer.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutBack).SetDelay(0.6f).OnComplete(ReleaseClickBusy);

			isInterfaceVisible = false;
		}else{
			btnZoom.GetComponent<UnityEngine.UI.Image>().sprite = ZoomOffSprite;

			btnExit.Show(0.0f);
			progressDisplay.Show(0.0f);

			// When showing, the buy button's 0.3s fade-in triggers ChangeTopInterface, which moves
			// the button back to the store row as the center fades in.
			btnBuyItem.GetComponent<CanvasGroup>().DOFade(1f, initialDelay).OnComplete(ChangeTopInterface);
			center.GetComponent<CanvasGroup>().DOFade(1f, 0.5f).SetEase(Ease.OutExpo).SetDelay(initialDelay);
			btnStartContainer.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.6f).OnComplete(ReleaseClickBusy);

			isInterfaceVisible = true;
		}
	}

	void ChangeTopInterface ()
	{
		var groupCenter = center.GetComponent<CanvasGroup>();

		// Visible: the top interface shows, the buy button returns to the store row and the center
		// takes input. Hidden: the top hides, the buy button moves to the top row and fades in
		// from 0 over 1s, and the center blocks no raycasts.
		if (isInterfaceVisible)
		{
			TopInterface.Show(0.0f);
			btnBuyItem.transform.SetParent(StoreHorizontalLayoutTransform);
			btnBuyItem.GetComponent<CanvasGroup>().alpha = 1f;

			groupCenter.interactable = true;
			groupCenter.blocksRaycasts = true;
		}else{
			TopInterface.Hide(0.0f);
			btnBuyItem.transform.SetParent(TopHorizontalLayoutTransform);
			btnBuyItem.GetComponent<CanvasGroup>().DOFade(0f, 1f).From();
			
			groupCenter.interactable = false;
			groupCenter.blocksRaycasts = false;
		}
	}

	void ReleaseClickBusy(){
		this.clickBusy = false;
	}

	public void buyStore()
	{
		InterfaceControllerManager.Instance.loadScene("UseSkillPointsMenu");
	}

	public void buyMoney()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"));
			return;
		}
		InterfaceControllerManager.Instance.loadScene("StoreMoneyMenu");
	}

	public void goBack()
	{
		InterfaceControllerManager.Instance.loadScene("StartMenu");
	}

	public void buyImproviments()
	{
		InterfaceControllerManager.Instance.loadScene("ImprovementsMenu");
	}

	public void HandlePostClick()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"));
			return;
		}

		// A login starts only when not busy and not signed in. Removing the handler before adding
		// it keeps it registered once, and AutenticationResponse clears clickBusy.
		if(!clickBusy && !SocialManager.Instance.IsUserAuthenticated())
		{
			clickBusy = true;
			postSocialTween.Kill();
			SocialManager.Instance.OnAuthenticate -= AutenticationResponse;
			SocialManager.Instance.OnAuthenticate += AutenticationResponse;
			SocialManager.Instance.ForceLogin();
		}else if(postSocialTween != null){
			postSocialTween.Kill();
			UpdatePostText();
		}
	}

	void AutenticationResponse(bool response)
	{
		UpdatePostText();

		// The handler removes itself, so a later sign-in needs HandlePostClick to subscribe it
		// again.
		SocialManager.Instance.OnAuthenticate -= AutenticationResponse;

		this.clickBusy = false;
	}

	/// <summary>
	/// The banner grows from zero over 1s and then plays the sound. It shakes for 1.5s from the 1s
	/// mark, and its text fades out from 2.3s.
	/// </summary>
	void AnimateNewFloor(){
		NewFloor.SetActive(true);
		NewFloor.transform.DOScale(Vector3.zero, 1).From().OnComplete(PlayAudioYeah);
		NewFloor.transform.DOShakeRotation(1.5f, 45, 10, 30f, true).SetDelay(1);
		NewFloor.GetComponent<UnityEngine.UI.Text>().DOFade(0,0.5f).SetDelay(2.3f);
	}

	void PlayAudioYeah(){
		YeahAudioSource.Play();
	}
}
