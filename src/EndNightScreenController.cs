using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening; 

/// <summary>
/// End-of-night summary: counts money, animates the XP bar, handles level up, then shows gifts one
/// by one and missions.
/// </summary>
public class EndNightScreenController : MonoBehaviour {

	public Counter lbl_money;
	public Text lbl_title;
	public GameObject canvas;
	public GameObject btn;
	public GameObject title;
	public GameObject content;
	public LevelBarController LevelBar;
	public GameObject btnGetFace;
	public GameObject hero;
	public GameObject missions;
	public GameObject ratebutton;
	List<PowerUp> Gift;

	public bool ShowVideoAlert = false;

	public GameObject ProgressDisplay;
	public Image Progress;
	
	void Awake() {
		GameController.SetUp (this.canvas);
	}

	void Start () {
		this.lbl_title.text = LanguageManager.Get("ENDNIGHT_MSG",PlayerDataManager.Instance.levelID+1);
		this.btn.SetActive(false);

		this.btnGetFace.SetActive(false);
		this.hero.SetActive(false);
		this.content.SetActive(false);
		this.ratebutton.SetActive(false);
		this.missions.SetActive(false);
		this.ProgressDisplay.SetActive(false);

		title.transform.DOScale(new Vector3(0f,0f), 1f).From().SetEase(Ease.OutExpo).OnComplete(Init);
	}

	bool hasCheckedLevel = false;
	bool hasLevelUp = false;

	void Init(){
		if (GamePlayController.Instance == null) {
			initScreen(0,0);
		} else {
			initScreen (GamePlayController.Instance.scoreMoney, GamePlayController.Instance.scoreXP);
		}
	}

	void ShowMission(){
		//Caso nao seja level up, exibe as missoes
		if (PlayerDataManager.Instance.CanShowMissionUI(GameController.Instance.Configuration)) {
			missions.SetActive(true);
			missions.GetComponent<MissionController>().showMission(false);
			missions.GetComponent<RectTransform>().DOLocalMoveX(1900f,1f).From().SetEase(Ease.OutExpo);
		}
	}

	public void initScreen(int money, int xp) {

		// The XP held before this night, so the bar animates from it up to the current total.
		int xpToCount = Mathf.Max(PlayerDataManager.Instance.XP - xp,0);

		// Without a gameplay controller, as when opened directly, there are no gifts.
		this.Gift = GamePlayController.Instance == null ? new List<PowerUp> () : GamePlayController.Instance.Gift;

		this.content.SetActive (true);

		//Call Animation to finish this level
		//Apos completar barra, e armazenar nivel novo, consulta se deve exibir o CONTINUE POR AQUI ou o SHARE GIFT DEBAIXO
		//Linhagem de pontuacao atribuida BARRA:ENDNIGHTSCREEN INIT::::
		LevelBar.ProgressAnimation(xpToCount, PlayerDataManager.Instance.XP, this.OnEndBarUpdate, this.OnLevelUp);

		//Chamadas sao feitas dentro do LevelBarController
		//CheckUpgradeNivel
		this.DisplayButton();
		this.DisplayProgress();

		// Destroyed only after score and gifts are read, since the Gift list is kept by reference.
		if (GamePlayController.Instance != null)
			GameObject.Destroy(GamePlayController.Instance.gameObject);

		this.lbl_money.TweenTo(money, 1f);
		this.content.GetComponent<CanvasGroup>().DOFade(0f,1f).From().SetEase(Ease.OutExpo);

		//Rnadom rate display
		if (PlayerDataManager.Instance.missionID >= 3 && Random.value > 0.5) {
			this.ratebutton.SetActive(true);
		}

		//Check Achievements
		GameController.Instance.Achievements.CheckGamePlayAchievements ();
	}

	void CheckAndUpdateLevel(){
		// The bar may call either callback; this guard advances the level only once per screen.
		if (!hasCheckedLevel) {
			PlayerDataManager.Instance.ContinueToNextLevel();
			hasLevelUp = PlayerDataManager.Instance.CheckUpgradeNivel(GameController.Instance.Configuration);
			hasCheckedLevel = true;
		}
	}

	void OnEndBarUpdate(){
		CheckAndUpdateLevel();
		//apenas mostra a a proxima fase caso nao tenha feito level up
		if(!hasLevelUp){
			ShowGifts();
			ShowMission();
		}
	}

	void OnLevelUp(){
		CheckAndUpdateLevel();
		//Tendo feito level up, mostra a barra de upgrade
		if(hasLevelUp){
			ShowGifts();
			ShowMission();
		}
	}

	void ShowGifts(){

		//Gif sera alocado caso tenha poderes para serem atribuidos
		if (Gift.Count > 0) {
			// Gifts are shown one at a time; the alert calls ShowGifts again by name, so this
			// repeats until the list is empty.
			InterfaceControllerManager.Instance.alertController.initPowerupGift(Gift[0],gameObject,"ShowGifts");
			Gift.RemoveAt (0);

		} else {
			//Sem gift a ser exibido, pode abrir campanha de video automaticamente ou ao clicar na borboleta
			if (ShowVideoAlert) {
				GameController.Instance.RequestVideo (windowPromo.WindowPromoType.Random);
			}

			// The continue button is enabled only after every gift has been shown.
			btn.GetComponent<Button>().interactable = true;
		}
	}

	public void CallRateGame() {
		StartMenuController.Rate();
	}

	private void DisplayButton(){
		this.btn.SetActive(true);
		this.hero.SetActive(true);
		this.btn.GetComponent<CanvasGroup>().DOFade(0f,1f).From().SetDelay(2f);
		this.hero.transform.DOLocalMoveY(-1000f,1f).From().SetEase(Ease.OutExpo);
	}

	private void DisplayProgress(){
		this.ProgressDisplay.SetActive(true);
		this.ProgressDisplay.transform.DOLocalMoveY(-1500f,1f).From().SetEase(Ease.OutExpo).SetDelay(0.6f);
		// Share of levels completed; at level 3 of 10, 2/10 fills 20%.
		float percent = (float)(PlayerDataManager.Instance.Nivel-1)/(float)GameController.Instance.Configuration.Niveis.Count;
		Progress.fillAmount = 0f;
		Progress.DOFillAmount(percent,1f).SetEase(Ease.OutBack).SetDelay(1f);
	}

	public void goToNextNight() {
		InterfaceControllerManager.Instance.loadScene("MainMenu", false);
	}

	void OnDestroy(){
		//StopMusicWhenLevelClosed
		GameController.Instance.Mixer.StopPlayer();
	}
}
