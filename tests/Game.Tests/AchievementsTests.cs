using System;
using System.Collections.Generic;
using Evnenix.Common.Social;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Game.Tests;
using Xunit;

/// <summary>
/// Job 13, achievements: unlocked by play, reported to the platform, pending ones sent again. Plus
/// the rules the mended gaps carry: IntRange's ends and the rush's one-pizza streams (the
/// leaderboard's rows: RushTests; the mission panel: NightTests).
/// </summary>
public class AchievementsTests : IDisposable
{
    readonly GameHost host = new GameHost();

    public AchievementsTests() { PlayGamesPlatform.Reset(); }

    public void Dispose()
    {
        host.Dispose();
        PlayGamesPlatform.Reset();
    }

    // ---- the night ----

    [Fact]
    public void PlayedNight_BakingEnoughPizzas_UnlocksAndReportsItsAchievementOnce()
    {
        NightScenes scenes = NightScenes.Launch(host);
        scenes.ActiveTutorial = false;
        PlayerDataManager player = PlayerDataManager.Instance;

        // SocialManager signs the player in on first use, as on the main menu's start.
        Assert.True(FrameLoop.RunUntil(() => SocialManager.Instance.IsUserAuthenticated(), 1f));
        CountingPlatform platform = new CountingPlatform(Social.Active);
        Social.Active = platform;

        // The first night's three orders, each built, pushed to the oven and baked.
        scenes.StartNight();
        OvenController oven = scenes.Night.oven;
        while (GamePlayController.Instance.IsRunning && oven.Queue.CurrentRecipe != null)
        {
            Assert.Empty(player.Achievements);
            scenes.Serve(oven.Queue.CurrentRecipe);
        }
        NightScenes.WaitFor(InterfaceControllerManager.scene_EndNight, 30f);

        Assert.Equal(3, player.BakedPizzas);
        // Three right pizzas and no wrong one: the night's count and the no-errors night.
        Assert.Equal(new List<string> { AchievementsController.PizzasInNightId, AchievementsController.NoErrorsId }, player.Achievements);
        Assert.Empty(player.NotSentAchievements);
        Assert.Equal(100.0, PlayGamesPlatform.Achievements[AchievementsController.PizzasInNightId]);
        Assert.Equal(1, platform.Reports(AchievementsController.PizzasInNightId));

        // The end-night screen checks again; an unlocked achievement is not reported twice.
        GameController.Instance.Achievements.CheckRecipesAchievements(oven);
        GameController.Instance.Achievements.CheckGamePlayAchievements();
        Assert.Equal(1, platform.Reports(AchievementsController.PizzasInNightId));
        Assert.Equal(2, player.Achievements.Count);
        GameHost.AssertNoErrors();
    }

    // ---- pending achievements ----

    [Fact]
    public void AchievementUnlockedWhileSignedOut_IsSentWhenSignedIn()
    {
        host.Launch();
        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager player = PlayerDataManager.Instance;
        PlayGamesPlatform.SignInAllowed = false;

        // Buying improvements up to the mark unlocks one while the sign-in fails.
        player.EarnMoney(10000);
        foreach (string id in new[] { "lvl1_display_1", "lvl1_plant_1", "DefaultOvenLVL2", "lvl2_display_1" })
            Assert.True(GameController.Instance.unlockImprovement(conf.Improvements.Find(i => i.ID == id)));
        Assert.Equal(AchievementsController.ImprovementsMark, player.AvailableImprovements.Count);

        Assert.Equal(new List<string> { AchievementsController.ImprovementsId }, player.Achievements);
        Assert.Equal(new List<string> { AchievementsController.ImprovementsId }, player.NotSentAchievements);
        Assert.False(SocialManager.Instance.IsUserAuthenticated());
        Assert.Empty(PlayGamesPlatform.Achievements);
        GameController.Instance.Save();
        host.Quit();

        // The next start, signed in: the pending one is sent and leaves the list.
        PlayGamesPlatform.SignInAllowed = true;
        host.Launch();
        Assert.True(GameController.Instance);
        player = PlayerDataManager.Instance;
        FrameLoop.Step();
        Assert.Equal(100.0, PlayGamesPlatform.Achievements[AchievementsController.ImprovementsId]);
        Assert.Empty(player.NotSentAchievements);
        Assert.Equal(new List<string> { AchievementsController.ImprovementsId }, player.Achievements);
        GameHost.AssertNoErrors();
    }

    // ---- rules of the mended gaps ----

    [Fact]
    public void IntRange_RandomValue_CoversBothEnds()
    {
        IntRange range = new IntRange { Min = 2, Max = 4 };
        HashSet<int> seen = new HashSet<int>();
        for (int i = 0; i < 300; i++)
            seen.Add(range.GetRandomValue());

        Assert.Equal(new HashSet<int> { 2, 3, 4 }, seen);
        Assert.True(range.IsInside(2) && range.IsInside(4));
        Assert.False(range.IsInside(1) || range.IsInside(5));
        Assert.Equal(3, range.Average);
    }

    [Fact]
    public void RushLevel_AsksOnePizzaPerStream_UntilItsTotal()
    {
        host.Launch();
        GameConfiguration conf = GameController.Instance.Configuration;
        PizzaRushConfiguration rush = Resources.Load("PizzaRushConfiguration") as PizzaRushConfiguration;
        LevelRush level = rush.Levels[0];

        List<PizzaStream> streams = level.GenerateStreams(PlayerDataManager.Instance.AvailableRecipes, new List<Recipe>(), conf);

        Assert.Equal(level.TotalRecipes, streams.Count);
        Assert.All(streams, s => Assert.Single(s.Recipes));
    }

    /// <summary>The platform as the game sees it, counting achievement reports (host side).</summary>
    sealed class CountingPlatform : ISocialPlatform
    {
        readonly ISocialPlatform inner;
        readonly Dictionary<string, int> reports = new Dictionary<string, int>();

        public CountingPlatform(ISocialPlatform inner) { this.inner = inner; }

        public int Reports(string id) { int n; return reports.TryGetValue(id, out n) ? n : 0; }

        public ILocalUser localUser { get { return inner.localUser; } }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { inner.LoadUsers(userIDs, callback); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reports[achievementID] = Reports(achievementID) + 1;
            inner.ReportProgress(achievementID, progress, callback);
        }
        public void ReportScore(long score, string board, Action<bool> callback) { inner.ReportScore(score, board, callback); }
        public void ShowAchievementsUI() { inner.ShowAchievementsUI(); }
        public void ShowLeaderboardUI() { inner.ShowLeaderboardUI(); }
    }
}
