using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    static bool isBuilt;
    private static GameController instance;
    public GameConfiguration Configuration; // Inspector
    
    public MusicPlayer Mixer { get; private set; }

    /*
     *  Manteremos a referencia aqui para um acesso mais rápido. 
     *  Todo acesso deveria ser através de PlayerDataManager.Instance, para garantir que o objeto 
     *  que esteja sendo usado tem o ciclo de vida limitado ao da cena. 
     */
    private PlayerDataManager playerData;
    public GameObject MixerPrefab;
    
    // GET SET
    public static GameController Instance
    {
        get
        {
            SelfBuild();		
            return instance;
        }
    }

    public bool AutoBox;
    public bool ForceTutorial;
    public CommonResources GameResources;
    public AchievementsController Achievements;

    // gameplay saves
    private float LastTimeFromPlayer;

    public bool OnLevelUp;

    private void Awake ()
    {
        DOTween.Init();
        // Frame rate is capped at 45 for the whole app.
        Application.targetFrameRate = 45;
        // caso a config tenha sido usada por algum outro gamecontroller, ela deve ser reinicializada.
        GlobalConfiguration.Instance.Initialize();
        GameObject mixerObj = Instantiate(MixerPrefab);
        Mixer = mixerObj.GetComponent<MusicPlayer>();
        
        // Order matters: Initialize creates the instance, InitializeLoad reads the save, and
        // CheckProfit runs on the loaded data.
        PlayerDataManager.Initialize(Configuration);
        playerData = PlayerDataManager.Instance;
        playerData.InitializeLoad(Configuration);
        playerData.CheckProfit(Configuration);

        // One achievements controller is kept for each GameController and shared by the gameplay
        // scenes.
        Achievements = new AchievementsController();

        // setup gameplay time
        if(PlayerPrefs.HasKey("LAST_TIME_FROM_PLAYER"))
        {
	        LastTimeFromPlayer = PlayerPrefs.GetFloat("LAST_TIME_FROM_PLAYER");
        }
        else
        {
	        LastTimeFromPlayer = 0;
        }
    }
    
    public void _SelfDestroy()
    {
        // The flag is cleared first so the next access to Instance builds a fresh controller from
        // the prefab.
        isBuilt = false;
	    
        if (playerData.Timer.gameObject) DestroyImmediate(playerData.Timer.gameObject);
        if (gameObject) DestroyImmediate(gameObject);
    }

	static void SelfBuild()
	{
        if (!isBuilt)
        {
            // The flag is set before Instantiate because the new prefab's Awake can reach Instance
            // again. Setting it afterwards would build a second controller.
            isBuilt = true;
            GameObject prefab = (Resources.Load("GameController", typeof(GameObject)) as GameObject);
            GameObject gameObject = Instantiate(prefab);
            instance = gameObject.GetComponent<GameController> ();
            
            // DontDestroyOnLoad is only allowed in play mode, so it is skipped when this runs from
            // the editor.
            if (Application.isPlaying) DontDestroyOnLoad(gameObject);
        }
	}

    void Start()
    {
        Mixer.ChangeMusicVolume(playerData.Music);
        Mixer.ChangeSoundFxVolume(playerData.SoundFx);
    }

    public static GameController SetUp(GameObject canvas)
    {
        SelfBuild();

        InterfaceControllerManager.Instance.currentScene = SceneManager.GetActiveScene().name;
        InterfaceControllerManager.Instance.initSceneConfig(canvas);
        
        return instance;
    }

    // get gameplay time
    public float GetGameplayTime()
    {
	    // Play time carried over from earlier sessions plus seconds since this launch. Time.time
	    // restarts at zero on each launch, so the saved value is what makes the total grow.
	    // Example: 300 saved plus Time.time 45 gives 345.
	    return LastTimeFromPlayer + Time.time;
    }

    // show - hide app events
    private void OnApplicationPause(bool paused)
    {
        if(paused)
        {
	        // Saves on pause as well as on quit, since a mobile app can be killed while in the
	        // background without OnApplicationQuit running.
	        PlayerPrefs.SetFloat("LAST_TIME_FROM_PLAYER", GetGameplayTime());
        }
    }

    // quit game events
    private void OnApplicationQuit()
    {
	    PlayerPrefs.SetFloat("LAST_TIME_FROM_PLAYER", GetGameplayTime());
    }

    /*
     *  Método que irá pedir um vídeo do tipo popup 
     *      - Apenas irá pedir caso o tempo atual seja maior que o definido no último video, 
     *          caso não seja irá retornar sem fazer nada.
     *
     */
    public void RequestVideo(windowPromo.WindowPromoType type = windowPromo.WindowPromoType.Random)
    {
        long tempo;
        // ToFileTime gives ticks of 100 ns, the same unit that NextPromoVideoTime is stored in, so
        // the two can be compared directly.
        tempo = DateTime.Now.ToFileTime();

        // A promo needs three things: the configured mission is reached, the cooldown has passed,
        // and a random roll succeeds. ChanceToCallPromoVideo is a probability from 0 to 1.
        if (playerData.missionID >= Configuration.MissionToStartPromoVideo && playerData.NextPromoVideoTime < tempo && Configuration.ChanceToCallPromoVideo >= UnityEngine.Random.value)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                NotificationController.Instance.AddNotification("NOTIFICATION_NO_INTERNET_VIDEO", LanguageManager.Get("NOTIFICATION_NO_INTERNET_VIDEO"), Notification.TypeOf.alert, false);
            }
            else if (Advertisement.IsReady(Configuration.RewardPromoVideoZone))
            {
                InterfaceControllerManager.Instance.alertController.initAlertPromo(type, null, null);
            }

            // Only changes the time of next ad if the player video is ready or there is no internet connection.
            // Example: If the player has no internet connection, the message of no internet will be prompted.
            // But if he connects to the internet, and there is an ad ready to play, it will be allowed.
            playerData.NextPromoVideoTime = System.DateTime.Now.AddMinutes(Configuration.MinutesToNextAd).ToFileTime();
        }
    }

    public void Save()
    {
        playerData.Save(GlobalConfiguration.SavePrefix);
    }

    // Gets the data from the Player Prefs and updates the timer accordingly to the offline time
    public void Load(bool updateTimer = true)
    {
        SaveManager.InitializeFromPlayerPrefs(GlobalConfiguration.SavePrefix);

        // if you're just returning to the main menu, don't touch the timer.
        // when you log in again, update it but don't consider the player's offline time
        // the first time the updateTimer variable is false was already consumed
        if (!updateTimer)
        {
	        // in case the first time the updateTimer variable is false, the playerdata hasn't been loaded yet
	        // so, it needs to be loaded to assure that the save is available
	        if (playerData == null)
	        {
		        PlayerDataManager.Initialize(Configuration);
		        playerData = PlayerDataManager.Instance;
		        playerData.InitializeLoad(Configuration);
	        }
        }
        else
        {
	        // if the playerdata was already loaded, with the load it will only load the save again and call updateTimer
	        if (playerData != null)
		        playerData.Load(GlobalConfiguration.SavePrefix, Configuration, updateTimer);
        }
    }

    public bool unlockIngredient(Ingredient ingredient)
    {
        // Cooking points are spent first, and the ingredient is enabled only if that spend
        // succeeded.
        bool enabled = playerData.SpendCoockingPoints(ingredient.Price);
        if (enabled)
        {
            playerData.EnableIngredients(ingredient, Configuration);
            Analytics.CustomEvent("unlockIngredient", new Dictionary<string, object>
            {
                { "name",  ingredient.Name},
                { "price", ingredient.Price},
                { "gameplayTime", GetGameplayTime() }
            });
            return true;
        }
        else
        {
            InterfaceControllerManager.Instance.alertController.initAlertWindow(LanguageManager.Get("ERROR_NOTENOUGHTCOOCKINGPOINTS"),"OK",null,null);
            return false;
        }
    }

    public List<Recipe> FindRecipesOfIngredient(Ingredient ingr)
    {
        List<Recipe> recipes = new List<Recipe>();
        foreach(Recipe recp in Configuration.Pizzas.Recipes)
        {
            if (recp.IngredientsName.Contains(ingr.Name))
                recipes.Add(recp);
        }
        return recipes;
    }

    public void CountStartStoryMode()
    {
        playerData.StartGameCount += 1;
        Analytics.CustomEvent("startStoryMode", new Dictionary<string, object>
        {
            { "count",  playerData.StartGameCount}
        });
    }

    public bool unlockPowerUp(PowerUp powerup)
    {
        if (playerData.SpendMoney(powerup.Price))
        {
            playerData.AvailablePowerUpsIds.Add(powerup.ID);
            Analytics.CustomEvent("unlockPowerUp", new Dictionary<string, object>
            {
                { "name",  powerup.ID},
                { "price", powerup.Price},
                { "gameplayTime", GetGameplayTime() }
            });
            return true;
        }
        return false;
    }

    public void winPowerUp(PowerUp powerup)
    {
        playerData.AvailablePowerUpsIds.Add(powerup.ID);
        Analytics.CustomEvent("winPowerUp", new Dictionary<string, object>
        {
            { "name",  powerup.ID},
            { "gameplayTime", GetGameplayTime() }
        });
    }

    public void buyMoreMoney(ItemStore item)
    {
        PlayerDataManager.Instance.EarnMoney(item.Amount, false);
    }

    public bool unlockImprovement(Improvement improvement)
    {
        if (playerData.SpendMoney(improvement.Price))
        {
            playerData.EnableImprovement(improvement, Configuration);
            Achievements.CheckIngredientsAchievements();
            Analytics.CustomEvent("unlockImprovement", new Dictionary<string, object>
            {
                { "name",  improvement.ID},
                { "price", improvement.Price},
                { "gameplayTime", GetGameplayTime() }
            });
            return true;
        }
        else
        {
            InterfaceControllerManager.Instance.alertController.initNoMoneyAlert(LanguageManager.Get("ERROR_NOTENOUGHTMONEY"));
            return false;
        }
    }

    public void SetImprovement(Improvement improvement)
    {
        playerData.SetImprovementDisplay(improvement, Configuration);
    }

    public void UnSetImprovement(Improvement improvement)
    {
        playerData.UnSetImprovementDisplay(improvement, Configuration);
    }

    public bool CheckIfEndGame()
    {
        // The last entry of Niveis is the final level, so reaching index Count - 1 ends the game.
        if (playerData.Nivel == Configuration.Niveis.Count - 1)
        {
            return true;
        }
        return false;
    }
    public bool HasIngredientThatPlayerCanBuy()
    {
        int cockingPoints = playerData.CoockingPoints;
        int nivel = playerData.Nivel;

        foreach (Ingredient ing in Configuration.Pizzas.Ingredients)
        {
            // An ingredient counts only when it is still locked, affordable, and the player's
            // level is high enough.
            if (ing.IsAvaiable == false && cockingPoints >= ing.Price && nivel >= ing.RequestNivel)
                return true;
        }
        return false;
    }

    public bool HasRecommendedImprovementThatPlayerCanBuy(bool useType = false, Improvement.TypeOf improvementType = Improvement.TypeOf.None)
    {
        int money = playerData.Money;
        int missionID = playerData.missionID;

        // try on ovens first
        // do not care for type, just return if any can be bought
        if (improvementType == Improvement.TypeOf.Oven || improvementType == Improvement.TypeOf.None)
        {
            foreach (string bestBuyId in Configuration.BestBuyOvenImprovements)
            {
                foreach (Improvement improv in Configuration.Improvements)
                {
                    if (improv.ID == bestBuyId && improv.Type == Improvement.TypeOf.Oven)
                    {
                        if (improv.CanPlayerBuyIt(money, missionID))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // the return in this foreach will only work for two cases:
        // it's not useType; it returns the first 'best buy' that the player can afford
        // it's useType; it returns the first 'best buy' in the list IN THE SPECIFIED TYPE that the player can afford
        // so, it will only iterate fully if it's using type and it can't afford any 'best buy' in the specified type
        foreach (string bestBuyId in Configuration.BestBuyPizzeriaImprovements)
        {
            foreach (Improvement improv in Configuration.Improvements)
            {
                if (improv.ID == bestBuyId)
                {
                    // if there's a parameter that indicates it's not important which type it is, or if it is, the types match
                    // if there's no parameter, it will go straight to the next if
                    if (useType == false || improv.Type == improvementType)
                    {
                        // now that there's a 'best buy' that matches with the parameter, test if it can afford it
                        if (improv.CanPlayerBuyIt(money, missionID))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // nothing matches
        return false;
    }

    // is there any improvement on upper floors that is active and useful to improve profit?
    public bool HasImprovementOnHigherFloors()
    {
        foreach (Improvement improv in Configuration.Improvements)
        {
            // StageRequired above zero means an upper floor. The improvement must also be active,
            // on display, and give some profit.
            if (improv.StageRequired > 0 && improv.IsActive && improv.Display && improv.Profit > 0)
                return true;
        }

        return false;
    }
}
