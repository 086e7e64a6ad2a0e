/*
 * Keeps one player's whole game state in a single lazily created instance: currency, XP and rank,
 * unlocked ingredients, power-ups, improvements and recipes, mission progress, usage counters and
 * settings. Initialize builds the instance and Reset fills it from a GameConfiguration.
 * InitializeLoad then either restores everything from SaveManager under a key prefix or keeps the
 * defaults, and both routes end in SetConfigurations, which turns the saved id lists into
 * configuration objects and picks the current mission and level. Gameplay calls update counters
 * that the objective checks later read. CheckCompletedMission, GetNextMission and
 * UnlockNextMission move the player from one mission to the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

/// <summary>
/// Este classe encarrega-se de todo os dados guardado do jogador, armazenando num XML ou noutra forma de persistencia de dados determinada
/// pela aplicacao
/// </summary>
public class PlayerDataManager
{
	/// <summary>
	/// Written into every save as _SAVEDATA_VERSION. CheckVersionUpdate runs one migration step for
	/// each version from the saved one up to, but not including, this value, so raising it needs a
	/// matching case there.
	/// </summary>
	public const int CurrentVersion = 2;

    /// <summary>
    /// Set only by the version 1 migration in CheckVersionUpdate, holding the refund text; it stays
    /// null when no refund was given.
    /// </summary>
    public string UpdateMessage;

	/// <summary>
	/// Created once by Initialize; Reset refills this same object rather than replacing it.
	/// </summary>
	private static PlayerDataManager instance;

	/// <summary>
	/// Raised after money, XP or cooking points change; SpendMoney raises it only when the spend
	/// succeeds.
	/// </summary>
	public Action OnChangeStatus;

	/// <summary>
	/// Raised at the end of CountProfit, after the fixed profit and the improvement profits have
	/// been counted.
	/// </summary>
	public Action OnGetProfit;

	#region Variavel de estado do jogador e dados estáticos
    /// <summary>
    /// Saved as an int under _STATEOFMISSION, so the numeric order (0, 1, 2) must stay stable for
    /// old saves to load correctly.
    /// </summary>
    public enum MissionState { OnMission = 0, PlayingCutscene, WaitingForTimer}

	public int Version { get; private set; }
	/// <summary>
	/// The persisted form of the unlocked ingredients; AvailableIngredients is rebuilt from these
	/// names, and EnableIngredients adds to both lists so they stay in step.
	/// </summary>
	public List<string> AvailableIngredientsName;
	/// <summary>
	/// Acts as an inventory: spendPowerUp removes one matching entry per use, so a repeated id
	/// counts as several copies.
	/// </summary>
	public List<string> AvailablePowerUpsIds;
	public List<Ingredient> AvailableIngredients { get; private set;}
	public List<PowerUp> AvailablePowerUps { get; private set;}
    /// <summary>
    /// Ids of owned improvements; Save also writes each one's profit and turn through
    /// SaveImprovements.
    /// </summary>
    public List<string> AvailableImprovements { get; private set;}
    /// <summary>
    /// Subset of improvements currently shown; SetImprovementDisplay keeps at most one typed
    /// improvement per Type and StageRequired pair in it.
    /// </summary>
    public List<string> DisplayImprovements { get; private set; } 
    public List<Notification> Notifications;
    /// <summary>
    /// Only saved and loaded here; this class never reads or changes its entries.
    /// </summary>
    public List<string> LocalNotifications;
    /// <summary>
    /// Holds Objective.ToString() keys. LoadCurrentMission passes it to Mission.LoadObjectives and
    /// then replaces it with an empty list, so it only tracks objectives completed since the
    /// current mission was loaded.
    /// </summary>
    public List<string> CompletedObjectives { get; private set; }
	public List<Recipe> AvailableRecipes { get; private set;}
	/// <summary>
	/// Every id ever granted. AddAchievement also queues it in NotSentAchievements until
	/// NotifySentAchievement removes it.
	/// </summary>
	public List<string> Achievements { get; private set; }
	public List<string> NotSentAchievements { get; private set; }

	/// <summary>
	/// Spendable coins; SpendMoney and EarnMoney refuse negative amounts by throwing.
	/// </summary>
	public int Money { get; private set;}
	/// <summary>
	/// Grows only when EarnMoney is called with saveToMissionMoney true, as SaveRakingScore does;
	/// ResetStageCounters clears it and MoneyRequest objectives read it.
	/// </summary>
	public int MoneyMission { get; private set; }
	public int XP { get; private set; }
	/// <summary>
	/// Spendable points; GotCoockingPoints below only ever grows, because spending lowers this
	/// field alone.
	/// </summary>
	public int CoockingPoints { get; private set; }
	public int GotCoockingPoints { get; private set; }
	/// <summary>
	/// Copy of the list given to allocatePowerups; it is not saved.
	/// </summary>
	public List<PowerUp> AllocatedPowerUps { get; private set; }

	//Nivels
	public Level Level { get; private set;} //Refference para a fase atual
	/// <summary>
	/// Counts every level advanced over the whole game; CanShowMissionUI compares it with
	/// LevelIDToShowMissions.
	/// </summary>
	public int levelID { get; private set; }
	/// <summary>
	/// Player rank, starting at 1 and raised by CheckUpgradeNivel as XP grows.
	/// </summary>
	public int Nivel { get; private set; }
	/// <summary>
	/// Objectives still open in the current mission; the mission counts as complete once this list
	/// is empty.
	/// </summary>
	public List<Objective> ObjectivesTodo { get; private set; }
	/// <summary>
	/// Index of the current level within the mission, read by SetLevel; ResetStageCounters sets it
	/// back to 0.
	/// </summary>
	public int levelInMission { get; private set; }
    public Mission Mission { get; private set; }
    /// <summary>
    /// Index into configuration.Missions; while loading in WaitingForTimer, Mission is the entry
    /// just before this index.
    /// </summary>
    public int missionID { get; private set; }

	public int CockRoach { get; private set; }
	/// <summary>
	/// Kills in the current mission only, cleared by ResetStageCounters and read by CockRoachKill
	/// objectives.
	/// </summary>
	public int CockRoachInMission { get; private set; }

	public string FacebookID { get; private set; }

	/// <summary>
	/// Pending profit, collected into Money by GetProfit.
	/// </summary>
	public int Profit { get; private set; }
	public bool Music;
	public bool SoundFx;
	public bool SawZoomPizzaria;
	public int BestScore;
	public int StartGameCount {get; set; }
	public int StartPizzaRushCount {get; set; }
	public bool HasShownRatePopUp {get;set; }
	public bool HasShownBuyCoinTutorial;

	//Tempos
	public TimerData Timer { get; private set; }
	/// <summary>
	/// Saved and restored as a raw long; this class never compares it with a clock.
	/// </summary>
	public long NextPromoVideoTime;
	public int RushFullAdsWatched;

	//Count
	public Dictionary<string, int> PowerUpUsages { get; private set; }
	/// <summary>
	/// Counts every use of each ingredient over the whole game.
	/// </summary>
	public Dictionary<string, int> IngredientUsage { get; private set; }
	/// <summary>
	/// Same counts as IngredientUsage but only for the current stage; ResetStageCounters clears it
	/// and UseIngredientsRequest objectives read it.
	/// </summary>
	public Dictionary<string, int> IngredientStageUsage { get; private set; }
	public int PowerUpUsagesTotal { get; private set; }
	/// <summary>
	/// Not saved; cleared by ResetCurrentGameCounters when a mission is loaded.
	/// </summary>
	public int PowerUpUsagesLastGame { get; private set; }
	/// <summary>
	/// Power-ups used in the current stage; PowerUpRequest objectives that name no id compare
	/// against it.
	/// </summary>
	public int StagePowerUpUsage { get; private set;}
	public int NoErrorsStage { get; private set;}
	public int BakedPizzas {get; private set;}
	public int WatchedVideos {get; private set;}
	public int Tips { get; private set; }

	//ControlFlag
	public MissionState StateOfMission { get; internal set; }
	public bool SawCockRoach { get; private set; }

	/// <summary>
	/// Sets the rank directly, without a level-up check, rewards or OnChangeStatus.
	/// </summary>
	public void _SetNivel(int newNivel)
	{
		Nivel=newNivel;
	}

	/// <summary>
	/// Sets XP directly, skipping the negative-amount check and OnChangeStatus that EarnXP applies.
	/// </summary>
	public void _SetXP(int newXP)
	{
		XP=newXP;
	}
	#endregion

	#region Inicializacao
	/// <summary>
	/// Retorna a instancia unica do Player
	/// </summary>
	public static PlayerDataManager Instance {
		// Returns null with an error log until Initialize has run, so callers must initialize
		// first.
		get{
			if (instance == null) {
				Debug.LogError("PlayerDataManager must be initialized first call Initialize with a valid GameConfiguration instance.");
				return null;
			}
			return instance;
		}
	}

	/// <summary>
	/// Inicializa a instancia do player com a configuracao dada
	/// </summary>
	/// <param name = "gameConfiguration">Configuração do Player</param>
	public static PlayerDataManager Initialize(GameConfiguration gameConfiguration)
	{
		// Later calls ignore the configuration they receive and return the existing instance.
		if(instance == null)
			instance = new PlayerDataManager(gameConfiguration);
		return Instance;
	}

	/// <summary>
	/// Este construtor não deve ser usado na codificacao do jogo, usar PlayerDataManager.Initialize e PlayerDataManager.Instance
	/// </summary>
	/// <param name = "gameConfiguration">Configuração do Player</param>
	private PlayerDataManager(GameConfiguration gameConfiguration){
		Reset(gameConfiguration);
	}

	/// <summary>
	/// Inicia o carregamento dos dados caso exista, se nao, inicializa com as variaveis iniciais
	/// </summary>
	/// <param name = "gameConfiguration">Configuração do Player</param>
	public void InitializeLoad(GameConfiguration gameConfiguration){
		// The presence of this PlayerPrefs key decides between a saved game and a fresh start;
		// SaveManager is filled from PlayerPrefs before Load reads from it.
		if(PlayerPrefs.HasKey(GlobalConfiguration.LocalSaveDateKey))
		{
			SaveManager.InitializeFromPlayerPrefs(GlobalConfiguration.SavePrefix);
			Load(GlobalConfiguration.SavePrefix, gameConfiguration);
		}
		else
		{
			// A fresh game has no profit scheduled, so the timer gets 0, the same value Save
			// writes when no profit is pending.
			Timer.LoadDataProfit(0);
			SetConfigurations(gameConfiguration);
		}
	}

	/// <summary>
	/// Este metodo reseta a instancia do player para as variaveis iniciais, não confundir com Initialize, este metodo NÃO cria uma instancia nova do player.
	/// </summary>
	/// <param name = "gameConfiguration">Configuração do Player</param>
	public void Reset(GameConfiguration gameConfiguration)
	{
		//ADD SYSTEM OBJECT
		GameObject go = new GameObject("Timer Data");
		// Each Reset call creates another "Timer Data" GameObject and points Timer at its new
		// TimerData.
		Timer = go.AddComponent<TimerData>();
		Timer.SetUp(gameConfiguration);

		// The configuration's initial lists are copied, so later unlocks change only the player's
		// lists.
		AvailableIngredientsName = new List<string>(gameConfiguration.InitialIngredientsName);
		AvailablePowerUpsIds = new List<string>(gameConfiguration.InitialPowerUpsIds);
		AvailableImprovements = new List<string>(gameConfiguration.InitialImprovements);
		// Starts equal to the owned improvements, so every initial improvement begins on display.
		DisplayImprovements = new List<string>(gameConfiguration.InitialImprovements);

		CompletedObjectives = new List<string>();

		AllocatedPowerUps = new List<PowerUp>();
        Notifications = new List<Notification>();
        LocalNotifications = new List<string>();

	    Achievements = new List<string>();
	    NotSentAchievements = new List<string>();

        // Must run after AvailablePowerUpsIds is assigned above, because it filters the configured
        // power-ups by those ids.
        loadPowerUps(gameConfiguration);
		// Calls GetProfit on every configured improvement and throws away the returned values.
		ResetImprovements(gameConfiguration);

		Money = gameConfiguration.InitialMoney;
		XP = gameConfiguration.InitialXP;
		Nivel = 1;
		CoockingPoints = gameConfiguration.InitialCookingPoints;
		GotCoockingPoints = 0;
		levelID = 0;
		levelInMission = 0;
        missionID = 0;

		BestScore = 0;
		BakedPizzas = 0;
		Tips = 0;
		NoErrorsStage = 0;
		WatchedVideos = 0;

		Music = true;
		SoundFx = true;
	
		SawCockRoach = false;
		SawZoomPizzaria = false;
		RushFullAdsWatched = 0;
		StartGameCount = 0;
		StartPizzaRushCount = 0;


		// The player starts with one fixed profit already waiting to be collected.
		Profit = gameConfiguration.FixedProfit; //Initial profit

		PowerUpUsages =  new Dictionary<string, int>();
		IngredientUsage =  new Dictionary<string, int>();
		IngredientStageUsage = new Dictionary<string, int>();

		StateOfMission = MissionState.OnMission;

		ObjectivesTodo = new List<Objective>();

		HasShownRatePopUp = false;
		HasShownBuyCoinTutorial = false;

	}

	/// <summary>
	/// Reseta as variaveis de contagem da partida atual
	/// </summary>
	public void ResetCurrentGameCounters()
	{
		// Only the per-game power-up count is cleared here; stage counters are cleared by
		// ResetStageCounters instead.
		PowerUpUsagesLastGame = 0;
	}

	/// <summary>
	/// The order matters: recipes are built from the ingredients resolved just before them, and
	/// SetLevel needs the Mission that LoadCurrentMission picks. isLoading lets LoadCurrentMission
	/// choose the previous mission when the save was waiting for a timer.
	/// </summary>
	private void SetConfigurations(GameConfiguration gameConfiguration, bool isLoading = false)
	{
		
		gameConfiguration.InitializeXPRequest();
		InitializeAvaiableIngredients(gameConfiguration);
		InitializeAvailableRecipesFor(AvailableIngredients, gameConfiguration);
		InitializeAvaiableImprovements(gameConfiguration);

        LoadCurrentMission(gameConfiguration, isLoading);

		SetLevel(gameConfiguration);
	}
	#endregion

	#region Leveis
	/// <summary>
	/// Walks the required levels first, then the randomized ones in order, then picks at random.
	/// With 3 required and 2 randomized levels, levelInMission 0 to 2 gives required[0..2], 3 gives
	/// randomized[0], 4 gives randomized[1], and 5 or more gives a random randomized level. Mission
	/// must already be set.
	/// </summary>
	public void SetLevel(GameConfiguration config)
    {
        //Se a fase está no intervalo de fases boba, só carrega do array
        if (levelInMission < Mission.RequiredLevels.Count)
            Level = Mission.RequiredLevels[levelInMission];
        else
        {
            int indexOfRandomized = levelInMission - Mission.RequiredLevels.Count;
            if (indexOfRandomized < Mission.RandomizedLevels.Count)
                Level = Mission.RandomizedLevels[indexOfRandomized];
            else
                Level = Mission.RandomizedLevels[UnityEngine.Random.Range(0, Mission.RandomizedLevels.Count)];
        }
    }

    /// <summary>
    /// Level itself is not changed here; it moves only when SetLevel is called again.
    /// </summary>
    public void ContinueToNextLevel()
    {
        levelID++;
        //Adiciona mais um ao contador de fase da actualmissão
        levelInMission++;
    }

    /// <summary>
    /// configuration.GetNivel gives the entry for the current rank, and its XPRequest is compared
    /// with total XP, which is never deducted. Each step pays CookingPointsReward as cooking points
    /// until every ingredient is affordable, and after that pays CookingPointsReward *
    /// AmountOfCoinsLevelUp coins (reward 5 and factor 10 gives 50). For example, with XP 250 and
    /// requirements of 100 for rank 1 and 300 for rank 2, the player rises to rank 2 and stops. The
    /// loop ends at the final rank or when GetNivel returns null.
    /// </summary>
    public bool CheckUpgradeNivel(GameConfiguration configuration)
    {
        bool leveledUp = false;
        bool isFinalLevel;
        Nivel nivel = configuration.GetNivel(Nivel,out isFinalLevel);
        while (XP >= nivel.XPRequest && !isFinalLevel)
        {
            //Se o jogador ainda não termnou o line up dos ingredients, mais cooquingpoints são dados
            if (!(HasAllCookingPointsItNeeds(configuration)))
            {
                EarnCoockingPoints(nivel.CookingPointsReward);
            }
            //Caso contrário é dado moedas
            else
            {
                EarnMoney(nivel.CookingPointsReward*configuration.AmountOfCoinsLevelUp);
            }
            Nivel++;
            leveledUp = true;
            nivel = configuration.GetNivel(Nivel,out isFinalLevel);
            if (nivel == null)
                break;
        }
        return leveledUp;
    }
    #endregion
    #region Leveis
    /// <summary>
    /// Uses up the turns the timer has counted, then asks the timer to schedule the next profit.
    /// </summary>
    public void CheckProfit(GameConfiguration configuration)
    {
        if(Timer.countProfitRequired>0)
        {
            CountProfit(configuration, Timer.countProfitRequired);
            Timer.CallNextProfitScheduler();
        }
    }
    /// <summary>
    /// The fixed profit is refilled only after it has been collected. With Profit 0 and FixedProfit
    /// 50, Profit becomes 50; a second call before GetProfit leaves it at 50, while the
    /// improvements still count every turn.
    /// </summary>
    public void CountProfit(GameConfiguration configuration, int turns)
    {
        if (Profit <= 0)
            Profit += configuration.FixedProfit;
		CountProfitImprovements (configuration, turns);
		if (OnGetProfit != null) {
			OnGetProfit ();
		}
    }

    /// <summary>
    /// Pays out only the Profit field, without mission money, then clears it. The value returned is
    /// the amount before clearing.
    /// </summary>
    public int GetProfit()
    {
        int total = Profit;
        EarnMoney(Profit);
        Profit = 0;
        return total;
    }

    /// <summary>
    /// Ovens are skipped, and only improvements that are both active and displayed earn profit.
    /// </summary>
    private void CountProfitImprovements(GameConfiguration configuration, int turns)
    {
        foreach (Improvement improvement in configuration.Improvements)
            if (improvement.Type != Improvement.TypeOf.Oven && improvement.IsActive && improvement.Display)
                improvement.CountProfit(turns);
    }
    /// <summary>
    /// Returns 0 for no turns, without the fixed profit. Otherwise, two qualifying improvements
    /// predicting 20 and 30 with FixedProfit 50 give 100.
    /// </summary>
    public int PredictProfifImprovements(GameConfiguration configuration, int turns)
    {
        if (turns <= 0)
            return 0;
        int currentTurn, totalMulti = 0 , profit;
        foreach (Improvement improvement in configuration.Improvements)
            if (improvement.Type != Improvement.TypeOf.Oven && improvement.IsActive && improvement.Display)
            {
                improvement.PredictProfit(turns, out  currentTurn, out profit);
                totalMulti += profit;
            }
        // Only the profit output is summed; the first output of PredictProfit is discarded.
        return totalMulti+ configuration.FixedProfit;
    }
    #endregion

    #region PowerUps
    /// <summary>
    /// Walks the configuration, not the id list, so the result follows configuration order, holds
    /// each power-up once even when its id repeats, and silently drops ids the configuration lacks.
    /// </summary>
    public void loadPowerUps(GameConfiguration gameConfiguration)
    {
        AvailablePowerUps = new List<PowerUp>();
        //Converte a lista de nomes de POwerups em uma lista para refencias do Java Script na view
        foreach (PowerUp powerUp in gameConfiguration.PowerUps)
        {
            if (AvailablePowerUpsIds.Contains(powerUp.ID))
            {
                AvailablePowerUps.Add(powerUp);
            }
        }
    }

    /// <summary>
    /// Preenche a lista AvailablePowerUps a partir da configuracao do jogo
    /// </summary>
    private void InitializeAvaiablePowerUps(GameConfiguration gameConfiguration)
    {
        AvailablePowerUps = new List<PowerUp>(AvailablePowerUpsIds.Count);

        PowerUp powerUp;
        foreach (string IDName in AvailablePowerUpsIds)
        {
            powerUp = findPowerUpWithId(gameConfiguration, IDName);
            if (powerUp == null)
                Debug.LogError("PowerUp not found in Game Configuration");
            else
                AvailablePowerUps.Add(powerUp);
        }
    }

    /// <summary>
    /// //Encontra PowerUp com ID dado
    /// </summary>
    private PowerUp findPowerUpWithId(GameConfiguration gameConfiguration, string id)
    {
        foreach (PowerUp pu in gameConfiguration.PowerUps)
        {
            if (pu.ID == id)
                return pu;
        }
        return null;
    }

    /// <summary>
    /// Stores a copy, so later changes to the caller's list do not affect AllocatedPowerUps.
    /// </summary>
    public void allocatePowerups(List<PowerUp> powerups)
    {
        AllocatedPowerUps = new List<PowerUp>(powerups);
    }

    /// <summary>
    /// Removes only the first matching id and updates all four usage counters. An id the player
    /// does not own changes nothing, and AvailablePowerUps is not rebuilt.
    /// </summary>
    public void spendPowerUp(string ID)
    {
        for (int i = 0; i < AvailablePowerUpsIds.Count; i++)
        {
            if (AvailablePowerUpsIds[i] == ID)
            {
                AvailablePowerUpsIds.RemoveAt(i);
                if (!PowerUpUsages.ContainsKey(ID))
                {
                    PowerUpUsages.Add(ID, 1);
                }
                else PowerUpUsages[ID]++;

                PowerUpUsagesTotal++;
                PowerUpUsagesLastGame++; 
                StagePowerUpUsage++;
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Adds one to both the lifetime and the stage count; for example, the first use of an
    /// ingredient creates both entries at 1.
    /// </summary>
    public void CountIngredientUsage(string ingredientID)
    {
        if(IngredientUsage.ContainsKey(ingredientID))
        {
            IngredientUsage[ingredientID] ++;
        }
        else
            IngredientUsage.Add(ingredientID,1);


        if(IngredientStageUsage.ContainsKey(ingredientID))
        {
            IngredientStageUsage[ingredientID] ++;
        }
        else
            IngredientStageUsage.Add(ingredientID , 1);
    }

    #region Initializes
    /// <summary>
    /// Looks each saved name up in the configuration, logs names it cannot find and marks found
    /// ingredients available. This flag is set on the shared configuration objects, and
    /// HasAllCookingPointsItNeeds reads it.
    /// </summary>
    private void InitializeAvaiableIngredients(GameConfiguration gameConfiguration)
    {
        AvailableIngredients = new List<Ingredient>(AvailableIngredientsName.Count);

        Ingredient ingredient;
        foreach (string name in AvailableIngredientsName)
        {
            ingredient = gameConfiguration.Pizzas.FindIngredient(name);
            if (ingredient == null)
                Debug.LogError("Ingredient not found in Game Configuration");
            else
            {
                AvailableIngredients.Add(ingredient);
                ingredient.IsAvaiable = true;
            }
        }
    }

    /// <summary>
    /// A recipe is kept only when every one of its ingredients is in the given list, so a recipe
    /// with no ingredients is always kept.
    /// </summary>
    private void InitializeAvailableRecipesFor(List<Ingredient> ingredients, GameConfiguration gameConfiguration)
    {
        AvailableRecipes = new List<Recipe>();
        bool lacksIngredient;
        List<Ingredient> recipeIngredients;
        foreach (var recipe in gameConfiguration.Pizzas.Recipes)
        {
            lacksIngredient = false;
            recipeIngredients = recipe.Ingredients(gameConfiguration);
            foreach (Ingredient ig in recipeIngredients)
            {
                if (!ingredients.Contains(ig))
                {
                    lacksIngredient = true;
                }
            }
            if (lacksIngredient)
                continue;
            AvailableRecipes.Add(recipe);
        }
    }
    #endregion

    #region IngredientsRegion
    /// <summary>
    /// After the unlock, the notification wording depends on how many recipes it opened: more than
    /// one passes the count, exactly one uses the plain text, and zero shows nothing. An ingredient
    /// that is already unlocked only logs an error.
    /// </summary>
    public void EnableIngredients(Ingredient ingr, GameConfiguration configuration)
    {
        if (!AvailableIngredientsName.Contains(ingr.Name))
        {
            AvailableIngredientsName.Add(ingr.Name);
            AvailableIngredients.Add(ingr);
            ingr.IsAvaiable = true;
            var totalNewRecipes = UpdateAvailableRecipes(configuration).Count;
            if (totalNewRecipes > 1)
                NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKRECIPE_" + ingr.Name, LanguageManager.Get("NOTIFICATION_UNLOCKRECIPES", totalNewRecipes), Notification.TypeOf.unlockNewRecipe, false);
            else if (totalNewRecipes == 1)
                NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKRECIPE_" + ingr.Name, LanguageManager.Get("NOTIFICATION_UNLOCKRECIPES"), Notification.TypeOf.unlockNewRecipe, false);

        }
        else
            Debug.LogError("Duplicated Ingredient");
    }
    #endregion

    #region ImprovementsRegion

    /// <summary>
    /// Called from Reset, so every configured improvement has GetProfit called on it before its
    /// state is restored.
    /// </summary>
    private void ResetImprovements(GameConfiguration gameConfiguration)
    {
        foreach (Improvement imp in gameConfiguration.Improvements)
        {
            imp.GetProfit();
        }
    }

    /// <summary>
    /// Ativa e exibe as melhorias disponiveis conforme as listas do jogador
    /// </summary>
    private void InitializeAvaiableImprovements(GameConfiguration gameConfiguration)
    {
        foreach (Improvement improvement in gameConfiguration.Improvements)
        {
            if (AvailableImprovements.Contains(improvement.ID))
            {
                improvement.IsActive = true;
                if (DisplayImprovements.Contains(improvement.ID))
                    improvement.Display = true;
                else
                {
                    improvement.Display = false;
                    improvement.SetProfit(0, 0);
                }
            }
            else
            {
                improvement.IsActive = false;
                improvement.Display = false;
            }
        }
    }

    /// <summary>
    /// Showing an improvement hides every displayed one of the same Type and StageRequired, apart
    /// from Type None, which never displaces anything. For example, a new oven for a stage replaces
    /// the oven shown for that stage. Asking to show one that is already displayed only logs a
    /// warning.
    /// </summary>
    public void SetImprovementDisplay(Improvement improvement, GameConfiguration configuration)
    {

        if (!DisplayImprovements.Contains(improvement.ID))
        {
            foreach (Improvement other in configuration.Improvements)
            {
                if (DisplayImprovements.Contains(other.ID) && other.Type != Improvement.TypeOf.None && other.StageRequired == improvement.StageRequired && other.Type == improvement.Type)
                {
                    other.Display = false;
                    DisplayImprovements.Remove(other.ID);
                }
            }
            DisplayImprovements.Add(improvement.ID);
            improvement.Display = true;
        }
        else
        {
            Debug.LogWarning("Improvement don't seem to be avaiable");
        }
    }

    /// <summary>
    /// Hiding an oven immediately shows the configuration's default oven, so a stage always keeps
    /// an oven on display; if that default is already displayed, SetImprovementDisplay only warns.
    /// </summary>
    public void UnSetImprovementDisplay(Improvement improvement, GameConfiguration configuration)
    {
        if (DisplayImprovements.Contains(improvement.ID))
            DisplayImprovements.Remove(improvement.ID);

        improvement.Display = false;
        if (improvement.Type == Improvement.TypeOf.Oven)
        {
            SetImprovementDisplay(configuration.Improvements[configuration.DefaultOvenImprovementIndex], configuration);
        }
    }

    /// <summary>
    /// Owning an improvement also puts it on display, which may hide others in the same slot.
    /// </summary>
    public void EnableImprovement(Improvement imp, GameConfiguration configuration)
    {
        if (!AvailableImprovements.Contains(imp.ID))
        {
            AvailableImprovements.Add(imp.ID);
            imp.IsActive = true;
            SetImprovementDisplay(imp, configuration);
        }
        else
            Debug.LogError("Duplicated Improvement");
    }
    #endregion

    #region RecipesController

    /// <summary>
    /// Rebuilds AvailableRecipes from AvailableIngredients and returns only the recipes that were
    /// not available before. Recipes whose ingredients are no longer available drop out without
    /// being reported.
    /// </summary>
    public List<Recipe> UpdateAvailableRecipes(GameConfiguration configuration)
    {
        List<Recipe> recipesJustAdded = new List<Recipe>();
        List<Recipe> availableNow = new List<Recipe>();
        bool lacksIngredient;
        List<Ingredient> recipeIngredients;
        foreach (var recipe in configuration.Pizzas.Recipes)
        {
            lacksIngredient = false;
            recipeIngredients = recipe.Ingredients(configuration);
            foreach (Ingredient ig in recipeIngredients)
            {
                if (!AvailableIngredients.Contains(ig))
                {
                    lacksIngredient = true;
                }
            }
            if (lacksIngredient)
                continue;

            availableNow.Add(recipe);
            if (!AvailableRecipes.Contains(recipe))
            {
                recipesJustAdded.Add(recipe);
            }
        }
        AvailableRecipes = availableNow;
        return recipesJustAdded;
    }


    /// <summary>
    /// Random.Range with integers excludes its upper bound, so every index from 0 to Count - 1 can
    /// be chosen; there must be at least one available recipe.
    /// </summary>
    public Recipe GetRandomAvailableRecipe()
    {
        return AvailableRecipes[UnityEngine.Random.Range(0, AvailableRecipes.Count)];
    }
    #endregion

    #region Pragas
    /// <summary>
    /// Amounts of zero or less are ignored, and any positive kill also marks the cockroach as seen.
    /// </summary>
    public void KillCockRoach(int amount)
    {
        if (amount > 0)
        {
            CockRoach += amount;
            CockRoachInMission += amount;
            if (!SawCockRoach)
                SawCockRoach = true;
        }
    }

    public void PlayerSawCockRoach()
    {
        SawCockRoach = true;
    }

    #endregion

    #region Facebook
    public void setFacebookID(string id)
    {
        FacebookID = id;
    }

    /// <summary>
    /// The money also counts toward mission money. XP is added without a level-up check, so
    /// CheckUpgradeNivel must run for rewards to be given.
    /// </summary>
    public void SaveRakingScore(int money, int xp)
    {
        EarnMoney(money, true);
        EarnXP(xp);
    }
    #endregion

    #region Monetizacao
    /// <summary>
    /// Gasta o dinheiro e retorna se teve sucesso
    /// </summary>
    /// <param name = "amount">Quantidade de dinheiro a ser gasto</param>
    public bool SpendMoney(int amount)
    {
        if (amount >= 0)
        {
            if (Money >= amount)
            {
                Money -= amount;
                if (OnChangeStatus != null)
                    OnChangeStatus.Invoke();
                return true;
            }
        }
        else
        {
            throw (new Exception("ERRO_SPENDMONEY_NEGATIVO: " + amount));
        }
        return false;
    }

    /// <summary>
    /// Recebe um dinheiro
    /// </summary>
    /// <param name = "amount">Quantidade de dinheiro que será adicionada ao jogador</param>
    /// <param name = "saveToMissionMoney">Se TRUE, também soma ao dinheiro da missão</param>
    public float EarnMoney(int amount, bool saveToMissionMoney = false)
    {
        if (amount >= 0)
        {
            Money += amount;
            MoneyMission += (saveToMissionMoney) ? amount : 0;

        }
        else
        {
            throw (new Exception("ERRO_EARNMONEY_NEGATIVO: " + amount));
        }
        if (OnChangeStatus != null)
            OnChangeStatus.Invoke();
        return Money;
    }

    /// <summary>
    /// Recebe um xp
    /// </summary>
    /// <param name = "amount">Quantidade de xp que será adicionada ao jogador</param>
    float EarnXP(int amount)
    {
        if (amount >= 0)
        {
            XP += amount;
        }
        else
        {
            throw (new Exception("ERRO_EARNXP_NEGATIVO: " + amount));

        }
        if (OnChangeStatus != null)
            OnChangeStatus.Invoke();
        return XP;
    }

    /// <summary>
    /// Gasta o CoockingPoints no player e retorna se teve sucesso
    /// </summary>
    /// <param name = "amount">Quantidade de CoockingPoints a ser gasta</param>
    public bool SpendCoockingPoints(int amount)
    {
        if (CoockingPoints >= amount && amount > 0)
        {
            CoockingPoints -= amount;
			if (OnChangeStatus != null)
				OnChangeStatus.Invoke();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Recebe CoockingPoints
    /// </summary>
    /// <param name = "amount">Quantidade de CoockingPoints que será adicionada ao jogador</param>
    public void EarnCoockingPoints(int amount)
    {
        if (amount >= 0)
        {
            CoockingPoints += amount;
            GotCoockingPoints += amount;
        }
        else
        {
            throw (new Exception("ERRO_EARNCOOKINGPOINTS_NEGATIVO: " + amount));

        }
	    if (OnChangeStatus != null)
		    OnChangeStatus.Invoke();
    }

    /// <summary>
    /// True when every ingredient is unlocked, or when the current points cover the summed Price of
    /// every ingredient still marked unavailable. For example, two locked ingredients priced 10 and
    /// 15 need 25 points.
    /// </summary>
    public bool HasAllCookingPointsItNeeds(GameConfiguration gameConfiguration)
    {
        if (Instance.AvailableIngredients.Count == gameConfiguration.Pizzas.Ingredients.Count)
            return true;

        var totalNeeded = 0;

        foreach (Ingredient ing in gameConfiguration.Pizzas.Ingredients)
            if (!ing.IsAvaiable)
                totalNeeded += ing.Price;
		if (Instance.CoockingPoints >= totalNeeded)
            return true;
        return false;
    }
    #endregion

    #region Outros
    /// <summary>
    /// Requires levelID to be strictly above the threshold, a mission that is not the last one
    /// (with 5 missions, missionID 0 to 3 qualify), and a state other than PlayingCutscene.
    /// </summary>
    public bool CanShowMissionUI(GameConfiguration configuration)
    {
        //Check if can play the mission game
        return (levelID > configuration.LevelIDToShowMissions && configuration.Missions.Count-1 > missionID && (StateOfMission == MissionState.OnMission || StateOfMission == MissionState.WaitingForTimer));
    }
    #endregion

    public void AddNoErrorStage()
    {
        NoErrorsStage++;
    }

    /// <summary>
    /// A negative amount throws, keeping BakedPizzas from ever decreasing.
    /// </summary>
    public void AddBackedPizzas(int amount)
    {
        if (amount >= 0)
        {
            BakedPizzas += amount;
        }
        else
        {
            throw (new Exception("ERRO_ADDDATAPIZZA_NEGATIVO: " + amount));

        }
    }

    public void WatchedVideo()
    {
        WatchedVideos ++;
    }

    /// <summary>
    /// Also sends a Unity Analytics custom event carrying the running tip count.
    /// </summary>
    public void GotTip()
    {
        Tips ++;
        Analytics.CustomEvent("getPizzeriaProfit", new Dictionary<string,object>{{"tipsCount",Tips}});
    }

	/// <summary>
	/// Returns true only the first time an id is granted, and queues it as not yet sent.
	/// </summary>
	public bool AddAchievement(string id)
	{
		if (!Achievements.Contains(id))
		{
			Achievements.Add(id);
			NotSentAchievements.Add(id);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false when the id was not waiting to be sent.
	/// </summary>
	public bool NotifySentAchievement(string id)
	{
		return NotSentAchievements.Remove(id);
	}

    /// <summary>
    /// Unlocks every configured ingredient and rebuilds the ingredient and recipe lists, without
    /// notifications or improvement changes.
    /// </summary>
    public void UnlockAllRecipesForTestPurpose(GameConfiguration gameConfiguration)
    {
        AvailableIngredientsName.Clear();
        foreach (Ingredient ing in gameConfiguration.Pizzas.Ingredients)
            AvailableIngredientsName.Add(ing.Name);
        InitializeAvaiableIngredients(gameConfiguration);
        InitializeAvailableRecipesFor(AvailableIngredients, gameConfiguration);
    }

    #region Save and Load
    /// <summary>
    /// Clears SaveManager, writes every field under keys built from prefix, and finally calls
    /// SaveLocal. Each key must match the one Load reads, or that value comes back from
    /// SaveManager's getters instead.
    /// </summary>
    public void Save(string prefix)
    {
		SaveManager.Clear();
        SaveManager.SaveItensOfAList(AvailableIngredientsName, prefix + "_INGREDIENTSAVAIABLE");
        SaveManager.SaveItensOfAList(AvailablePowerUpsIds, prefix + "_POWERUPSAVAIABLE");
        SaveImprovements(AvailableImprovements, prefix + "_IMPROVEMENTSAVAIABLE");
        SaveManager.SaveItensOfAList(DisplayImprovements, prefix + "_IMPROVEMENTSDISPLAY");
        SaveManager.SaveItensOfAList(CompletedObjectives, prefix + "_OBJECTIVES");
        SaveManager.SaveItensOfAList(LocalNotifications, prefix + "_LOCALNOTIFICATIONS");

        SaveManager.SetInt((prefix + "_MONEY"), Money);
        SaveManager.SetInt((prefix + "_PROFIT"), Profit);
        SaveManager.SetInt((prefix + "_MONEYMISSION"), MoneyMission);
        SaveManager.SetInt((prefix + "_XP"), XP);
        SaveManager.SetInt((prefix + "_COOCKINGPOINTS"), CoockingPoints);
        SaveManager.SetInt((prefix + "_GOTCOOCKINGPOINTS"), GotCoockingPoints);
        SaveManager.SetInt((prefix + "_LEVELID"), levelID);
        SaveManager.SetInt((prefix + "_NIVEL"), Nivel);
        SaveManager.SetInt((prefix + "_LEVELINMISSION"), levelInMission);
        SaveManager.SetInt((prefix + "_MISSIONID"), missionID);
        SaveManager.SetInt((prefix + "_COCKROACH"), CockRoach);
        SaveManager.SetInt((prefix + "_COCKROACHINMISSION"), CockRoachInMission);
		SaveManager.SetInt(prefix + "_TIPS", Tips);
        SaveManager.SetInt((prefix + "_NOTIFICATIONS"), Notifications.Count);


        // 0 means no mission unlock is pending; a real time is stored only while waiting for the
        // timer.
        SaveManager.SetLong((prefix + "_TIMETONEXTMISSION"), (StateOfMission != MissionState.WaitingForTimer) ? 0 : Timer.GetReleaseNewMissionTime());
        SaveManager.SetLong((prefix + "_TIMETONEXTPROFIT"), (!Timer.isScheduledProfit) ? 0 : Timer.GetNextProfitTime());
        SaveManager.SetLong((prefix + "_NEXTPROMOVIDEOTIME"), NextPromoVideoTime);

        SaveManager.SetBool((prefix + "_SAWCOCKROACH"), SawCockRoach);
        SaveManager.SetBool((prefix + "_SAWZOOMPIZZARIA"), SawZoomPizzaria);

        SaveManager.SetInt((prefix + "_STARTGAMECOUNT"), StartGameCount);
        SaveManager.SetInt((prefix + "_STARTPIZZARUSHCOUNT"), StartPizzaRushCount);
        SaveManager.SetInt((prefix + "_RUSHFULLADSWATCHED"), RushFullAdsWatched);


        // Each notification is stored under its index, matching the count saved under
        // _NOTIFICATIONS.
        for (int i = 0; i < Notifications.Count; i++)
            SaveNotification(prefix + "_NOTIFICATIONS_" + i, Notifications[i]);


        SaveManager.SetBool((prefix + "_MUSIC"), Music);
        SaveManager.SetBool((prefix + "_SOUNDFX"), SoundFx);
		SaveManager.SetBool(prefix + "_RATEPOPUPSHOW", HasShownRatePopUp);
		SaveManager.SetBool(prefix + "_COINTUTORIALSHOW", HasShownBuyCoinTutorial);

        SaveManager.SetInt((prefix + "_POWERUPTOTALUSAGES"), PowerUpUsagesTotal);
        SaveManager.SaveADictionary(PowerUpUsages, (prefix + "_POWERUPUSAGES"), ":");
        SaveManager.SaveADictionary(IngredientUsage, (prefix + "_INGREDIENTUSAGES"), ":");
        SaveManager.SaveADictionary(IngredientStageUsage, (prefix + "_INGREDIENTSTAGEUSAGES"), ":");

        SaveManager.SetInt((prefix + "_BESTSCORE"), BestScore);
        SaveManager.SetInt((prefix + "_STAGEPOWERUPUSAGE"), StagePowerUpUsage);
        SaveManager.SetInt((prefix + "_BAKEDPIZZAS"), BakedPizzas);
        SaveManager.SetInt((prefix + "_WATCHEDVIDEOS"), WatchedVideos);
        SaveManager.SetInt((prefix + "_NOERRORSTAGES"), NoErrorsStage);

        SaveManager.SetInt(prefix + "_STATEOFMISSION", (int)StateOfMission);

        SaveManager.SaveItensOfAList(Achievements, prefix + "_ACHIEVEMENTS");
        SaveManager.SaveItensOfAList(NotSentAchievements, prefix + "_ACHIEVEMENTS_NOT_SENT");


        // Lets CheckVersionUpdate tell which migrations a later load still needs.
        SaveManager.SetInt(prefix+"_SAVEDATA_VERSION", CurrentVersion);

        SaveManager.SaveLocal(prefix);
    }


    /// <summary>
    /// Key layout: prefix holds the count, and prefix_i, prefix_i_PROFIT and prefix_i_TURN hold
    /// each id, profit and turn. The improvements are looked up through
    /// GameController.Instance.Configuration rather than a parameter, so every id must exist there.
    /// </summary>
    private void SaveImprovements(List<string> list, string prefix)
    {
        SaveManager.SetInt(prefix, list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            Improvement imp = GameController.Instance.Configuration.Improvements.Find(x => x.ID == list[i]);
            SaveManager.SetString(prefix + "_" + i, list[i]);
            SaveManager.SetInt(prefix + "_" + i + "_" + "PROFIT", imp.Profit);
            SaveManager.SetInt(prefix + "_" + i + "_" + "TURN", imp.CurrentTurn);
        }
    }

    /// <summary>
    /// The type is saved as its enum name; LoadNotification maps those names back.
    /// </summary>
    private void SaveNotification(string prefix, Notification note)
    {
        SaveManager.SetString(prefix, note.ID);
        SaveManager.SetString(prefix + "_" + "MSG", note.MSG);
        SaveManager.SetString(prefix + "_" + "TYPE", note.type.ToString());
    }

    /// <summary>
    /// updateTimer false leaves the timer's current schedules untouched and restores only the
    /// player data.
    /// </summary>
    public void Load(string prefix, GameConfiguration configuration, bool updateTimer = true)
    {
        AvailableIngredientsName = SaveManager.LoadItensOfAList(prefix + "_INGREDIENTSAVAIABLE");
        AvailablePowerUpsIds = SaveManager.LoadItensOfAList(prefix + "_POWERUPSAVAIABLE");
        AvailableImprovements = LoadImprovements(prefix + "_IMPROVEMENTSAVAIABLE", configuration);
        DisplayImprovements = SaveManager.LoadItensOfAList(prefix + "_IMPROVEMENTSDISPLAY");
        LocalNotifications = SaveManager.LoadItensOfAList(prefix + "_LOCALNOTIFICATIONS");


        Money = SaveManager.GetInt(prefix + "_MONEY");
        Profit = SaveManager.GetInt(prefix + "_PROFIT");
        MoneyMission = SaveManager.GetInt(prefix + "_MONEYMISSION");
        XP = SaveManager.GetInt(prefix + "_XP");
        CoockingPoints = SaveManager.GetInt(prefix + "_COOCKINGPOINTS");
        GotCoockingPoints = SaveManager.GetInt(prefix + "_GOTCOOCKINGPOINTS");
        levelID = SaveManager.GetInt(prefix + "_LEVELID");
        Nivel = SaveManager.GetInt(prefix + "_NIVEL");
        levelInMission = SaveManager.GetInt(prefix + "_LEVELINMISSION");
        missionID = SaveManager.GetInt(prefix + "_MISSIONID");
        StateOfMission = (MissionState)SaveManager.GetInt(prefix + "_STATEOFMISSION");
        CockRoach = SaveManager.GetInt(prefix + "_COCKROACH");
        CockRoachInMission = SaveManager.GetInt(prefix + "_COCKROACHINMISSION");
        SawCockRoach = SaveManager.GetBool(prefix + "_SAWCOCKROACH");
        SawZoomPizzaria = SaveManager.GetBool(prefix + "_SAWZOOMPIZZARIA");
        NextPromoVideoTime = SaveManager.GetLong(prefix + "_NEXTPROMOVIDEOTIME");
        BestScore = SaveManager.GetInt(prefix + "_BESTSCORE");
        Tips = SaveManager.GetInt(prefix + "_TIPS");
        RushFullAdsWatched = SaveManager.GetInt(prefix + "_RUSHFULLADSWATCHED");

        StartPizzaRushCount = SaveManager.GetInt(prefix + "_STARTPIZZARUSHCOUNT");
        StartGameCount = SaveManager.GetInt(prefix + "_STARTGAMECOUNT");

        if (updateTimer)
        {
            Timer.ScheduleMissionUnlock(SaveManager.GetLong(prefix + "_TIMETONEXTMISSION"));
            Timer.LoadDataProfit(SaveManager.GetLong(prefix + "_TIMETONEXTPROFIT"));
        }

        // Cleared first so loading again does not duplicate notifications.
        Notifications.Clear();

        int total = SaveManager.GetInt(prefix + "_NOTIFICATIONS");
        Notification note;
        for (int i = 0; i < total; i++)
        {
            note = LoadNotification(prefix + "_NOTIFICATIONS_" + i);
            Notifications.Add(note);
        }

        Music = SaveManager.GetBool(prefix + "_MUSIC");
        SoundFx = SaveManager.GetBool(prefix + "_SOUNDFX");
	    HasShownRatePopUp = SaveManager.GetBool(prefix + "_RATEPOPUPSHOW");
		HasShownBuyCoinTutorial = SaveManager.GetBool(prefix + "_COINTUTORIALSHOW");
        PowerUpUsagesTotal = SaveManager.GetInt(prefix + "_POWERUPTOTALUSAGES");
        StagePowerUpUsage = SaveManager.GetInt(prefix + "_STAGEPOWERUPUSAGE");

        PowerUpUsages = SaveManager.LoadADictionary<string, int>(prefix + "_POWERUPUSAGES", ":");
        IngredientUsage = SaveManager.LoadADictionary<string, int>(prefix + "_INGREDIENTUSAGES", ":");
        IngredientStageUsage = SaveManager.LoadADictionary<string, int>(prefix + "_INGREDIENTSTAGEUSAGES", ":");


        // SetConfigurations must run after the id lists, counters and StateOfMission are restored,
        // because it builds ingredients, recipes, improvements and the current mission from them.
        SetConfigurations(configuration, true);

        // Read only after SetConfigurations, because LoadCurrentMission clears this list; the loop
        // below uses the saved keys to prune ObjectivesTodo.
        CompletedObjectives = SaveManager.LoadItensOfAList(prefix + "_OBJECTIVES");

	    Achievements = SaveManager.LoadItensOfAList(prefix + "_ACHIEVEMENTS");
	    NotSentAchievements =  SaveManager.LoadItensOfAList(prefix + "_ACHIEVEMENTS_NOT_SENT");

        WatchedVideos = SaveManager.GetInt(prefix + "_WATCHEDVIDEOS");
        BakedPizzas = SaveManager.GetInt(prefix + "_BAKEDPIZZAS");
        NoErrorsStage = SaveManager.GetInt(prefix + "_NOERRORSTAGES");

        //Remove todos os objectivos completados
        Objective completedObjective = null;
        // Objectives are matched by ToString, and only the first match for each key is removed.
        foreach (string objective in CompletedObjectives)
        {
            completedObjective = ObjectivesTodo.Find(x => x.ToString() == objective);
            if (completedObjective != null)
                ObjectivesTodo.Remove(completedObjective);
        }

        // Runs last, so any refund is added on top of the Money already loaded.
        CheckVersionUpdate(prefix, configuration);
    }

    /// <summary>
    /// A save without a version key counts as version 1. With CurrentVersion 2, case 1 runs once
    /// for such saves and not at all for version 2 saves. Case 1 adds fixed coin amounts for owned
    /// improvements, for example 3000 + 80000 = 83000 for lvl2_balcony and lvl5_ship, and changes
    /// Money directly without OnChangeStatus.
    /// </summary>
    private void CheckVersionUpdate(string prefix, GameConfiguration configuration)
    {
        int version = (SaveManager.HasKey(prefix + "_SAVEDATA_VERSION")) ? SaveManager.GetInt(prefix + "_SAVEDATA_VERSION") : 1;
        for (int i = version; i < CurrentVersion; i++)
        {
            switch (i)
            {
                case 1:
                    int moneyForImprovement = 0;
                    if (AvailableImprovements.Contains("lvl2_balcony"))
                        moneyForImprovement += 3000;
                    if (AvailableImprovements.Contains("lvl3_display_1"))
                        moneyForImprovement += 16000;
                    if (AvailableImprovements.Contains("lvl4_awning_1"))
                        moneyForImprovement += 40000;
                    if (AvailableImprovements.Contains("lvl5_ship"))
                        moneyForImprovement += 80000;
                    if (AvailableImprovements.Contains("lvl6_display_1"))
                        moneyForImprovement += 176000;
                    if (AvailableImprovements.Contains("lvl7_fontain_1"))
                        moneyForImprovement += 368000;
                    if (AvailableImprovements.Contains("lvl8_display_1"))
                        moneyForImprovement += 176000;
                    if (AvailableImprovements.Contains("lvl9_display_1"))
                        moneyForImprovement += 180000;
                    if (moneyForImprovement > 0)
                    {
                        Money += moneyForImprovement;
                        UpdateMessage = LanguageManager.Get("UPDATE_MESSAGE_1", moneyForImprovement);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Writes each saved profit and turn back into the matching configuration improvement and
    /// returns the ids in saved order. Every saved id must exist in the configuration.
    /// </summary>
    public static List<string> LoadImprovements(string prefix, GameConfiguration configuration)
    {
        int total = SaveManager.GetInt(prefix);

        List<string> improvements = new List<string>(total);

        for (int i = 0; i < total; i++)
        {
            string id = SaveManager.GetString(prefix + "_" + i);
            var profit = SaveManager.GetInt(prefix + "_" + i + "_" + "PROFIT");
            int turn =  SaveManager.GetInt(prefix + "_" + i + "_" + "TURN");

            Improvement imp = configuration.Improvements.Find(x =>
            {
                return (x.ID == id);
            });

            imp.SetProfit(profit,turn);

            improvements.Add(id);
        }

        return improvements;
    }

    /// <summary>
    /// A type name not listed below leaves note.type at the value a new Notification gets.
    /// </summary>
    private Notification LoadNotification(string prefix)
    {
        Notification note = new Notification();
        note.ID = SaveManager.GetString(prefix);
        note.MSG = SaveManager.GetString(prefix + "_" + "MSG");
        string type = SaveManager.GetString(prefix + "_" + "TYPE");
        switch (type)
        {
            case "stageUp": note.type = Notification.TypeOf.stageUp; break;
            case "unlockNewRecipe": note.type = Notification.TypeOf.unlockNewRecipe; break;
            case "newMission": note.type = Notification.TypeOf.newMission; break;
            case "missionCompleted": note.type = Notification.TypeOf.missionCompleted; break;
            case "objectiveCompleted": note.type = Notification.TypeOf.objectiveCompleted; break;
            default: break;
        }
        return note;
    }
    #endregion

    #region Objectives Region
    /// <summary>
    /// Completed objectives are collected first, so CompleteObjetive can remove them from
    /// ObjectivesTodo later without changing the list during this loop.
    /// </summary>
    private List<Objective> CheckObjectives(GameConfiguration configuration)
    {
        List<Objective> resultObjectives = new List<Objective>();
        for (int i = 0; i < ObjectivesTodo.Count; i++)
        {
            Objective objective = ObjectivesTodo[i];
            if (CheckObjectiveCompleted(objective, configuration))
            {
                resultObjectives.Add(objective);
            }
        }
        return resultObjectives;
    }

    /// <summary>
    /// Checks if an objective is just been completed
    /// </summary>
    public bool CheckObjectiveCompleted(Objective objective, GameConfiguration configuration)
    {
        bool complete = true;

        switch (objective.Type)
        {
            case Objective.TypeOfObjective.PowerUpRequest:
                complete = CheckObjectivePowerUpRequest(objective);
                break;
            case Objective.TypeOfObjective.MoneyRequest:
                complete = CheckObjectiveMoneyRequest(objective);
                break;
            case Objective.TypeOfObjective.ImprovementRequest:
                complete = CheckObjectiveImprovementRequest(objective);
                break;
            case Objective.TypeOfObjective.IngredientsRequest:
                complete = CheckObjectiveIngredientsRequest(objective);
                break;
            case Objective.TypeOfObjective.NivelRequest:
                complete = CheckObjectiveNivelRequest(objective);
                break;
            case Objective.TypeOfObjective.UseIngredientsRequest:
                complete = CheckObjectiveUseIngredientsRequest(objective, configuration);
                break;
            case Objective.TypeOfObjective.NewOvenRequest:
                complete = CheckObjectiveNewOven(objective, configuration);
                break;
            case Objective.TypeOfObjective.CockRoachKill:
                complete = CheckObjectiveCockRoachKill(objective);
                break;
        }

        return complete;
    }

    /// <summary>
    /// With no id, power-ups used this stage are counted. With an id, lifetime uses of that
    /// power-up are counted, so an Amount of 3 passes once PowerUpUsages[id] reaches 3.
    /// </summary>
    private bool CheckObjectivePowerUpRequest(Objective obj)
    {
        if (obj.CustomIDRequest == string.Empty)
        {
            return StagePowerUpUsage >= obj.Amount;
        }
        return PowerUpUsages.ContainsKey(obj.CustomIDRequest) && (PowerUpUsages[obj.CustomIDRequest] >= obj.Amount);
    }
    /// <summary>
    /// Counts only kills since the last ResetStageCounters.
    /// </summary>
    private bool CheckObjectiveCockRoachKill(Objective obj)
    {
        return CockRoachInMission >= obj.Amount;
    }
    private bool CheckObjectiveNivelRequest(Objective obj)
    {
        return Nivel >= obj.Amount;
    }

    /// <summary>
    /// Only money earned with the mission flag counts, not the total Money.
    /// </summary>
    private bool CheckObjectiveMoneyRequest(Objective obj)
    {
        return MoneyMission >= obj.Amount;
    }

    /// <summary>
    /// Passes either by owning at least Amount improvements (only when Amount is positive) or by
    /// owning CustomIDRequest; with Amount 0, only the named id can satisfy it.
    /// </summary>
    private bool CheckObjectiveImprovementRequest(Objective obj)
    {
        return ((obj.Amount > 0 && AvailableImprovements.Count >= obj.Amount) || (AvailableImprovements.Contains(obj.CustomIDRequest)));
    }

    private bool CheckObjectiveNewOven(Objective obj, GameConfiguration configuration)
    {
        int boughtOvens = 0;
        foreach (Improvement imp in configuration.Improvements)
        {
            // Only displayed ovens that were not among the initial improvements count as bought.
            if (imp.Type == Improvement.TypeOf.Oven && DisplayImprovements.Contains(imp.ID) && !configuration.InitialImprovements.Contains(imp.ID))
                boughtOvens++;
        }
            // Any bought oven on display completes it; Amount and CustomIDRequest are not used.
            return (boughtOvens > 0);
    }

    /// <summary>
    /// Same rule as the improvement check: an ingredient count when Amount is positive, or the
    /// named ingredient.
    /// </summary>
    private bool CheckObjectiveIngredientsRequest(Objective obj)
    {
        return (obj.Amount > 0 && AvailableIngredients.Count >= obj.Amount) || (AvailableIngredientsName.Contains(obj.CustomIDRequest));
    }

    /// <summary>
    /// Uses stage counts, so uses from earlier stages do not help.
    /// </summary>
    private bool CheckObjectiveUseIngredientsRequest(Objective obj, GameConfiguration configuration)
    {
        return (IngredientStageUsage.ContainsKey(obj.CustomIDRequest) && (IngredientStageUsage[obj.CustomIDRequest] >= obj.Amount));
    }

    public void CheckAndCompleteObjectives(GameConfiguration configuration)
    {
        // Objectives complete only while the state is OnMission, not during a cutscene or while
        // waiting for the timer.
        if (StateOfMission == MissionState.OnMission)
        {
            List<Objective> completes = CheckObjectives(configuration);
            foreach (Objective ob in completes)
            {
                CompleteObjetive(ob);
            }
        }
    }

    /// <summary>
    /// Never completes the last mission in the configuration. When no objectives remain, it pays
    /// the reward and returns true; if the mission has no cutscene, the state stays OnMission.
    /// </summary>
    public bool CheckCompletedMission(GameConfiguration configuration)
    {
        if (configuration.Missions.Count - 1 > missionID && StateOfMission == MissionState.OnMission)
        {
            CheckAndCompleteObjectives(configuration);
            if (ObjectivesTodo.Count == 0)
            {
                CallCompletedMissionDialog();
                return true;
            }
        }
        return false;
    }

    private void CompleteObjetive(Objective completedObjective)
    {
        // The ToString key guards against notifying the same objective twice.
        if (!CompletedObjectives.Contains(completedObjective.ToString()))
        {
            CompletedObjectives.Add(completedObjective.ToString());
            NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKOBJECTIVE_" + completedObjective.ToString(), LanguageManager.Get("NOTIFICATION_UNLOCKOBJECTIVE", completedObjective.GetLabelText(true)), Notification.TypeOf.objectiveCompleted);
            ObjectivesTodo.Remove(completedObjective);
        }
    }

    /// <summary>
    /// GetNextMission advances missionID before the unlock timer runs, so a save made while waiting
    /// holds the finished mission at missionID - 1 (finished mission 2, missionID 3, loaded index
    /// 2). An index past the end leaves the mission and objectives unchanged.
    /// </summary>
    private void LoadCurrentMission(GameConfiguration gameConfiguration, bool isLoading = false)
    {
        int index = (isLoading && StateOfMission == MissionState.WaitingForTimer) ? missionID - 1 : missionID;
        if (gameConfiguration.Missions.Count > index)
        {
            Mission = gameConfiguration.Missions[index];
            ObjectivesTodo = Mission.LoadObjectives(CompletedObjectives);
            CompletedObjectives = new List<string>();
            ResetCurrentGameCounters();
        }
    }

    /// <summary>
    /// The reward goes to Money only, not mission money. A mission with a non-empty Cutscene moves
    /// to PlayingCutscene.
    /// </summary>
    private void CallCompletedMissionDialog()
    {
        EarnMoney(Mission.Money);
        NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKMISSION_" + Mission.ID, Mission.ID, Notification.TypeOf.missionCompleted);
        if (Mission.Cutscene != string.Empty)
            StateOfMission = MissionState.PlayingCutscene;
    }

    /// <summary>
    /// Schedules the unlock timer for the next mission but does not load it; UnlockNextMission does
    /// that later.
    /// </summary>
    public void GetNextMission(GameConfiguration configuration)
    {
        missionID++;
        if (configuration.Missions.Count > missionID)
            Timer.ScheduleMissionUnlock(configuration.Missions[missionID].TimeToUnlock);
    }

    /// <summary>
    /// Clears every per-stage counter that objectives read, and also restarts the level index
    /// inside the mission.
    /// </summary>
    public void ResetStageCounters()
    {
        MoneyMission = 0;
        StagePowerUpUsage = 0;
        IngredientStageUsage.Clear();
        levelInMission = 0;
        CockRoachInMission = 0;
    }

    /// <summary>
    /// Past the last mission, Mission becomes null. Level is not recomputed here, so SetLevel must
    /// run before the next level is used.
    /// </summary>
    public void UnlockNextMission(GameConfiguration configuration)
    {
        StateOfMission = MissionState.OnMission;
        if (configuration.Missions.Count > missionID)
        {
            ResetStageCounters();
            LoadCurrentMission(configuration);
        }
        else
        {
            Mission = null;
        }

    }
    #endregion
}
