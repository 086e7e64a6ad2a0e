using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 2, 3, 4 and 8: the start menu, the cutscenes, the main menu and its missions.</summary>
public class MenuTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly MenuScenes scenes = new MenuScenes();

    public void Dispose() { host.Dispose(); }

    string Scene { get { return SceneManager.GetActiveScene().name; } }

    // Job 2: start menu.

    /// <summary>
    /// Start plays the opening cutscene (its balloons in order, each filled by its text), which
    /// ends in the main menu on the first mission; a second Start goes straight to the main menu.
    /// </summary>
    [Fact]
    public void StartMenu_StartTheStory_OpeningCutsceneOnce_ThenTheMainMenu()
    {
        Assert.Equal("StartMenu", host.Launch(SystemLanguage.English, scenes.Build));

        scenes.StartMenu.startGame();
        GameHost.WaitForScene("newcutscene1");
        Assert.Equal(1, PlayerPrefs.GetInt("HasSeenCutscene"));
        Assert.Equal(1, PlayerPrefs.GetInt("PlayedCampaingLastTime"));
        Baloon first = scenes.Balloons[0];
        Assert.True(FrameLoop.RunUntil(() => first.isCompleted, 10f), GameHost.Errors());
        Assert.Equal(LanguageManager.Get(first.text), first.label.text);
        Assert.True(FrameLoop.RunUntil(() => scenes.Balloons[1].isCompleted, 10f), GameHost.Errors());
        Assert.False(first.gameObject.activeSelf);
        GameHost.WaitForScene("MainMenu");
        Assert.Equal(PlayerDataManager.MissionState.OnMission, PlayerDataManager.Instance.StateOfMission);
        Assert.Equal(0, PlayerDataManager.Instance.missionID);

        InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_StartMenu);
        GameHost.WaitForScene("StartMenu");
        scenes.StartMenu.startGame();
        GameHost.WaitForScene("MainMenu");
        Assert.Equal(2, PlayerDataManager.Instance.StartGameCount);
        GameHost.AssertNoErrors();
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
        GameHost.WaitForScene("MainMenu");
        InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_StartMenu);
        GameHost.WaitForScene("StartMenu");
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
            GameHost.WaitForScene("GameOverRush");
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
        GameHost.AssertNoErrors();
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
        GameHost.AssertNoErrors();
    }

    [Fact]
    public void StartMenu_Achievements_OpenThePlatformUI_OrTellThereIsNoNetwork()
    {
        GooglePlayGames.PlayGamesPlatform.Reset();
        host.Launch(SystemLanguage.English, scenes.Build);

        // Not signed in yet: the press signs in, and the UI opens when the sign-in answers.
        scenes.StartMenu.CallAchievementsUI();
        FrameLoop.Step();
        Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.AchievementsUIShown);
        scenes.StartMenu.CallAchievementsUI();
        Assert.Equal(2, GooglePlayGames.PlayGamesPlatform.AchievementsUIShown);

        Application.internetReachability = NetworkReachability.NotReachable;
        scenes.StartMenu.CallAchievementsUI();
        FrameLoop.Run(0.6f);
        Assert.Equal(2, GooglePlayGames.PlayGamesPlatform.AchievementsUIShown);
        Assert.Equal(new[] { LanguageManager.Get("INTERNET_NOT_AVAILABLE") }, Notices());
        GameHost.AssertNoErrors();
    }

    // Job 3: cutscenes.

    /// <summary>
    /// A tap on the skip button fills the balloon that is still typing; the next tap moves on to
    /// the next balloon, once: the filled balloon's own timer does not move on a second time.
    /// </summary>
    [Fact]
    public void Cutscene_SkipTapFillsTheBalloon_ThenMovesOnOnce()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        scenes.StartMenu.startGame();
        GameHost.WaitForScene("newcutscene1");
        TalkStageController talk = scenes.Cutscene.TalkingStage;
        Baloon first = scenes.Balloons[0], second = scenes.Balloons[1];
        Assert.True(FrameLoop.RunUntil(() => first.startedTalking, 10f), GameHost.Errors());
        FrameLoop.Step();

        talk.SkipTalk();
        Assert.True(first.isCompleted);
        Assert.Equal(LanguageManager.Get(first.text), first.label.text);
        Assert.False(second.gameObject.activeSelf);

        talk.SkipTalk();
        Assert.False(first.gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
        Assert.False(second.isCompleted);

        // The second balloon types to its end and the scene ends in the main menu.
        FrameLoop.Run(first.delay + 0.2f);
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal("newcutscene1", Scene);
        GameHost.WaitForScene("MainMenu");
        GameHost.AssertNoErrors();
    }

    /// <summary>The first mission's objectives, met as play meets them.</summary>
    static void MeetFirstMission()
    {
        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager.Instance.EarnMoney(300, true);
        PlayerDataManager.Instance._SetNivel(2);
        PlayerDataManager.Instance.EnableIngredients(conf.Pizzas.FindIngredient("Bacon"), conf);
    }

    [Fact]
    public void MissionCutscene_EndsTheMission_AndStartsTheTimerForTheNext()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager player = PlayerDataManager.Instance;
        MeetFirstMission();
        Assert.True(player.CheckCompletedMission(conf));
        Assert.Equal(PlayerDataManager.MissionState.PlayingCutscene, player.StateOfMission);

        // The mission window, closing, loads the mission's cutscene.
        InterfaceControllerManager.Instance.loadScene(player.Mission.Cutscene);
        GameHost.WaitForScene("CutsceneMission1");
        Assert.True(FrameLoop.RunUntil(() => player.missionID == 1, 20f), GameHost.Errors());

        // The next mission waits for its timer; the alert tells so, and its button goes to the menu.
        Assert.Equal(PlayerDataManager.MissionState.WaitingForTimer, player.StateOfMission);
        Assert.Equal(conf.Missions[0].ID, player.Mission.ID);
        FrameLoop.Run(1f);
        windowAlert alert = Assert.Single(InterfaceControllerManager.Instance.currentCanvas.GetComponentsInChildren<windowAlert>());
        Assert.Equal(LanguageManager.Get("ALERT_NEXTMISSION"), alert.label.text);
        Assert.Empty(LanguageManager.NotFoundedKeys);
        alert.confirmForm();
        GameHost.WaitForScene("MainMenu");

        // The menu opens on the new floor: it scrolls up to it and celebrates it, once.
        MainMenuController menu = scenes.MainMenu;
        Assert.False(InterfaceControllerManager.Instance.stageUp);
        Assert.True(menu.Fireworks.activeSelf);
        FrameLoop.Run(2f);
        Assert.Equal(-600f, menu.Pizzaria.transform.localPosition.y, 1);
        Assert.True(menu.NewFloor.activeSelf);
        FrameLoop.Run(1.5f);
        Assert.True(menu.YeahAudioSource.isPlaying);
        Assert.InRange(player.Timer.GetRemainTimeMission(), conf.Missions[1].TimeToUnlock - 5, conf.Missions[1].TimeToUnlock);

        FrameLoop.Run(conf.Missions[1].TimeToUnlock);
        Assert.Equal(PlayerDataManager.MissionState.OnMission, player.StateOfMission);
        Assert.Equal(conf.Missions[1].ID, player.Mission.ID);
        GameHost.AssertNoErrors();
    }

    // Job 4: main menu.

    /// <summary>The story started before: Start goes straight to the main menu.</summary>
    void ToMainMenu()
    {
        PlayerPrefs.SetInt("HasSeenCutscene", 1);
        scenes.StartMenu.startGame();
        GameHost.WaitForScene("MainMenu");
    }

    [Fact]
    public void MainMenu_ShowsThePlayer_AndStartsTheFirstNight()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        PlayerDataManager player = PlayerDataManager.Instance;
        player._SetXP(40);
        ToMainMenu();
        MainMenuController menu = scenes.MainMenu;

        Assert.Equal(player.Money.ToString(), menu.Money.GetComponent<Text>().text);
        Assert.Equal("Night 1", menu.lblNight.text);
        Assert.Equal(40f, menu.progressToNextLevel.value);
        Assert.False(menu.MoreCoins.activeSelf);
        // The menu saved on opening.
        Assert.True(PlayerPrefs.HasKey(GlobalConfiguration.LocalSaveDateKey));

        // The first nights skip the power-up window: the night loads behind the logo.
        menu.startNight();
        Assert.False(menu.powerUpWindow.gameObject.activeSelf);
        GameHost.WaitForScene(InterfaceControllerManager.scene_GamePlay);
        Assert.Same(player.Mission.RequiredLevels[0], player.Level);
        Assert.Empty(LanguageManager.NotFoundedKeys);
        GameHost.AssertNoErrors();
    }

    /// <summary>
    /// On opening, the menu raises the level for the XP earned (one level per threshold passed,
    /// with its cooking points), shows the labels and the bar between the two thresholds.
    /// </summary>
    [Theory]
    [InlineData(40, 1, 0, "Level 1", "60 XP to the next level", 0, 100)]
    [InlineData(150, 2, 1, "Level 2", "150 XP to the next level", 100, 300)]
    [InlineData(400, 3, 2, "Level 3", "250 XP to the next level", 300, 650)]
    [InlineData(5000, 6, 9, "Level MAX", null, 0, 100)]
    public void MainMenu_LevelUpCheck_RaisesTheLevel_AndTheLabelsFollow(int xp, int nivel, int cookingPoints, string nivelLabel, string nextLabel, int min, int max)
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        PlayerDataManager player = PlayerDataManager.Instance;
        player._SetXP(xp);
        ToMainMenu();
        MainMenuController menu = scenes.MainMenu;

        Assert.Equal(nivel, player.Nivel);
        Assert.Equal(cookingPoints, player.CoockingPoints);
        Assert.Equal(cookingPoints.ToString(), menu.lblCookingPoints.text);
        Assert.Equal(nivelLabel, menu.lblNivel.text);
        Assert.Equal(nextLabel != null, menu.lblNextLevel.gameObject.activeSelf);
        if (nextLabel != null) Assert.Equal(nextLabel, menu.lblNextLevel.text);
        Assert.Equal(min, menu.progressToNextLevel.minValue);
        Assert.Equal(max, menu.progressToNextLevel.maxValue);
        GameHost.AssertNoErrors();
    }

    /// <summary>
    /// A mission met during the nights is completed when the menu opens: its money is paid, the
    /// queued notices show one after another, the mission window last, and closing it plays the
    /// mission's cutscene.
    /// </summary>
    [Fact]
    public void MainMenu_CompletedMission_QueuedNoticesThenTheMissionWindow_ThenItsCutscene()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        PlayerDataManager player = PlayerDataManager.Instance;
        MeetFirstMission();
        int money = player.Money;
        ToMainMenu();

        Assert.Equal(money + GameController.Instance.Configuration.Missions[0].Money, player.Money);
        // The new recipe's notice first (the objectives' notices give way to the mission's).
        Assert.Equal(new[] { LanguageManager.Get("NOTIFICATION_UNLOCKRECIPES") }, Notices());
        Assert.Single(player.Notifications);
        Assert.Equal(Notification.TypeOf.missionCompleted, player.Notifications[0].type);

        Assert.True(FrameLoop.RunUntil(() => player.Notifications.Count == 0, 10f), GameHost.Errors());
        FrameLoop.Run(2f);
        windowMission mission = Assert.Single(InterfaceControllerManager.Instance.currentCanvas.GetComponentsInChildren<windowMission>());
        Assert.Equal(GameController.Instance.Configuration.Missions[0].Money.ToString(), mission.price.GetComponent<Text>().text);

        mission.confirmForm();
        GameHost.WaitForScene("CutsceneMission1");
        Assert.Empty(LanguageManager.NotFoundedKeys);
        GameHost.AssertNoErrors();
    }

    // Job 8: missions.

    /// <summary>
    /// NEW_OVEN with all but its oven met: the default oven does not meet "Buy a new oven", a
    /// bought one does. Its window, left by the back key, is offered again on the next visit, and
    /// closing it plays the cutscene.
    /// </summary>
    [Fact]
    public void Missions_NewOvenMetByABoughtOven_WindowLeftByTheBackKeyComesBack_ThenItsCutscene()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager player = PlayerDataManager.Instance;
        player.GetNextMission(conf);
        player.UnlockNextMission(conf);
        player.EnableImprovement(conf.Improvements.Find(i => i.ID == "lvl1_display_1"), conf);
        for (int i = 0; i < 5; i++) player.CountIngredientUsage("Bacon");
        player.spendPowerUp(player.AvailablePowerUpsIds[0]);
        player.KillCockRoach(3);
        player.EarnMoney(1500);
        ToMainMenu();
        Assert.Equal(Objective.TypeOfObjective.NewOvenRequest, Assert.Single(player.ObjectivesTodo).Type);

        scenes.MainMenu.buyImproviments();
        GameHost.WaitForScene("ImprovementsMenu");
        scenes.ImprovementsShop.OpenOvensAba();
        scenes.ImprovementsShop.scrollPanelContent.GetComponentsInChildren<ImprovementNode>()[0].callBackAlert(true);
        FrameLoop.Run(2f);
        scenes.ImprovementsShop.goBack();
        GameHost.WaitForScene("MainMenu");
        Assert.True(FrameLoop.RunUntil(() => Windows().Length == 1, 15f), GameHost.Errors());

        Input.PressKey(KeyCode.Escape);
        GameHost.WaitForScene("StartMenu");
        scenes.StartMenu.startGame();
        GameHost.WaitForScene("MainMenu");
        Assert.True(FrameLoop.RunUntil(() => Windows().Length == 1, 15f), GameHost.Errors());
        Windows()[0].confirmForm();
        GameHost.WaitForScene("CutsceneMission2");
        GameHost.AssertNoErrors();
    }

    static windowMission[] Windows()
    {
        return AlertScene.Open<windowMission>(InterfaceControllerManager.Instance.currentCanvas);
    }

    /// <summary>
    /// Not signed in, the social button asks to log in with a shine on its own copy of the
    /// material (the sprite's part of its atlas); a refused press leaves it asking, the next one
    /// signs in and greets the player.
    /// </summary>
    [Fact]
    public void MainMenu_SocialButton_LogIn_ThenGreetsThePlayer()
    {
        GooglePlayGames.PlayGamesPlatform.Reset();
        GooglePlayGames.PlayGamesPlatform.SignInAllowed = false;
        host.Launch(SystemLanguage.English, scenes.Build);
        // The sign-in was tried, and refused, before the menu opens.
        Assert.False(Evnenix.Common.Social.SocialManager.Instance.IsUserAuthenticated());
        FrameLoop.Step();
        ToMainMenu();
        Text post = scenes.MainMenu.PostSocialText;
        Image button = post.transform.parent.GetComponent<Image>();

        Assert.Equal(LanguageManager.Get("LOGIN"), post.text);
        Material shine = button.material;
        Assert.NotSame(GameController.Instance.GameResources.SpriteLightMaterial, shine);
        Assert.Equal(new Vector4(0.25f, 0f, 0.5f, 0.125f), shine.GetVector("_Rect"));

        scenes.MainMenu.HandlePostClick();
        FrameLoop.Step();
        Assert.Equal(LanguageManager.Get("LOGIN"), post.text);
        GooglePlayGames.PlayGamesPlatform.SignInAllowed = true;
        scenes.MainMenu.HandlePostClick();
        FrameLoop.Step();
        Assert.Equal("Hello, Player!", post.text);
        Assert.NotSame(shine, button.material);
        GameHost.AssertNoErrors();
    }

    /// <summary>Each shop button loads its scene; the coin store only with the network, else a notice shows.</summary>
    [Theory]
    [InlineData("buyStore", "UseSkillPointsMenu")]
    [InlineData("buyImproviments", "ImprovementsMenu")]
    [InlineData("buyMoney", "StoreMoneyMenu")]
    [InlineData("goBack", "StartMenu")]
    public void MainMenu_Buttons_GoToTheShops(string button, string scene)
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        ToMainMenu();
        if (button == "buyMoney")
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            scenes.MainMenu.buyMoney();
            FrameLoop.Run(0.6f);
            Assert.Equal(new[] { LanguageManager.Get("INTERNET_NOT_AVAILABLE") }, Notices());
            Assert.Equal("MainMenu", Scene);
            Assert.False(InterfaceControllerManager.Instance.isLoading);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        typeof(MainMenuController).GetMethod(button).Invoke(scenes.MainMenu, null);
        GameHost.WaitForScene(scene);
        GameHost.AssertNoErrors();
    }
}
