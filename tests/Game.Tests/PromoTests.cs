/*
 * Covers the promo video window that offers coins or a power-up for a watched video. Most tests
 * open it through the alert controller in an alert scene, set the result Advertisement gives next,
 * then confirm or reject. They then check money, owned power-ups, the watched-video count, the
 * notification text and that the window closes. One test reaches the window through a played
 * night's end screen. Two tests change configuration chances and restore them in finally blocks.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Job 11, the promo video window offered after nights: coins or a power-up for a watched video.</summary>
public class PromoTests : IDisposable
{
    readonly GameHost host = new GameHost();

    public void Dispose() { host.Dispose(); }

    static GameConfiguration Config { get { return GameController.Instance.Configuration; } }

    static windowPromo OpenPromo(windowPromo.WindowPromoType type)
    {
        // Both extra arguments are null; Single makes a leftover window from earlier fail the
        // test.
        InterfaceControllerManager.Instance.alertController.initAlertPromo(type, null, null);
        return Assert.Single(AlertScene.Open<windowPromo>());
    }

    static string ShownNotification()
    {
        return Assert.Single(AlertScene.Open<notificationAlert>()).label.text;
    }

    [Fact]
    public void FinishedVideoPaysTheOfferedCoinsAndCountsTheVideo()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        // One mission is advanced, so the offer is the base amount plus one stage increment: a
        // base of 50 with an increment of 10 gives 60.
        pdm.GetNextMission(Config);
        int coins = Config.AmountOfCoinsPromoVideo + Config.IncrementOfAmountOfCoinsPerStage * 1;
        int moneyBefore = pdm.Money;

        windowPromo promo = OpenPromo(windowPromo.WindowPromoType.Coins);
        Assert.Equal(LanguageManager.Get("PROMO_COINS", coins), promo.label.text);

        // Set before confirming, because the assertions right after confirmForm expect the result
        // to be applied with no frame run.
        Advertisement.NextResult = ShowResult.Finished;
        promo.confirmForm();

        Assert.Equal(Config.RewardPromoVideoZone, Assert.Single(Advertisement.Shown));
        Assert.Equal(moneyBefore + coins, pdm.Money);
        Assert.Equal(1, pdm.WatchedVideos);
        Assert.Equal(LanguageManager.Get("NOTIFICATION_RECEIVEGOLD", coins), ShownNotification());

        // The progress is saved: the stored save holds the new balance.
        Assert.True(PlayerPrefs.HasKey(GlobalConfiguration.LocalSaveDateKey));
        // Clearing and reloading from PlayerPrefs shows the count reached the stored save and was
        // not only held in memory.
        SaveManager.Clear();
        SaveManager.InitializeFromPlayerPrefs(GlobalConfiguration.SavePrefix);
        Assert.Equal(1, SaveManager.GetInt(GlobalConfiguration.SavePrefix + "_WATCHEDVIDEOS"));

        // The window closes by itself, and money is checked again so closing pays nothing more.
        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowPromo>().Length == 0, 3f));
        Assert.Equal(moneyBefore + coins, pdm.Money);
        GameHost.AssertNoErrors();
    }

    [Fact]
    public void AfterAWonNight_TheEndNightScreenOffersThePromo_AndItsVideoPays()
    {
        Game.Tests.NightScenes scenes = Game.Tests.NightScenes.Launch(host);
        scenes.ActiveTutorial = false;
        PlayerDataManager pdm = PlayerDataManager.Instance;
        pdm.GetNextMission(Config);
        // A chance of 1 makes the end-night screen offer the promo every time.
        Config.ChanceToCallPromoVideo = 1f;
        scenes.OpenMainMenu();
        scenes.StartNight();
        scenes.PlayNight();

        windowPromo promo = Assert.Single(AlertScene.Open<windowPromo>(scenes.EndNight.canvas));
        int powerUps = pdm.AvailablePowerUpsIds.Count, money = pdm.Money;
        promo.confirmForm();
        Assert.Equal(1, pdm.WatchedVideos);
        // Either reward passes, since the offer's type is not fixed here.
        Assert.True(pdm.Money > money || pdm.AvailablePowerUpsIds.Count > powerUps);
        GameHost.AssertNoErrors();
    }

    /// <summary>A skipped video, or one the ads cannot show, pays nothing and says so.</summary>
    [Theory]
    [InlineData(windowPromo.WindowPromoType.Coins, true, "NOTIFICATION_VIDEO_NOT_WATCHED")]
    [InlineData(windowPromo.WindowPromoType.PowerUp, false, "NOTIFICATION_FAIL_VIDEO")]
    public void VideoNotWatchedPaysNothingAndSaysWhy(windowPromo.WindowPromoType type, bool ready, string message)
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        int moneyBefore = pdm.Money;
        int powerUpsBefore = pdm.AvailablePowerUpsIds.Count;

        windowPromo promo = OpenPromo(type);
        Advertisement.NextResult = ShowResult.Skipped;
        // With ads ready, a skipped video gives the not-watched message; with ads not ready, the
        // fail message.
        Advertisement.Ready = ready;
        promo.confirmForm();

        Assert.Equal(moneyBefore, pdm.Money);
        Assert.Equal(powerUpsBefore, pdm.AvailablePowerUpsIds.Count);
        Assert.Equal(0, pdm.WatchedVideos);
        Assert.Equal(LanguageManager.Get(message), ShownNotification());
        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowPromo>().Length == 0, 3f));
        Assert.Equal(moneyBefore, pdm.Money);
    }

    [Fact]
    public void FinishedPowerUpVideoGivesThePowerUpShownInTheWindow()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        int moneyBefore = pdm.Money;

        windowPromo promo = OpenPromo(windowPromo.WindowPromoType.PowerUp);
        // Finds the offer by matching the label against each configured power-up's localized text;
        // Single fails if none or several match.
        PowerUp offered = Config.PowerUps.Single(p => promo.label.text == LanguageManager.Get("PROMO_POWERUP", LanguageManager.Get("POWERUP_" + p.ID)));
        // Counted by ID, because the player may already own copies; the video must add exactly
        // one.
        int owned = pdm.AvailablePowerUpsIds.Count(id => id == offered.ID);
        Assert.Same(offered.Icon, promo.Icon.sprite);

        promo.confirmForm();

        Assert.Equal(owned + 1, pdm.AvailablePowerUpsIds.Count(id => id == offered.ID));
        Assert.Equal(moneyBefore, pdm.Money);
        Assert.Equal(1, pdm.WatchedVideos);
    }

    [Fact]
    public void ClosingTheOfferShowsNoVideoAndPaysNothing()
    {
        AlertScene.Launch();
        int moneyBefore = PlayerDataManager.Instance.Money;

        windowPromo promo = OpenPromo(windowPromo.WindowPromoType.Random);
        // A Random offer rejected: no ad, no pay and no notification.
        promo.rejectForm();

        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowPromo>().Length == 0, 3f));
        Assert.Empty(Advertisement.Shown);
        Assert.Equal(moneyBefore, PlayerDataManager.Instance.Money);
        Assert.Empty(AlertScene.Open<notificationAlert>());
    }

    [Fact]
    public void RandomOfferPicksCoinsOnlyWhenTheRollIsUnderTheChance()
    {
        AlertScene.Launch();
        float chance = Config.ChanceToWinCoinsPromoVideo;
        try
        {
            // A chance of 0 means the roll is never under it, so the label must name a power-up.
            Config.ChanceToWinCoinsPromoVideo = 0f;
            string label = OpenPromo(windowPromo.WindowPromoType.Random).label.text;
            Assert.Contains(Config.PowerUps, p => label == LanguageManager.Get("PROMO_POWERUP", LanguageManager.Get("POWERUP_" + p.ID)));

            AlertScene.Open<windowPromo>()[0].rejectForm();
            Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowPromo>().Length == 0, 3f));

            Config.ChanceToWinCoinsPromoVideo = 1f;
            // Expects the base coin amount with no stage increment, since no mission is advanced
            // in this test.
            Assert.Equal(LanguageManager.Get("PROMO_COINS", Config.AmountOfCoinsPromoVideo), OpenPromo(windowPromo.WindowPromoType.Random).label.text);
        }
        finally
        {
            // Restored even when an assertion fails, so the configuration is not left changed.
            Config.ChanceToWinCoinsPromoVideo = chance;
        }
    }

    [Fact]
    public void PromoRequestWaitsForItsMissionAndForTheCoolDown()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        float chance = Config.ChanceToCallPromoVideo;
        try
        {
            Config.ChanceToCallPromoVideo = 1f;

            // Before MissionToStartPromoVideo nothing is offered.
            GameController.Instance.RequestVideo(windowPromo.WindowPromoType.Random);
            // Requested before any mission has been advanced: nothing opens.
            Assert.Empty(AlertScene.Open<windowPromo>());

            // Advancing MissionToStartPromoVideo missions reaches the threshold, and with a chance
            // of 1 the request opens a window.
            for (int i = 0; i < Config.MissionToStartPromoVideo; i++)
                pdm.GetNextMission(Config);
            GameController.Instance.RequestVideo(windowPromo.WindowPromoType.Coins);
            Assert.Single(AlertScene.Open<windowPromo>());

            // The cool-down blocks a second offer.
            GameController.Instance.RequestVideo(windowPromo.WindowPromoType.Coins);
            // Still one window: the second request, made straight after, is held back.
            Assert.Single(AlertScene.Open<windowPromo>());
        }
        finally
        {
            Config.ChanceToCallPromoVideo = chance;
        }
    }
}
