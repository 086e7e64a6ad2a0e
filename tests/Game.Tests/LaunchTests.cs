using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 1, the launch: boot camera, GameController from its prefab, the language table by system
/// language, the save or a new player, StartMenu the first time and MainMenu after the story was
/// started. Plus the data the launch reads and the save-version migration.
/// </summary>
public class LaunchTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly MenuScenes scenes = new MenuScenes();

    public void Dispose() { host.Dispose(); }

    [Fact]
    public void FirstLaunch_LoadsEnglishAndANewPlayer_AndReachesStartMenu()
    {
        string scene = host.Launch(SystemLanguage.English, scenes.Build);

        Assert.Equal("StartMenu", scene);
        Assert.Equal("en-US", GlobalConfiguration.Instance.Language);
        Assert.Equal("Play", LanguageManager.Get("MENU_PLAY"));
        Assert.False(PlayerPrefs.HasKey(GlobalConfiguration.LocalSaveDateKey));

        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager player = PlayerDataManager.Instance;
        Assert.Equal(conf.InitialMoney, player.Money);
        Assert.Equal(1, player.Nivel);
        Assert.Equal(0, player.missionID);
        Assert.Equal(conf.Missions[0].ID, player.Mission.ID);
        Assert.Same(conf.Missions[0].RequiredLevels[0], player.Level);
        Assert.Equal(new List<string> { "Molho", "Queijo", "Tomate" }, player.AvailableIngredientsName);
        Assert.Equal(new List<string> { "Tomate" }, player.AvailableRecipes.ConvertAll(r => r.ID));
        Assert.Equal(conf.InitialPowerUpsIds, player.AvailablePowerUps.ConvertAll(p => p.ID));

        // The controller and its mixer outlive the scene switch; the start menu runs with them.
        Assert.True(GameController.Instance.gameObject);
        Assert.True(GameController.Instance.Mixer);
        Assert.NotNull(scenes.StartMenu);
        FrameLoop.Run(2f);
        Assert.Equal(0.5f, scenes.StartMenu.btnRush.GetComponent<CanvasGroup>().alpha);
        Assert.False(scenes.StartMenu.btnRush.GetComponent<CanvasGroup>().interactable);
        Assert.Empty(LanguageManager.NotFoundedKeys);
        GameHost.AssertNoErrors();
    }

    [Fact]
    public void AfterTheStoryWasStarted_ALaunchLoadsTheSavedPlayer_AndReachesMainMenu()
    {
        Assert.Equal("StartMenu", host.Launch(SystemLanguage.English, scenes.Build));
        PlayerDataManager.Instance.EarnMoney(250);

        // The player presses Start: the opening cutscene loads behind the Transition fade.
        scenes.StartMenu.startGame();
        GameHost.WaitForScene(InterfaceControllerManager.scene_CutScene1);
        Assert.Equal(1, PlayerDataManager.Instance.StartGameCount);

        // The main menu saves when it opens; then the player quits.
        GameController.Instance.Save();
        host.Quit();

        string scene = host.Launch(SystemLanguage.English, scenes.Build);

        Assert.Equal("MainMenu", scene);
        Assert.True(PlayerPrefs.HasKey(GlobalConfiguration.LocalSaveDateKey));
        PlayerDataManager player = PlayerDataManager.Instance;
        Assert.Equal(GameController.Instance.Configuration.InitialMoney + 250, player.Money);
        // The saved count plus the launcher's count for going straight to the story.
        Assert.Equal(2, player.StartGameCount);
        Assert.Null(player.UpdateMessage);
        GameHost.AssertNoErrors();
    }

    /// <summary>Portuguese loads pt-br (its culture formats numbers); any other language falls back to English.</summary>
    [Theory]
    [InlineData(SystemLanguage.Portuguese, "pt-br", "Jogar", "O relógio da noite anda 1,5x mais devagar por 10 segundos.")]
    [InlineData(SystemLanguage.German, "en-US", "Play", null)]
    public void SystemLanguage_PicksTheTable(SystemLanguage language, string table, string play, string slowAbout)
    {
        host.Launch(language, scenes.Build);

        Assert.Equal(table, GlobalConfiguration.Instance.Language);
        Assert.Equal(play, LanguageManager.Get("MENU_PLAY"));
        if (slowAbout == null) return;
        Assert.Equal("pt-BR", LanguageManager.Culture.Name);
        PowerUp slow = GameController.Instance.Configuration.PowerUps.Find(p => p.PowerType == PowerUp.PowerTypeCategory.TimeDelay);
        Assert.Equal(slowAbout, slow.GetAbout());
    }

    [Theory]
    [InlineData(SystemLanguage.English)]
    [InlineData(SystemLanguage.Portuguese)]
    public void EveryTextTheDataNeeds_IsInTheTable_AndTakesItsArguments(SystemLanguage language)
    {
        host.Launch(language, scenes.Build);
        GameConfiguration conf = GameController.Instance.Configuration;

        var keys = new List<string>();
        foreach (Ingredient i in conf.Pizzas.Ingredients) keys.Add("INGREDIENT_" + i.Name);
        foreach (Recipe r in conf.Pizzas.Recipes) keys.Add("RECIPE_" + r.ID);
        foreach (Improvement i in conf.Improvements) { keys.Add("IMPROVEMENT_" + i.ID); keys.Add("IMPROVEMENT_ABOUT_" + i.ID); }
        foreach (PowerUp p in conf.PowerUps) { keys.Add("POWERUP_" + p.ID); keys.Add("POWERUP_ABOUT_" + p.PowerType); }
        foreach (Mission m in conf.Missions) keys.Add("MISSION_" + m.ID);
        for (int i = 0; i <= conf.TotalLevelLoadingTexts; i++) keys.Add("LOADING_" + i);
        for (int i = 0; i < 3; i++) { keys.Add("NOTIFICATION_1DAY_" + i); keys.Add("NOTIFICATION_2DAY_" + i); keys.Add("NOTIFICATION_WEEK_" + i); }
        foreach (string key in keys) Assert.True(LanguageManager.Get(key) != key, "missing text " + key);

        // Each label formats with the arguments its caller passes (a missing one would throw).
        foreach (PowerUp p in conf.PowerUps) Assert.False(string.IsNullOrEmpty(p.GetAbout()));
        foreach (Mission m in conf.Missions)
            foreach (Objective o in m.Objectives)
            {
                Assert.False(string.IsNullOrEmpty(o.GetLabelText(false)), o.ToString());
                Assert.False(string.IsNullOrEmpty(o.GetLabelText(true)), o.ToString());
            }
        Assert.Empty(LanguageManager.NotFoundedKeys);
    }

    [Fact]
    public void TheLaunchData_IsConsistent()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        GameConfiguration conf = GameController.Instance.Configuration;
        Assert.Equal(Improvement.TypeOf.Oven, conf.Improvements[conf.DefaultOvenImprovementIndex].Type);
        // Every oven improvement has a prefab the oven controller can read.
        foreach (Improvement imp in conf.Improvements.FindAll(i => i.Type == Improvement.TypeOf.Oven))
        {
            Assert.NotNull(imp.Prefab.GetComponent<OvenConfiguration>());
            Assert.NotNull(imp.Prefab.GetComponent<OvenAnimator>().light);
        }
        // Recipes use known ingredients; every mission has a level to play and its floor.
        foreach (Recipe r in conf.Pizzas.Recipes)
            foreach (string n in r.IngredientsName) Assert.NotNull(conf.Pizzas.FindIngredient(n));
        foreach (Mission m in conf.Missions)
        {
            Assert.True(m.RequiredLevels.Count + m.RandomizedLevels.Count > 0, m.ID);
            Assert.NotNull(m.PizzariaExpansion);
            foreach (Level l in m.RequiredLevels) Assert.True(l.TotalDuration > 0, l.name);
        }
        foreach (string id in conf.BestBuyOvenImprovements) Assert.Equal(Improvement.TypeOf.Oven, conf.Improvements.Find(i => i.ID == id).Type);
    }

    /// <summary>
    /// A save from before the version key (version 1) that owns a listed improvement gets its coins
    /// once, with the update message; the next save carries the version, so it is not paid again.
    /// </summary>
    [Fact]
    public void SaveVersionMigration_PaysOwnedImprovementsOnce()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager.Instance.EarnMoney(3000);
        Improvement balcony = conf.Improvements.Find(i => i.ID == "lvl2_balcony");
        Assert.True(GameController.Instance.unlockImprovement(balcony));
        int money = PlayerDataManager.Instance.Money;
        GameController.Instance.Save();

        // The same save as an older version wrote it: without its version key.
        GameHost.EditSave("_SAVEDATA_VERSION", null);
        host.Quit();

        host.Launch(SystemLanguage.English, scenes.Build);
        PlayerDataManager player = PlayerDataManager.Instance;
        Assert.Contains("lvl2_balcony", player.AvailableImprovements);
        Assert.Equal(money + 3000, player.Money);
        Assert.Equal(LanguageManager.Get("UPDATE_MESSAGE_1", 3000), player.UpdateMessage);
        GameController.Instance.Save();
        host.Quit();

        host.Launch(SystemLanguage.English, scenes.Build);
        Assert.Equal(money + 3000, PlayerDataManager.Instance.Money);
        Assert.Null(PlayerDataManager.Instance.UpdateMessage);
        GameHost.AssertNoErrors();
    }
}
