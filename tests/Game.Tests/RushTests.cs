using System;
using System.Collections.Generic;
using System.Linq;
using Evnenix.Common.Social;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Game.Tests;
using Xunit;

/// <summary>
/// Job 12, the pizza rush: the GameOverRush lobby (best score, leaderboard, login), a rush in the
/// "main" scene (levels from PizzaRushConfiguration, new ingredients, time bonus, gifts) and the
/// game over back in GameOverRush with the score reported.
/// </summary>
public class RushTests : IDisposable
{
    const string Board = "RUSH_LEADERBOARD_ID_PLACEHOLDER";
    readonly GameHost host = new GameHost();
    readonly NightScenes scenes;

    public RushTests()
    {
        PlayGamesPlatform.Reset();
        Advertisement.Reset();
        scenes = NightScenes.Launch(host);
        // The main menu opens the rush once the player's level reaches it; a player past the
        // story's first nights gets no rush tutorial.
        PlayerPrefs.SetInt("EnabledPizzaRush", 1);
        PlayerDataManager.Instance.ContinueToNextLevel();
        PlayerDataManager.Instance.ContinueToNextLevel();
    }

    public void Dispose()
    {
        PlayGamesPlatform.Reset();
        Advertisement.Reset();
        host.Dispose();
    }

    [Fact]
    public void Rush_PlayedToTheEnd_ScoreCountedBestScoreKeptAndReported()
    {
        scenes.StartMenu.startPizzaRush();
        NightScenes.WaitFor(InterfaceControllerManager.scene_GameOverRush);
        FrameLoop.Run(3f);
        GameOverRushController lobby = scenes.Lobby;
        Assert.Equal("0", lobby.lbl_Score.text);
        Assert.Equal(LanguageManager.Get("MENU_PLAY"), lobby.lbl_Play.text);
        Assert.False(lobby.LoginButton.gameObject.activeSelf);

        lobby.PlayAgain();
        NightScenes.WaitFor(InterfaceControllerManager.scene_GamePlay);
        GamePlayController game = GamePlayController.Instance;
        Assert.True(game.isPizzaRush);
        PizzaRushController rush = game.RushController;
        Assert.Equal(LanguageManager.Get("GAME_LEVELNUM_PREFIXRESUME", 1), game.NivelText.text);

        // The level's new ingredient is shown, then the first order arrives.
        NightScenes.UnlockIngredients(rush);
        Assert.Contains("Bacon", rush.AvailableIngredientsName);
        scenes.WaitForOrder();

        // One pizza made and baked, with the clock run down a while: its points, and its
        // ingredients' seconds on the clock.
        FrameLoop.Run(10f);
        scenes.WaitForOrder();
        Recipe order = scenes.Night.queue.CurrentRecipe;
        int bonus = game.bonusBar.Value;
        scenes.MakePizza(order);
        scenes.PushToOven();
        float clock = 0;
        Assert.True(FrameLoop.RunUntil(() => { if (game.scoreXP > 0) return true; clock = game.nightTimer.SpriteOverlay.fillAmount; return false; }, 10f), "no score" + GameHost.Errors());
        FrameLoop.Step(0.02f);
        int score = game.scoreXP;
        Assert.True(score >= order.ScoreXp * bonus, score + " < " + order.ScoreXp * bonus);
        float added = order.IngredientsName.Count * rush.RushConfiguration.AmountTimePizzaPerIngredient / rush.RushConfiguration.InitialTimeDuration;
        Assert.InRange(game.nightTimer.SpriteOverlay.fillAmount, clock + added - 0.003f, clock + added + 0.001f);

        // The night clock runs out: game over, then the lobby with the score.
        WaitForGameOver();
        lobby = scenes.Lobby;
        Assert.Equal(score.ToString(), lobby.lbl_Score.text);
        Assert.Equal(LanguageManager.Get("MENU_PLAY_AGAIN"), lobby.lbl_Play.text);
        Assert.Equal(score, PlayerDataManager.Instance.BestScore);
        Assert.Equal(score, PlayGamesPlatform.Scores[Board]["local-player"]);
        RankingNode first = Assert.Single(lobby.RankingContent.GetComponentsInChildren<RankingNode>());
        Assert.Equal("1. Player", first.nameText.text);
        Assert.Equal(score.ToString(), first.score.text);
        GameHost.AssertNoErrors();
    }

    /// <summary>Every order of the first level served: the second level brings its ingredients, recipes and pace.</summary>
    [Fact]
    public void FirstLevelServed_SecondLevelUnlocksItsIngredientsAndRecipes()
    {
        PizzaRushController rush = StartRush();
        LevelRush second = rush.RushConfiguration.Levels[1];

        for (int served = 0; rush._currentLevel == 0; served++)
        {
            Assert.True(served < rush.RushConfiguration.Levels[0].TotalRecipes, "still on the first level after " + served + " orders");
            scenes.WaitForOrder();
            scenes.MakePizza(scenes.Night.queue.CurrentRecipe);
            Assert.True(FrameLoop.RunUntil(() => GamePlayController.Instance.ovenController.IsEmpty(), 10f), "oven busy" + GameHost.Errors());
            scenes.PushToOven();
        }

        Assert.Equal(LanguageManager.Get("GAMEPLAY_LEVELRUSHUP", 2), rush.LevelUpText.text);
        Assert.Equal(LanguageManager.Get("GAME_LEVELNUM_PREFIXRESUME", 2), GamePlayController.Instance.NivelText.text);
        Assert.Equal(second.SpeedFactor, GamePlayController.Instance.nightTimer.SpeedFactor);
        Assert.All(second.UnlockIngredients, i => Assert.Contains(i, rush.AvailableIngredientsName));
        Assert.Equal(new[] { "Tomate", "Bacon", "Marguerita", "Calabresa" }, rush.AvailableRecipes.Select(r => r.ID).ToArray());

        // The unlock box shows the three new ingredients, then the level's orders come.
        Assert.True(FrameLoop.RunUntil(() => rush.IngredientsUnlock.gameObject.activeSelf, 5f), "no unlock box" + GameHost.Errors());
        PizzaConfiguration pizzas = GameController.Instance.Configuration.Pizzas;
        Assert.True(FrameLoop.RunUntil(() => second.UnlockIngredients.All(i => rush.IngredientsUnlock.GetComponentsInChildren<Image>().Any(im => im.sprite == pizzas.FindIngredient(i).MenuIcon)), 5f),
            "the new ingredients are not shown");
        Assert.True(FrameLoop.RunUntil(() => !rush.IngredientsUnlock.gameObject.activeSelf, 10f), "unlock box stays" + GameHost.Errors());
        scenes.WaitForOrder();
        Assert.True(GamePlayController.Instance.IsRunning);
        GameHost.AssertNoErrors();
    }

    /// <summary>
    /// Every configured level served: reaching the last unlocks the rush-level achievement; when its
    /// streams run out the stage is played again, with nothing new to unlock, and the rush goes on.
    /// </summary>
    [Fact]
    public void PastTheLastConfiguredLevel_StageReplaysWithoutTheUnlockBox_LevelAchievementUnlocked()
    {
        // A player who met a cockroach before: the rush's cockroaches come without the tutorial.
        PlayerDataManager.Instance.PlayerSawCockRoach();
        PizzaRushController rush = StartRush();
        GamePlayController game = GamePlayController.Instance;
        int replays = 0;
        bool counting = false;
        // What pauses the rush passes as for the player, before every touch of an order: the banner
        // and the unlock box by themselves, a full bonus bar's gift once it pulses and is taken.
        Action waitForPlay = () => Assert.True(FrameLoop.RunUntil(() =>
        {
            Gift gift = rush.GetComponentInChildren<Gift>();
            if (gift != null && gift.box.transform.localScale.x > 1f) gift.GetItens();
            return game.IsRunning && scenes.Night.queue.CurrentRecipe != null && !scenes.Night.pizza.IsBusy && game.ovenController.IsEmpty();
        }, 20f), "stuck" + GameHost.Errors());
        for (int served = 0; replays == 0; served++)
        {
            Assert.True(served < 40, "no replay after " + served + " orders" + GameHost.Errors());
            waitForPlay();
            if (rush.FinishedConfiguration && !counting)
            {
                counting = true;
                game.pizzaStreamController.onEndStream += () => replays++;
            }
            foreach (string name in scenes.Night.queue.CurrentRecipe.IngredientsName)
            {
                waitForPlay();
                scenes.DropIngredient(name);
            }
            waitForPlay();
            scenes.PushToOven();
        }
        Assert.Contains(AchievementsController.RushLevelId, PlayerDataManager.Instance.Achievements);
        Assert.False(FrameLoop.RunUntil(() => rush.IngredientsUnlock.gameObject.activeSelf, 3f));
        Assert.True(game.IsRunning);
        GameHost.AssertNoErrors();
    }

    /// <summary>A full bonus bar in a rush drops a gift: the rush waits until it is taken, then the power-up fills a free slot.</summary>
    [Fact]
    public void FullBonusBar_GiftPausesTheRush_TakenPowerUpFillsAFreeSlot()
    {
        PizzaRushController rush = StartRush();
        GamePlayController game = GamePlayController.Instance;
        PowerUpSlot free = game.powerUpController.Slots[rush.InitialPowerUps.Count];
        Assert.True(free.IsEmpty);

        // Ingredients dropped in the order's sequence, faster than the bar drains, up to its top.
        for (int i = 0; i < 100 && rush.GetComponentInChildren<Gift>() == null; i++)
            game.bonusBar.CountCombo();

        Gift gift = rush.GetComponentInChildren<Gift>();
        Assert.NotNull(gift);
        Assert.False(game.IsRunning);
        FrameLoop.Run(1.5f);
        Assert.False(game.IsRunning);

        gift.GetItens();
        FrameLoop.Run(3f);

        Assert.True(gift == null);
        Assert.True(game.IsRunning);
        Assert.False(free.IsEmpty);
        Assert.Equal(rush.InitialPowerUps.Count + 1, game.levelPowers.Count);
        Assert.Contains(game.levelPowers.Last(), rush.AvailablePowerUps);
        GameHost.AssertNoErrors();
    }

    /// <summary>
    /// The lobby without a leaderboard: offline it shows the moon and no loader; with the sign-in
    /// refused it offers the login button and keeps the loader.
    /// </summary>
    [Theory]
    [InlineData(false, true, true, false, false)]
    [InlineData(true, false, false, true, true)]
    public void LobbyWithoutLeaderboard(bool online, bool signIn, bool moon, bool login, bool loader)
    {
        PlayerDataManager.Instance.BestScore = 42;
        if (!online) Application.internetReachability = NetworkReachability.NotReachable;
        PlayGamesPlatform.SignInAllowed = signIn;
        scenes.StartMenu.startPizzaRush();
        NightScenes.WaitFor(InterfaceControllerManager.scene_GameOverRush);
        FrameLoop.Run(3f);

        GameOverRushController lobby = scenes.Lobby;
        Assert.Equal("42", lobby.lbl_Score.text);
        Assert.Equal(moon, lobby.Moon.activeSelf);
        Assert.Equal(login, lobby.LoginButton.gameObject.activeSelf);
        Assert.Equal(loader, lobby.Loader.activeSelf);
        Assert.Empty(lobby.RankingContent.GetComponentsInChildren<RankingNode>());
        GameHost.AssertNoErrors();
    }

    /// <summary>
    /// A round under the best score: the best stays (screen, save, leaderboard, under a rival shown
    /// by name); leaving after a round plays the full ad, and a finished one is counted.
    /// </summary>
    [Fact]
    public void RoundBelowTheBestScore_BestKept_AdOnLeavingCounted()
    {
        PlayerDataManager.Instance.BestScore = 500;
        PlayGamesPlatform.Scores[Board] = new Dictionary<string, long> { { "local-player", 500 }, { "rival", 900 } };
        PlayGamesPlatform.UserNames["rival"] = "Ana";
        StartRush();
        int loads = 0;
        SocialManager.Instance.OnLoadLeaderboard += l => loads++;
        WaitForGameOver();
        Assert.Equal(1, loads);

        GameOverRushController lobby = scenes.Lobby;
        Assert.Equal("0", lobby.lbl_Score.text);
        Assert.False(lobby.blk_recordBig.gameObject.activeSelf);
        Assert.Equal(500, PlayerDataManager.Instance.BestScore);
        Assert.Equal(500, PlayGamesPlatform.Scores[Board]["local-player"]);
        Assert.Equal(new[] { "1. Ana 900", "2. Player 500" },
            lobby.RankingContent.GetComponentsInChildren<RankingNode>().Select(n => n.nameText.text + " " + n.score.text).ToArray());

        lobby.Cancel();
        NightScenes.WaitFor("StartMenu");
        Assert.Equal(new[] { "video" }, Advertisement.Shown.ToArray());
        Assert.Equal(1, PlayerDataManager.Instance.RushFullAdsWatched);
        GameHost.AssertNoErrors();
    }

    /// <summary>Asked while the sign-in runs, the ranking's screen and then the lobby's leaderboard: both go out once it answers.</summary>
    [Fact]
    public void DuringSignIn_RankingScreenThenLeaderboardAsked_TheLeaderboardStillLoads()
    {
        PlayGamesPlatform.SignInAllowed = false;
        PlayGamesPlatform.Scores[Board] = new Dictionary<string, long> { { "local-player", 42 } };
        scenes.StartMenu.startPizzaRush();
        NightScenes.WaitFor(InterfaceControllerManager.scene_GameOverRush);
        FrameLoop.Run(3f);
        GameOverRushController lobby = scenes.Lobby;
        PlayGamesPlatform.SignInAllowed = true;
        SocialManager.Instance.ForceLogin();
        lobby.OpenRanking();
        SocialManager.Instance.LoadLeaderboard(lobby, Board);
        FrameLoop.Run(2f);

        Assert.Equal("1. Player", Assert.Single(lobby.RankingContent.GetComponentsInChildren<RankingNode>()).nameText.text);
        GameHost.AssertNoErrors();
    }

    PizzaRushController StartRush()
    {
        PizzaRushController rush = scenes.StartRush();
        NightScenes.UnlockIngredients(rush);
        scenes.WaitForOrder();
        return rush;
    }

    /// <summary>The night clock runs out: the game over, then the lobby with the round's score.</summary>
    static void WaitForGameOver()
    {
        NightScenes.WaitFor(InterfaceControllerManager.scene_GameOverRush, 300f);
        FrameLoop.Run(5f);
    }
}
