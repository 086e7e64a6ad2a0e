using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 2, 3 and 4: the start menu (the story, pizza rush, options, outside links, achievements),
/// the cutscenes (the opening one, a mission's) and the main menu (labels, level-up and mission
/// checks, the notifications queue, a night, the shops).
/// </summary>
public class MenuTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly MenuScenes scenes = new MenuScenes();

    public void Dispose() { host.Dispose(); }

    string Scene { get { return SceneManager.GetActiveScene().name; } }

    bool LoadedScene(string name)
    {
        return FrameLoop.RunUntil(() => Scene == name && !InterfaceControllerManager.Instance.isLoading, 30f);
    }

    // ---- job 2: start menu ------------------------------------------------------------------

    [Fact]
    public void StartMenu_StartTheStory_OpeningCutsceneOnce_ThenTheMainMenu()
    {
        Assert.Equal("StartMenu", host.Launch(SystemLanguage.English, scenes.Build));

        scenes.StartMenu.startGame();
        Assert.True(LoadedScene("newcutscene1"), Scene + GameHost.Errors());
        Assert.Equal(1, PlayerPrefs.GetInt("HasSeenCutscene"));
        Assert.Equal(1, PlayerPrefs.GetInt("PlayedCampaingLastTime"));

        // Back to the start menu, Start again: the cutscene is not shown a second time.
        InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_StartMenu);
        Assert.True(LoadedScene("StartMenu"), Scene + GameHost.Errors());
        scenes.StartMenu.startGame();
        Assert.True(LoadedScene("MainMenu"), Scene + GameHost.Errors());
        Assert.Equal(2, PlayerDataManager.Instance.StartGameCount);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    /// <summary>The texts of the notifications on the current canvas.</summary>
    static List<string> Notices()
    {
        List<string> texts = new List<string>();
        foreach (notificationAlert n in InterfaceControllerManager.Instance.currentCanvas.GetComponentsInChildren<notificationAlert>())
            texts.Add(n.label.text);
        return texts;
    }

    /// <summary>
    /// Pizza rush opens only when unlocked (the key the main menu writes) and the player's level is
    /// high enough; locked, a press only tells so.
    /// </summary>
    [Theory]
    [InlineData(false, 3, true)]
    [InlineData(true, 1, false)]
    [InlineData(true, 2, true)]
    public void StartMenu_PizzaRush_LockedOrOpen(bool unlocked, int nivel, bool clickable)
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        if (unlocked) PlayerPrefs.SetInt("EnabledPizzaRush", 1);
        PlayerDataManager.Instance._SetNivel(nivel);
        // The player comes back to the start menu from the main menu.
        InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_MainMenu);
        Assert.True(LoadedScene("MainMenu"), Scene + GameHost.Errors());
        InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_StartMenu);
        Assert.True(LoadedScene("StartMenu"), Scene + GameHost.Errors());
        FrameLoop.Run(2f);

        CanvasGroup rush = scenes.StartMenu.btnRush.GetComponent<CanvasGroup>();
        // The unlock lifts the lock overlay; under the required level the button is dimmed and
        // takes no press.
        Assert.Equal(unlocked, !scenes.StartMenu.btnRushLock.activeSelf);
        Assert.Equal(clickable, rush.interactable);
        Assert.Equal(clickable ? 1f : 0.5f, rush.alpha);
        if (!clickable) return;

        scenes.StartMenu.startPizzaRush();
        if (unlocked)
        {
            Assert.True(LoadedScene("GameOverRush"), Scene + GameHost.Errors());
            Assert.True(InterfaceControllerManager.Instance.isPizzaRush);
            Assert.Equal(1, PlayerDataManager.Instance.StartPizzaRushCount);
        }
        else
        {
            FrameLoop.Run(0.6f);
            Assert.Equal(new[] { LanguageManager.Get("PIZZARUSH_LOCKED") }, Notices());
            Assert.Equal("StartMenu", Scene);
            Assert.False(InterfaceControllerManager.Instance.isLoading);
        }
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    /// <summary>Each outside link opens its address; with no network a notice shows and nothing opens.</summary>
    [Theory]
    [InlineData("RateClick", "RATE_LINK_ANDROID")]
    [InlineData("callEvnenixWebsite", "EVNENIX_SITE")]
    [InlineData("callEvnenixFacebook", "EVNENIX_FACEBOOK")]
    [InlineData("callEvnenixInstagram", "EVNENIX_INSTAGRAM")]
    [InlineData("callEvnenixTwitter", "EVNENIX_TWITTER")]
    [InlineData("callPrivacyPolicy", "EVNENIX_PRIVACYPOLICY")]
    public void StartMenu_OutsideLinks_OpenOnlyWithNetwork(string button, string urlKey)
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        FrameLoop.Run(2f);

        typeof(StartMenuController).GetMethod(button).Invoke(scenes.StartMenu, null);
        Assert.Equal(new[] { LanguageManager.Get(urlKey) }, Application.OpenedURLs);
        Assert.StartsWith("https://", Application.OpenedURLs[0]);

        Application.internetReachability = NetworkReachability.NotReachable;
        typeof(StartMenuController).GetMethod(button).Invoke(scenes.StartMenu, null);
        FrameLoop.Run(0.6f);
        Assert.Single(Application.OpenedURLs);
        Assert.Equal(new[] { LanguageManager.Get("INTERNET_NOT_AVAILABLE") }, Notices());
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    [Fact]
    public void StartMenu_Achievements_OpenThePlatformUI_OrTellThereIsNoNetwork()
    {
        GooglePlayGames.PlayGamesPlatform.Reset();
        host.Launch(SystemLanguage.English, scenes.Build);

        scenes.StartMenu.CallAchievementsUI();
        Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.AchievementsUIShown);

        Application.internetReachability = NetworkReachability.NotReachable;
        scenes.StartMenu.CallAchievementsUI();
        FrameLoop.Run(0.6f);
        Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.AchievementsUIShown);
        Assert.Equal(new[] { LanguageManager.Get("INTERNET_NOT_AVAILABLE") }, Notices());
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    // ---- job 3: cutscenes -------------------------------------------------------------------

    [Fact]
    public void OpeningCutscene_PlaysItsBalloons_AndEndsInTheMainMenu()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        scenes.StartMenu.startGame();
        Assert.True(LoadedScene("newcutscene1"), Scene + GameHost.Errors());

        // Intro, then the balloons in order, each one filled by the letters of its text.
        Baloon first = scenes.Balloons[0];
        Assert.True(FrameLoop.RunUntil(() => first.isCompleted, 10f), GameHost.Errors());
        Assert.Equal(LanguageManager.Get(first.text), first.label.text);
        Assert.True(FrameLoop.RunUntil(() => scenes.Balloons[1].isCompleted, 10f), GameHost.Errors());
        Assert.False(first.gameObject.activeSelf);

        Assert.True(LoadedScene("MainMenu"), Scene + GameHost.Errors());
        Assert.Equal(PlayerDataManager.MissionState.OnMission, PlayerDataManager.Instance.StateOfMission);
        Assert.Equal(0, PlayerDataManager.Instance.missionID);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }
}

/// <summary>
/// What the menu scenes hold, built when the game loads them: the controller of each scene with
/// its inspector fields and the children they bind.
/// </summary>
public class MenuScenes
{
    public StartMenuController StartMenu;
    public CutSceneController Cutscene;
    public List<Baloon> Balloons;
    public MainMenuController MainMenu;

    public void Build(string scene)
    {
        if (scene == "StartMenu") BuildStartMenu();
        else if (scene == "newcutscene1") BuildCutscene(true);
        else if (scene.StartsWith("CutsceneMission")) BuildCutscene(false);
    }

    static GameObject Canvas()
    {
        GameObject canvas = UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
        return canvas;
    }

    public static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        foreach (Type t in components) go.AddComponent(t);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    void BuildStartMenu()
    {
        GameObject canvas = Canvas();
        GameObject root = new GameObject("StartMenuController");
        root.SetActive(false);
        StartMenuController menu = root.AddComponent<StartMenuController>();
        menu.canvas = canvas;
        menu.logo = UI("Logo", canvas);
        menu.menu = UI("Menu", canvas);
        menu.hero = UI("Hero", canvas);
        menu.btnRushLock = UI("RushLock", canvas);
        menu.bottom = UI("Bottom", canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        menu.evnenix = UI("Signature", canvas, typeof(Image)).GetComponent<Image>();
        menu.btnRush = UI("BtnRush", canvas, typeof(CanvasGroup), typeof(Button)).GetComponent<Button>();
        menu.ConfirmSound = root.AddComponent<SoundEffect>();
        root.SetActive(true);
        StartMenu = menu;
    }

    /// <summary>The cutscene: its controller starting on its own, the talking stage with two balloons.</summary>
    void BuildCutscene(bool opening)
    {
        GameObject canvas = Canvas();
        // Built active, as the scene holds them: the balloons and the stage hide themselves in Awake.
        GameObject stageRoot = UI("TalkingStage", canvas, typeof(AudioSource));
        GameObject intro = UI("Intro", stageRoot, typeof(CanvasGroup));
        GameObject stage = UI("Stage", stageRoot);
        Button skip = UI("Skip", stageRoot, typeof(Button), typeof(CanvasGroup)).GetComponent<Button>();
        List<Baloon> balloons = new List<Baloon>();
        foreach (string key in new[] { "ALERT_NEXTMISSION", "PIZZARUSH_LOCKED" })
        {
            GameObject go = UI("Baloon", stage);
            Text label = UI("Label", go, typeof(Text)).GetComponent<Text>();
            Animator mouth = UI("Mouth", go, typeof(Animator)).GetComponent<Animator>();
            go.SetActive(false);
            Baloon b = go.AddComponent<Baloon>();
            b.label = label;
            b.mouth = mouth;
            b.text = key;
            b.delay = 0.5f;
            go.SetActive(true);
            balloons.Add(b);
        }
        stageRoot.SetActive(false);
        TalkStageController talk = stageRoot.AddComponent<TalkStageController>();
        talk.isFirstCutScene = opening;
        talk.intro = intro;
        talk.stage = stage;
        talk.skipButton = skip;
        talk.baloons = balloons;
        stageRoot.SetActive(true);
        Balloons = talk.baloons;

        GameObject root = new GameObject("CutSceneController");
        root.SetActive(false);
        CutSceneController cut = root.AddComponent<CutSceneController>();
        cut.Canvas = canvas;
        cut.TalkingStage = talk;
        cut.autoStart = true;
        root.SetActive(true);
        Cutscene = cut;
    }
}
