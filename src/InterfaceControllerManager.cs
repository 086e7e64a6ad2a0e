/*
 * Holds navigation state as a lazily created plain C# singleton, not a component. It tracks the
 * current and previous scene names and a single isLoading flag that blocks overlapping loads.
 * initSceneConfig must run for each scene before any load, since it stores the canvas and finds or
 * creates the tagged AlertController and LevelLoader objects. Loads go through LevelLoader, which
 * clears isLoading once its fade-in finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class InterfaceControllerManager
{
	public const string scene_MainMenu = "MainMenu";
    public const string scene_StartMenu = "StartMenu";
    public const string scene_CutScene1 = "newcutscene1";
    public const string scene_StoreMoneyMenu = "StoreMoneyMenu";
    public const string scene_UseMoneyMenu = "UseSkillPointsMenu";
    public const string scene_ImprovementsMenu = "ImprovementsMenu";
    public const string scene_ZoomPizzeria = "ZoomPizzeria";
	public const string scene_GamePlay = "main";
    public const string scene_EndNight = "EndNightScreen";
    public const string scene_GameOver = "GameOver";
    public const string scene_GameOverRush = "GameOverRush";
    public const string scene_EndGame = "EndGame";

    public GameObject currentCanvas;
	public AlertController alertController;

	/// <summary>
	/// Public flag that nothing in this class reads or writes.
	/// </summary>
	public bool isWindowPowerUpActive;
	public bool stageUp;
    public LevelLoader loader;

    private static InterfaceControllerManager instance;

    public InterfaceControllerManager()
    {
        
    }

    public static InterfaceControllerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new InterfaceControllerManager();
            }
            return instance;
        }
    }


    public string lastScene = string.Empty;
	public string currentScene = string.Empty;

    public bool isPizzaRush = false;

    public bool isLoading = false;
    
    /// <summary>
    /// Objects are looked up by tag and created if missing, so a scene reuses any AlertController
    /// or Loader that survived from before.
    /// </summary>
    public void initSceneConfig(GameObject canvas)
    {
        this.currentCanvas = canvas;

        GameObject alertObject = GameObject.FindGameObjectWithTag("AlertController");
        if (alertObject == null)
        {
            alertObject = new GameObject("AlertController");
            this.alertController = alertObject.AddComponent<AlertController>();
            alertObject.tag = "AlertController";
        }
        else
        {
            this.alertController = alertObject.GetComponent<AlertController>();
        }


        GameObject loaderObject = GameObject.FindGameObjectWithTag("Loader");
        if (loaderObject == null)
        {
            loaderObject = new GameObject("Loader");
            this.loader = loaderObject.AddComponent<LevelLoader>();
            loaderObject.tag = "Loader";
        }
        else
        {
            this.loader = loaderObject.GetComponent<LevelLoader>();
        }
    }

    /// <summary>
    /// Reloads the current scene without touching lastScene or checking isLoading. The canvas
    /// raycaster is turned off first so input is blocked during the transition.
    /// </summary>
    public void updateScene(bool showLoadingWheel = true)
    {
		this.currentCanvas.GetComponent<GraphicRaycaster>().enabled = false;
        loader.loadLevel(currentScene,showLoadingWheel);
    }

    public void loadScene(string name, bool showLoadingWheel = true)
    {
        // An empty name, or a load already in progress, is ignored.
        if (name == string.Empty || isLoading)
            return;

        isLoading = true;

        // Asking for the scene already shown sends the player to the main menu. Example: from
        // ImprovementsMenu, loadScene("ImprovementsMenu") loads MainMenu.
        if (this.currentScene == name)
            name = scene_MainMenu;


		this.lastScene = this.currentScene;
		this.currentScene = name;

		this.currentCanvas.GetComponent<GraphicRaycaster>().enabled = false;

        loader.loadLevel(name, showLoadingWheel);
    }

    /// <summary>
    /// Gameplay entry point. It hands the power-ups over (an empty list when null), then registers
    /// the logo before calling loadLevel, so LevelLoader sees it and runs the logo loading bar
    /// without the loading wheel.
    /// </summary>
    public void loadlevel(string name, LogoAnimation logo, List<PowerUp> powerups = null)
    {
        if (isLoading)
            return;

        isLoading = true;

        if (powerups == null)
        {
            powerups = new List<PowerUp>();
        }

        PlayerDataManager.Instance.allocatePowerups(powerups);
		this.lastScene = this.currentScene;
		this.currentScene = name;

        if (logo != null)
        {
            loader.AnimateLogo(logo);
        }

        loader.loadLevel(name, false);
    }

    public void RequestToStartGame()
    {
    }


    /// <summary>
    /// If the previous scene is the caller or unknown, this goes to the main menu; otherwise it
    /// goes back one scene. lastScene is then cleared, so a second goBack lands on the main menu
    /// and does not bounce between two screens.
    /// </summary>
    public void goBack(string caller)
    {
        if (isLoading)
            return;

        if (this.lastScene == caller || this.lastScene == string.Empty)
        {
            loadScene(scene_MainMenu);
        }
        else
        {
			InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.Instance.lastScene);
        }
        this.lastScene = string.Empty;
    }

    
}
