/*
 * Tests for a lost second night and its game-over screen. Each test builds the night scenes on its
 * own GameHost, moves the player to night 1, starts it, closes the tutorial overlay and loses,
 * either on the timer or by a full queue. It then waits for the GameOver scene and checks the
 * night's result: money, the kept XP and the level bar. It also checks the single power-up offer,
 * given by a stub ad's result or paid for with coins. The ad stub is reset on both ends of every
 * test, because its Ready, NextResult and Shown state is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 7: a night is lost (the timer runs out or the queue is full), the game-over screen
    /// shows the night's result and offers one power-up, by reward video or by coins.
    /// </summary>
    public class GameOverTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own PlayerPrefs folder and
        /// reset singletons.
        /// </summary>
        readonly GameHost host = new GameHost();

        public GameOverTests()
        {
            // Clears the ad stub before the test's own settings, so Shown holds only this test's
            // videos when it is checked.
            Advertisement.Reset();
        }

        public void Dispose()
        {
            Advertisement.Reset();
            host.Dispose();
        }

        [Fact]
        public void SecondNight_TimeRunsOut_GameOverScreen_VideoGivesThePowerUp()
        {
            NightScenes scenes = NightScenes.Launch(host);
            NightScenes.AdvanceToNight(1);
            int moneyBefore = PlayerDataManager.Instance.Money;
            // Set before the night starts so the offer checked below is the video panel, not left
            // to chance.
            GameController.Instance.Configuration.ChanceToCallPromoVideo = 1f;

            scenes.StartNight();
            // The second night opens with its tutorial overlay; its button closes it.
            Assert.True(scenes.Night.tutorial.overlay.activeSelf);
            // The night runs only after the overlay's button is pressed, as the next assertion
            // checks.
            scenes.Night.tutorial.CallBackResourceInfo();
            Assert.True(GamePlayController.Instance.IsRunning);

            // Nobody serves: the night's 45 seconds run out.
            FrameLoop.Run(46f);
            Assert.False(GamePlayController.Instance.IsRunning);
            Assert.Equal(LanguageManager.Get("GAME_TIMEOUT"), scenes.Night.gameOverMessage.text);

            NightScenes.WaitFor(InterfaceControllerManager.scene_GameOver);
            // Gives the game-over screen frames to fill in its labels and scale its buttons in
            // before they are read.
            FrameLoop.Run(3f);

            GameOverScreen screen = scenes.Over;
            // Unity's overloaded equality counts the destroyed night controller as null;
            // Assert.Null would not.
            Assert.True(GamePlayController.Instance == null);
            // A lost night pays nothing, so the label still shows the money from before the night.
            Assert.Equal(moneyBefore.ToString(), screen.money.text);
            Assert.Equal(1f, screen.controller.BtnYes.transform.localScale.x, 3);
            // A lost second night still moves the story on (its level continues on lose).
            Assert.Equal(2, PlayerDataManager.Instance.levelID);

            // The offer: the video panel with a power-up, not the purchase panel.
            Assert.True(screen.controller.PowerUpVideo.activeSelf);
            Assert.False(screen.controller.PowerUpAdvertise.activeSelf);
            PowerUp offered = GameController.Instance.Configuration.PowerUps
                .Single(p => LanguageManager.Get("POWERUP_" + p.ID) == screen.controller.PowerUpVideoLabel.text);
            // Counts copies, because the owned list can hold the same ID more than once.
            int owned = PlayerDataManager.Instance.AvailablePowerUpsIds.Count(id => id == offered.ID);

            screen.controller.OpenVideo();
            FrameLoop.Run(0.5f);

            // Exactly one ad was shown, and it was from the reward zone.
            Assert.Equal(new[] { GameController.Instance.Configuration.RewardPromoVideoZone }, Advertisement.Shown.ToArray());
            Assert.False(screen.controller.PowerUpVideo.activeSelf);
            Assert.Equal(owned + 1, PlayerDataManager.Instance.AvailablePowerUpsIds.Count(id => id == offered.ID));
            Assert.Equal(PlayerDataManager.Instance.Money, moneyBefore);
            Assert.Equal(LanguageManager.Get("NOTIFICATION_RECEIVEPOWERUP", screen.controller.PowerUpVideoLabel.text),
                screen.controller.canvas.GetComponentInChildren<notificationAlert>().label.text);

            screen.controller.PlayAgain();
            NightScenes.WaitFor(InterfaceControllerManager.scene_MainMenu);
            GameHost.AssertNoErrors();
        }

        [Theory]
        [InlineData(0, 1, 0)]
        [InlineData(99, 2, 1)]
        public void LostNightWithAPizzaSold_KeepsHalfItsXP_NoMoney_LevelUpWhenItReaches(int xpBefore, int nivel, int cookingPoints)
        {
            NightScenes scenes = NightScenes.Launch(host);
            NightScenes.AdvanceToNight(1);
            PlayerDataManager player = PlayerDataManager.Instance;
            player.SaveRakingScore(0, xpBefore);
            int money = player.Money, xp = player.XP;
            scenes.StartNight();
            scenes.Night.tutorial.CallBackResourceInfo();
            FrameLoop.Run(1f);
            // One pizza sold gives the night some XP and money. The night is still lost later,
            // because no other order is served.
            scenes.DropIngredient("Molho");
            scenes.DropIngredient("Queijo");
            scenes.DropIngredient("Tomate");
            scenes.PushToOven();
            FrameLoop.Run(4f);
            int nightXP = GamePlayController.Instance.scoreXP;
            Assert.True(nightXP > 0 && GamePlayController.Instance.scoreMoney > 0);

            // A longer wait, since this night ends only when its full timer runs out.
            NightScenes.WaitFor(InterfaceControllerManager.scene_GameOver, 60f);
            FrameLoop.Run(6f);

            // The cast truncates: for example, 15 night XP with a factor of 0.5 keeps 7. The next
            // check makes sure truncation did not leave nothing.
            int kept = (int)(nightXP * GameController.Instance.Configuration.factorGameOverScoreWin);
            Assert.True(kept > 0);
            Assert.Equal(xp + kept, player.XP);
            Assert.Equal(money, player.Money);
            Slider bar = scenes.Over.controller.LevelBar.progressToNextLevel;
            // The bar shows the player's total XP, not only what this night added.
            Assert.Equal(player.XP, bar.value, 3);
            Assert.Equal(nivel, player.Nivel);
            Assert.Equal(cookingPoints, player.CoockingPoints);
            Assert.Equal(LanguageManager.Get("GAME_LEVELNUM_PREFIX", nivel), scenes.Over.controller.LevelBar.lblNivel.text);
            GameHost.AssertNoErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NoVideoReady_PurchaseOffer_PaysWithCoinsOrShowsTheNoMoneyAlert(bool hasCoins)
        {
            // Set before the launch so no video can be offered and the purchase panel shows
            // instead.
            Advertisement.Ready = false;
            GameOverScreen screen = LoseSecondNightByFullQueue();
            GameOverController c = screen.controller;
            Assert.False(c.PowerUpVideo.activeSelf);
            Assert.True(c.PowerUpAdvertise.activeSelf);
            PowerUp offered = GameController.Instance.Configuration.PowerUps.Single(p => p.Price.ToString() == c.PowerUpAdvertisePrice.text
                && LanguageManager.Get("POWERUP_ADVERTISETITLE", LanguageManager.Get("POWERUP_" + p.ID)) == c.PowerUpAdvertiseTitle.text);
            PlayerDataManager player = PlayerDataManager.Instance;
            // Leaves the player one coin short. With money M and price P, spending M - P + 1
            // leaves P - 1.
            if (!hasCoins) player.SpendMoney(player.Money - offered.Price + 1);
            int money = player.Money;
            int owned = player.AvailablePowerUpsIds.Count(id => id == offered.ID);

            c.BuyPowerUp();
            FrameLoop.Run(1f);
            // Buying asks for confirmation first; the payment or the no-money alert comes only
            // after Yes.
            windowAlertGuest confirm = c.canvas.GetComponentInChildren<windowAlertGuest>();
            Assert.Equal(LanguageManager.Get("GUEST_BILLINGCONFIRM"), confirm.label.text);
            confirm.confirmForm();
            FrameLoop.Run(2f);

            // Null when the coins were enough, since then no alert is made.
            windowAlert noMoney = c.canvas.GetComponentInChildren<windowAlert>();
            if (hasCoins)
            {
                Assert.Null(noMoney);
                Assert.Equal(money - offered.Price, player.Money);
                Assert.Equal(owned + 1, player.AvailablePowerUpsIds.Count(id => id == offered.ID));
                // The screen's money label is refreshed after the payment.
                Assert.Equal(player.Money.ToString(), screen.money.text);
            }
            else
            {
                Assert.Equal(LanguageManager.Get("ERROR_NOTENOUGHTMONEY"), noMoney.label.text);
                Assert.Equal(money, player.Money);
                Assert.Equal(owned, player.AvailablePowerUpsIds.Count(id => id == offered.ID));
            }
            GameHost.AssertNoErrors();
        }

        [Theory]
        [InlineData(ShowResult.Skipped, "NOTIFICATION_VIDEO_NOT_WATCHED")]
        [InlineData(ShowResult.Failed, "NOTIFICATION_FAIL_VIDEO")]
        public void VideoNotFinished_NoPowerUp_PlayerIsTold(ShowResult result, string notification)
        {
            GameController.Instance.Configuration.ChanceToCallPromoVideo = 1f;
            GameOverController c = LoseSecondNightByFullQueue().controller;
            List<string> owned = new List<string>(PlayerDataManager.Instance.AvailablePowerUpsIds);
            // The stub answers the next Show with this result instead of finishing the video.
            Advertisement.NextResult = result;

            c.OpenVideo();
            FrameLoop.Run(0.5f);

            // Compares the whole list, order included, so no power-up was added anywhere.
            Assert.Equal(owned, PlayerDataManager.Instance.AvailablePowerUpsIds);
            Assert.Equal(LanguageManager.Get(notification), c.canvas.GetComponentInChildren<notificationAlert>().label.text);
            GameHost.AssertNoErrors();
        }

        /// <summary>
        /// The second night (its timer left running) with a short queue: the orders of its two
        /// streams do not fit, the night is lost and the game-over screen opens.
        /// </summary>
        GameOverScreen LoseSecondNightByFullQueue()
        {
            NightScenes scenes = NightScenes.Launch(host);
            // Set before the night is built, so the queue is short enough for the night's two
            // order streams to fill it.
            scenes.QueueSlots = 3;
            NightScenes.AdvanceToNight(1);
            scenes.StartNight();
            scenes.Night.tutorial.CallBackResourceInfo();

            // Well under the 45-second timer, so the loss can only come from the full queue, as
            // the message confirms.
            FrameLoop.Run(16f);
            Assert.False(GamePlayController.Instance.IsRunning);
            Assert.Equal(LanguageManager.Get("GAME_FULLQUEUE"), scenes.Night.gameOverMessage.text);
            NightScenes.WaitFor(InterfaceControllerManager.scene_GameOver);
            FrameLoop.Run(3f);
            return scenes.Over;
        }
    }
}
