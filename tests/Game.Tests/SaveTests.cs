using System;
using System.Collections.Generic;
using System.Linq;
using Evnenix.Common.Social;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>Job 15: the progress survives a quit and a new launch; a save read only in part.</summary>
public class SaveTests : IDisposable
{
    readonly GameHost host = new GameHost();

    public void Dispose() { host.Dispose(); PlayGamesPlatform.Reset(); }

    /// <summary>A launch; the scene's controller sets the game and the social manager up, as the menus do, and a frame runs.</summary>
    void Launch(SystemLanguage language = SystemLanguage.English)
    {
        host.Launch(language);
        Assert.NotNull(GameController.Instance);
        Assert.NotNull(SocialManager.Instance);
        FrameLoop.Step();
    }

    static GameConfiguration Conf { get { return GameController.Instance.Configuration; } }

    /// <summary>What the player keeps, as text, to compare before the quit and after the launch.</summary>
    static List<string> Progress()
    {
        PlayerDataManager p = PlayerDataManager.Instance;
        Improvement display = Conf.Improvements.Find(i => i.ID == "lvl1_display_1");
        return new List<string>
        {
            "money " + p.Money, "xp " + p.XP, "nivel " + p.Nivel, "cooking points " + p.CoockingPoints,
            "ingredients " + string.Join(",", p.AvailableIngredientsName),
            "recipes " + string.Join(",", p.AvailableRecipes.ConvertAll(r => r.ID)),
            "improvements " + string.Join(",", p.AvailableImprovements) + " shown " + string.Join(",", p.DisplayImprovements),
            "display profit " + display.Profit + " turn " + display.CurrentTurn + " active " + display.IsActive + " shown " + display.Display,
            "power-ups " + string.Join(",", p.AvailablePowerUpsIds),
            "mission " + p.missionID + " " + p.StateOfMission + " " + p.Mission.ID,
            "best score " + p.BestScore,
            "achievements " + string.Join(",", p.Achievements) + " pending " + string.Join(",", p.NotSentAchievements),
            "music " + p.Music + " sound " + p.SoundFx + " volume " + GlobalConfiguration.Instance.MasterAudioVolume + " " + AudioListener.volume,
        };
    }

    [Fact]
    public void TheWholeProgress_SurvivesAQuitAndANewLaunch()
    {
        PlayGamesPlatform.SignInAllowed = false;
        Launch();
        PlayerDataManager p = PlayerDataManager.Instance;
        GameController game = GameController.Instance;

        // A night's score, the level up it brings, a shop round, a rush record, an achievement
        // unlocked while signed out, music off and the volume down, and the first mission's cutscene done.
        p.SaveRakingScore(6000, 150);
        Assert.True(p.CheckUpgradeNivel(Conf));
        p.EarnCoockingPoints(2);
        Assert.True(game.unlockIngredient(Conf.Pizzas.FindIngredient("Bacon")));
        Assert.True(game.unlockImprovement(Conf.Improvements.Find(i => i.ID == "lvl1_display_1")));
        p.CountProfit(Conf, 1);
        Assert.True(game.unlockPowerUp(Conf.PowerUps.Find(u => u.ID == "DoubleMoney")));
        p.BestScore = 1234;
        game.Achievements.AddAchievement(AchievementsController.TipsId);
        p.Music = false;
        GlobalConfiguration.Instance.SetMasterAudioVolume(0.4f);
        p.GetNextMission(Conf);
        Assert.Equal(PlayerDataManager.MissionState.WaitingForTimer, p.StateOfMission);
        List<string> before = Progress();
        game.Save();
        host.Quit();

        Launch();

        Assert.Equal(before, Progress());
        // The next mission's timer runs on from where it was.
        int remain = PlayerDataManager.Instance.Timer.GetRemainTimeMission();
        Assert.InRange(remain, Conf.Missions[1].TimeToUnlock - 5, Conf.Missions[1].TimeToUnlock);
        GameHost.AssertNoErrors();
    }

    /// <summary>Mid-mission: the objectives done and their queued notices (in either language's text) stay done and queued.</summary>
    [Theory]
    [InlineData(SystemLanguage.English)]
    [InlineData(SystemLanguage.Portuguese)]
    public void MidMission_DoneObjectivesAndQueuedNotices_SurviveALaunch(SystemLanguage language)
    {
        Launch(language);
        PlayerDataManager p = PlayerDataManager.Instance;
        p.SaveRakingScore(400, 0);
        p.CheckAndCompleteObjectives(Conf);
        Assert.Equal(Conf.Missions[0].Objectives.Count - 1, p.ObjectivesTodo.Count);
        Notification notice = Assert.Single(p.Notifications);
        GameController.Instance.Save();
        host.Quit();

        Launch(language);
        p = PlayerDataManager.Instance;

        Assert.Equal(Conf.Missions[0].ID, p.Mission.ID);
        Assert.Equal(400, p.MoneyMission);
        Assert.Equal(Conf.Missions[0].Objectives.Skip(1).Select(o => o.ToString()), p.ObjectivesTodo.Select(o => o.ToString()));
        Notification loaded = Assert.Single(p.Notifications);
        Assert.Equal(new[] { notice.ID, notice.MSG, notice.type.ToString() }, new[] { loaded.ID, loaded.MSG, loaded.type.ToString() });
        GameHost.AssertNoErrors();
    }

    /// <summary>A phone may kill the app without a quit: what the game saved is found at the next launch.</summary>
    [Fact]
    public void AppKilledAfterTheFirstSave_TheNextLaunchLoadsIt()
    {
        Launch();
        PlayerDataManager.Instance.EarnMoney(250);
        GameController.Instance.Save();

        Launch();

        Assert.Equal(Conf.InitialMoney + 250, PlayerDataManager.Instance.Money);
    }

    /// <summary>
    /// A save the launch cannot read whole (a number it cannot parse, lists and a record it lacks, as
    /// an older save): those read as zero and empty, the rest loads, and the next save is whole.
    /// </summary>
    [Fact]
    public void PartialSave_UnreadableAndMissingValuesReadAsEmpty_TheRestLoads()
    {
        Launch();
        PlayerDataManager p = PlayerDataManager.Instance;
        p.SaveRakingScore(0, 150);
        p.BestScore = 900;
        GameController.Instance.Achievements.AddAchievement(AchievementsController.TipsId);
        GameController.Instance.Save();
        GameHost.EditSave("_MONEY", "12x");
        GameHost.EditSave("_BESTSCORE", null);
        GameHost.EditSave("_ACHIEVEMENTS", null);
        GameHost.EditSave("_ACHIEVEMENTS_NOT_SENT", null);
        host.Quit();

        Launch();
        p = PlayerDataManager.Instance;
        Assert.Equal(0, p.Money);
        Assert.Equal(0, p.BestScore);
        Assert.Empty(p.Achievements);
        Assert.Empty(p.NotSentAchievements);
        Assert.Equal(150, p.XP);
        Assert.Equal(Conf.InitialIngredientsName, p.AvailableIngredientsName);
        Assert.Equal(Conf.Missions[0].ID, p.Mission.ID);
        GameController.Instance.Save();
        Assert.Equal("0", new JSONObject(SaveManager.GetJSONFromDictionary()).ToDictionary()[GlobalConfiguration.SavePrefix + "_ACHIEVEMENTS"]);
        GameHost.AssertNoErrors();
    }

    /// <summary>A dictionary of flags saved reads back with its true values true.</summary>
    [Fact]
    public void SavedDictionaryOfFlags_ReadsBackTheSame()
    {
        var flags = new Dictionary<string, bool> { { "a", true }, { "b", false } };
        SaveManager.SaveADictionary(flags, "FLAGS");
        Assert.Equal(flags, SaveManager.LoadADictionary<string, bool>("FLAGS"));
    }

    /// <summary>
    /// The next mission's timer ran out while the game was closed: the main menu saves as it opens,
    /// and the mission panel's ask for the time left unlocks the next mission.
    /// </summary>
    [Fact]
    public void MissionTimerRanOutWhileClosed_TheSaveGoesThrough_AndTheNextMissionOpens()
    {
        Launch();
        PlayerDataManager.Instance.GetNextMission(Conf);
        GameController.Instance.Save();
        GameHost.EditSave("_TIMETONEXTMISSION", DateTime.Now.AddMinutes(-5).ToFileTime().ToString());
        host.Quit();

        Launch();
        PlayerDataManager p = PlayerDataManager.Instance;
        // Until then the mission held is the one done, as before the quit.
        Assert.Equal(Conf.Missions[0].ID, p.Mission.ID);
        GameController.Instance.Save();
        Assert.Equal(0, p.Timer.GetRemainTimeMission());

        Assert.Equal(1, p.missionID);
        Assert.Equal(PlayerDataManager.MissionState.OnMission, p.StateOfMission);
        Assert.Equal(Conf.Missions[1].ID, p.Mission.ID);
        Assert.Equal(Conf.Missions[1].Objectives.Count, p.ObjectivesTodo.Count);
        GameHost.AssertNoErrors();
    }
}
