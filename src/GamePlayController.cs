using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GamePlayController : MonoBehaviour
{
    public Action<Recipe> onPizzaGetOnQueueTop;
    public Action<Recipe> OnEarnMoneyRecipe;
    public Action onGameControllerIsReady;
    public Action onGameEnd;
    public Action onGamePause;
    public Action onGameResume;
    public Action onGameEndQueue;
    public Action onGameEmptyQueue;
    public Action<PowerUp> onPowerUpUsage;
    
    
    public int InitialFactorMoney = 1;
    public int level;
    public float pointsForBonnus;
    public float timerBonnus;
    public List<PowerUp> levelPowers;
    public PizzaStreamController pizzaStreamController;
    public OvenController ovenController;
    public PowerUpController powerUpController;
    public NightTimer nightTimer;
    public LevelPerformanceController levelPerformance;
    public BonusBarController bonusBar;
    public TutorialController tutorial;
    public IngredientController ingredientController; //closet
    public RecipeDisplayController recipeController;
    public List<string> CustomIngredientsListAvaiable;
    public bool isTutorial;

    private bool hasStarted;
    public bool initializeOnStart;
    public CockRoachController cockroachController;

    public int FactorMoney { get; set; }

    public Text GameOverMessageText;
    public Text NivelText;
    public GameObject HelpScreenPrefab;

    public Image OvenLinesOverlay;
    private Tweener ovenLinesOverlayTween;

    private int cockroach;

    public Level currentLevel { get; private set; }
    private GameConfiguration conf;

    public AudioClip LooseSound;
    public AudioClip WinSound;

    public List<PowerUp> Gift;

    public GameObject PizzaRushControllerPrefab;
    public PizzaRushController RushController { get; private set; }

    public GameObject PizzaEditorControllerPrefab;
    public PizzaEditorController EditorController { get; private set; }

    public bool isPizzaRush;
    public bool isEditorMode;
    private float initialTime;
    private float accTime;
    public float extraTime = 10;

    public FeedBackMessageController FeedBackMessage;

    private static GamePlayController instance;

    public static GamePlayController Instance {
        get {
            return instance;
        }
    }

    private bool isQueueEmpty;
    private bool isRunning;
    public bool IsRunning {
        get {
            return isRunning;
        }
    }
    public GameObject canvas;

    public int scoreMoney
    {
        get
        {
            return levelPerformance.ScoreMoney;
        }
    }
    public int scoreXP
    {
        get
        {
            return levelPerformance.ScoreXP;
        }
    }

    //Init
    private void Awake()
    {
        conf = GameController.Instance.Configuration;
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        GameController.SetUp(canvas);

        // se for pizza rush, garante esse modo na inicialização do controller.
        if (isPizzaRush == false)
            isPizzaRush = InterfaceControllerManager.Instance.isPizzaRush;

        // pizza rush?
        if (isPizzaRush)
        {
            GameObject rushInstance = Instantiate(PizzaRushControllerPrefab);
            rushInstance.GetComponent<RectTransform>().SetParent(canvas.GetComponent<RectTransform>(), false);
            RushController = rushInstance.GetComponent<PizzaRushController>();
            RushController.nightTimer = nightTimer;
            RushController.pizzaStreamController = pizzaStreamController;
            RushController.NivelText = NivelText;
            RushController.Closet = ingredientController;
            RushController.tutorial = tutorial;
        }
        else if (isEditorMode)
        {
            NivelText.gameObject.SetActive(false);
            GameObject editorInstance = Instantiate(PizzaEditorControllerPrefab);
            editorInstance.GetComponent<RectTransform>().SetParent(canvas.GetComponent<RectTransform>(), false);
            EditorController = editorInstance.GetComponent<PizzaEditorController>();
            EditorController.RecipeController = recipeController;
        }
        else
        {
            NivelText.gameObject.SetActive(false);
        }

        ResetFactorMoney();
    }

    // Inicia a execução do gamePlay
	void Start () {
	    if (ovenController == null)
            Debug.LogError("Defina referencia do OvenController");
        if (pizzaStreamController == null)
            Debug.LogError("Defina referencia do PizzaStreamController");
        if (nightTimer == null)
            Debug.LogError("Defina referencia do NightTimer");
        if (levelPerformance == null)
            Debug.LogError("Defina referencia do LevelPerformanceController");
        onGameEnd += ClearCallbackFromLoader;
        
        hasStarted = true;
        
        // se for pizza rush, inicia o modo rush
        if (isPizzaRush && RushController != null)
            InitializeRush();
        else if (initializeOnStart)
            Initialize(currentLevel);
        else if (InterfaceControllerManager.Instance.lastScene != string.Empty)
        {
            InterfaceControllerManager.Instance.loader.BeforeFadeIn += LoadCurrentLevel;
        }

    }
	void LoadCurrentLevel()
	{
		Initialize(currentLevel);
	}

	void ClearCallbackFromLoader()
	{
		InterfaceControllerManager.Instance.loader.BeforeFadeIn -= LoadCurrentLevel;
	}

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // open popup option
	        callPopUpOptions();
        }

    }
    //Main methods
    /**
     * Inicializa um novo level de gameplay
     * @level - a próxima fase a ser configurada pelo GamePlayController
     **/
    public void Initialize(Level level)
    {
#if DEBUG_PIZZA
        Debug.Log("Inicializando um level de gameplay maparando fornos e pizzas");
#endif
        initialTime = UnityEngine.Time.time;
        levelPowers = new List<PowerUp>(PlayerDataManager.Instance.AllocatedPowerUps);
        if (level == null)
            currentLevel = PlayerDataManager.Instance.Level;
        else
            currentLevel = level;
        currentLevel.Initialize(conf, PlayerDataManager.Instance.AvailableRecipes);

        isQueueEmpty = false;
        if (!hasStarted)
            // o level vai ser inicializado no start, já que o controller não está inicializado ainda. 
            initializeOnStart = true;
        else
        {
            InitializePizzaStreams();
            SetLevelPowerUps();
            isRunning = true;
            if (onGameControllerIsReady != null)
                onGameControllerIsReady();
        }
        
        if (currentLevel.Cockroach.Max > 0)
        {
            cockroachController.InitCockRoachSettings(currentLevel.Cockroach.Min, currentLevel.Cockroach.Max, currentLevel.TotalDuration);
        }

        PlayerDataManager.Instance.ResetCurrentGameCounters();
    }

    /**
     *  Inicia o jogo como no modo de edição de pizza. 
     *  O modo só funciona até a configuração de uma pizza. 
     **/
    public void InitializeEditor()
    {
        EditorController.Initialize();
        isRunning = true;
        if (onGameControllerIsReady != null)
            onGameControllerIsReady();
    }
    //Comeca o Modo Rush
    public void InitializeRush()
    {
        RushController.Initialize();
        isRunning = true;
        initialTime = UnityEngine.Time.time;
        if (onGameControllerIsReady != null)
            onGameControllerIsReady();
    }
    /*
     * Realiza a inicialização necessária depois que o jogo é inicializado. 
     * O objetivo é que dependendo do nível do jogador, novas pizzas podem ser liberadas,
     * e o jogo deve esperar todos os StreamControllers estarem prontos antes de iniciar.
     * 
     * Isso também permite a criação de novas funções, como a destruição dos pedidos do 
     * tipo fast e a inclusão de novos pedidos durante o minuto de bônus.
     * */
    private void InitializePizzaStreams()
    {
        pizzaStreamController.InitializeStreams(currentLevel.pizzaStreams);
        nightTimer.StartTheNight(currentLevel.TotalDuration);
    }

    /**
     * é chamado após a inicialização para que o useController não tenha suas matrizes incompletas
     **/
    public void SetLevelPowerUps()
    {
        powerUpController.PlacePowerUp();
    }

    public bool UsePowerUp(PowerUp selectedPower, bool wasted)
    {
        if (powerUpController.UsePowerUp(selectedPower))
        {
            if(wasted == false)
                 WastePowerUp(selectedPower);

            if (onPowerUpUsage != null)
                onPowerUpUsage(selectedPower);
            
            return true;
        }
        else
        {
            return false;
        }
        
    }

    private void WastePowerUp(PowerUp wastePower)
    {
        for (int i = 0; i < levelPowers.Count; i++)
        {
            var power = levelPowers[i];
            if (wastePower.ID == power.ID)
            {
                levelPowers.RemoveAt(i);
                break;
            }
        }
    }

    public void EndPowerUp(PowerUp wastePower)
    {
        powerUpController.EndPowerUp(wastePower);
    }

    public void NotifyEmptyQueue()
    {
        if (!pizzaStreamController.NextStream())
        {

            if (isPizzaRush)
            {
                // só chama uma nova rodada caso o jogador ainda não tenha terminado as pizzas configuradas
                if (!RushController.FinishedConfiguration)
                {
                    if (onGameEmptyQueue != null)
                        onGameEmptyQueue();
                    RushController.NextLevel();
                }
            }
            else
            {
                isQueueEmpty = true;

                onGameEndQueue();

                if (ovenController.IsEmpty())
                {
                    CompleteLevel();
                }
            }
        }
    }

    public void NotifyFullQueue()
    {
        ShowGameOverMessage(LanguageManager.Get("GAME_FULLQUEUE"));
        FailLevel();
    }

    
    public void SaveScore(Recipe recipe, int cost)
    {
        
        if (isRunning)
        {
            int money = recipe.GetProfitFor(cost, conf);
            int moneyWithFactor = FactorMoney * money;
            int moneyExtraProfit = moneyWithFactor - money;
            levelPerformance.RegisterScore(moneyWithFactor, recipe.ScoreXp * bonusBar.Value, moneyExtraProfit);
            var playerData = PlayerDataManager.Instance;
            foreach(string ingredientName in recipe.IngredientsName)
            {
                playerData.CountIngredientUsage(ingredientName);
            }

            if ( isQueueEmpty && ovenController.IsEmpty() && !isPizzaRush)
            {
                CompleteLevel();
            }
        }
        
        bonusBar.ShowBonusCount(recipe);
        
        if (OnEarnMoneyRecipe != null)
            OnEarnMoneyRecipe(recipe);
    }

    public void PlayOvenLinesOverlay()
    {
        Color tweenColor = OvenLinesOverlay.color;
        tweenColor.a = 0.2f;
        OvenLinesOverlay.color = tweenColor;
        
        if (ovenLinesOverlayTween == null)
        {
            tweenColor.a = 0.4f;
            ovenLinesOverlayTween = OvenLinesOverlay.DOColor(tweenColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }
        else
        {
            if(ovenLinesOverlayTween.IsPlaying() == false)
            {
                ovenLinesOverlayTween.Restart();
                ovenLinesOverlayTween.Play();
            }
        }
    }
    
    public void StopOvenLinesOverlay()
    {
        if (ovenLinesOverlayTween != null && ovenLinesOverlayTween.IsPlaying())
        {
            ovenLinesOverlayTween.Pause();
            var overlayColor = OvenLinesOverlay.color;
            overlayColor.a = 0;
            OvenLinesOverlay.color = overlayColor;
        }
    }

    // Method to not spend powerups that were not used during the level
    public void dellocatePowerUps()
    {
        int dellocatePower = 0;
        foreach (var power in PlayerDataManager.Instance.AllocatedPowerUps)
        {
            if (!levelPowers.Remove(power))
            {
                PlayerDataManager.Instance.spendPowerUp(power.ID);
                dellocatePower++;
            }
        }
#if DEBUG_PIZZA
        Debug.Log("Realocados " + dellocatePower + " powerups!");
#endif
    }

    public void ResetFactorMoney()
    {
        FactorMoney = InitialFactorMoney;
    }

    //Level finish methods
    private void CompleteLevel()
    {
        accTime += UnityEngine.Time.time - initialTime;
        Analytics.CustomEvent("completeLevel", new Dictionary<string, object>
        {
            { "levelNum",  PlayerDataManager.Instance.Nivel},
            { "levelID",  PlayerDataManager.Instance.levelID},
            { "money", scoreMoney},
            { "xp", scoreXP},
            { "playTime",  accTime},
            {"levelName", currentLevel.name}
        });
        dellocatePowerUps();
        onGameEnd();
        nightTimer.EndNight();
        GameController.Instance.Mixer.ChangeLowMusic(true);
        GameController.Instance.Mixer.PlaySoundFx(WinSound);

        PlayerDataManager.Instance.AddBackedPizzas(ovenController.BakedPizzas);
        
        GameController.Instance.Achievements.CheckRecipesAchievements(ovenController);
    }

    public void SetBonusTime(int bonusValue)
    {
        levelPerformance.RegisterScore(0, bonusValue, 0);
    }

    public void EndSetBonus() {
        this.Invoke("LoadEndNight", 1f);
    }

    void LoadEndNight()
    {
        DontDestroyOnLoad(this.gameObject);
        PlayerDataManager.Instance.SaveRakingScore(scoreMoney, scoreXP);
        PlayerDataManager.Instance.KillCockRoach(cockroach);

        InterfaceControllerManager.Instance.loadScene("EndNightScreen", false);
    }

    private void FailLevel()
    {
        accTime += UnityEngine.Time.time - initialTime;
        if (isPizzaRush)
        {
            Analytics.CustomEvent("endPizzaRush", new Dictionary<string, object>
            {
                { "score",  scoreXP},
                { "playTime",  accTime},
                {"levelReached", RushController._currentLevel }
            });
        }
        else
        {
            PlayerDataManager.Instance.KillCockRoach(cockroach);
            Analytics.CustomEvent("failLevel", new Dictionary<string, object>
            {
                { "levelNum",  PlayerDataManager.Instance.Nivel},
                {"levelName", currentLevel.name},
                { "levelID",  PlayerDataManager.Instance.levelID},
                { "money", scoreMoney},
                { "xp", scoreXP},
                { "playTime",  accTime}
            });
        }
        
        dellocatePowerUps();
        isRunning = false;

        if (isPizzaRush)
        {
            
        }
        else if (currentLevel.ContinueOnLose)
        {
            PlayerDataManager.Instance.ContinueToNextLevel();
        }

        onGameEnd();
        GameController.Instance.Mixer.ChangeLowMusic(true);
        GameController.Instance.Mixer.PlaySoundFx(LooseSound);
        PlayerDataManager.Instance.SaveRakingScore(0, (int)(scoreXP * GameController.Instance.Configuration.factorGameOverScoreWin));
        
        PlayerDataManager.Instance.AddBackedPizzas(ovenController.BakedPizzas);
        if (!isPizzaRush)
        {
            GameController.Instance.Achievements.CheckRecipesAchievements(ovenController);
        }
        this.Invoke("CallGameOverScreen", 3);
    }
    
    private void CallGameOverScreen()
    {
        DontDestroyOnLoad(this.gameObject);
        
        if (isPizzaRush)
            InterfaceControllerManager.Instance.loadScene("GameOverRush", false);
        else
        InterfaceControllerManager.Instance.loadScene("GameOver", false);
    }

    //Call backs
    public void NightTimeout()
    {
        ShowGameOverMessage(LanguageManager.Get("GAME_TIMEOUT"));
        FailLevel();
    }

    void ShowGameOverMessage(string txt)
    {
        FeedBackMessage.EndAnimateMessage();
        GameOverMessageText.color = new Color(1f, 1f, 1f, 0);
        GameOverMessageText.text = txt;
        GameOverMessageText.enabled = true;
        GameOverMessageText.DOFade(1, 0.2f);

        GameOverMessageText.rectTransform.DOScaleX(1f, 1.2f).SetEase(Ease.OutBounce).SetDelay(0.01f);
        GameOverMessageText.rectTransform.DOScaleY(1f, 1.4f).SetEase(Ease.OutBounce);
    }

    public void Pause()
    {
        if(isRunning) {
            isRunning = false;
            accTime += UnityEngine.Time.time - initialTime;
            if (onGamePause != null)
                onGamePause();
        }

    }

    public void Unpause()
    {
        if (!isRunning) {
            isRunning = true;
            initialTime = UnityEngine.Time.time;
            if (onGameResume != null)
                onGameResume();
        }
    }

    public void KillCockRoach()
    {
        cockroach++;
        levelPerformance.RegisterScore(0, conf.ScoreOnKillCockroach, 0);
    }

    public void callPopUpOptions()
    {
	    if (isRunning)
	    {
		    Pause();
		    GameController.Instance.Mixer.OnPauseGame();
		    GameObject popup = InterfaceControllerManager.Instance.alertController.initOptionPopup(gameObject, "OnClosePopUpOptions");
		    GameObject help = Instantiate(HelpScreenPrefab);
		    help.transform.SetParent(popup.transform, false);
	    }
    }

	public void OnClosePopUpOptions()
	{
		Unpause();
		GameController.Instance.Mixer.OnReloadGame();
	}

    // Go to Main menu event
    public void ExitGame()
    {
	    GameController.Instance.Mixer.OnReloadGame();
		GameController.Instance.Mixer.StopPlayer();
        
		ClearCallbackFromLoader();
		
		InterfaceControllerManager.Instance.goBack("main");
    }
}
