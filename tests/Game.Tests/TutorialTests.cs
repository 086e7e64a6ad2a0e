/*
 * Plays the tutorial paths of the first story nights, the rush, the cockroach overlay, the start
 * menu overlays and the pause help screen through NightScenes, checking speech text, the hand's
 * last animator state, whether the night runs and whether timers play. Each test launches the
 * night scenes on its own host, which Dispose tears down, then sets the player's progress with
 * AdvanceToNight or mission calls before opening a night or the menu, because which tutorial
 * appears depends on that progress. Time is advanced with FrameLoop calls, and RunUntil bounds
 * each wait with a timeout in seconds and returns whether the condition was met.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 16: the tutorials of the first story nights, the cockroach tutorial, the rush
    /// tutorial, the main menu's overlays and the help screen of the pause menu (scenes from
    /// NightScenes).
    /// </summary>
    public class TutorialTests : IDisposable
    {
        readonly GameHost host = new GameHost();

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void FirstNight_SlidesThenStepByStepPizza_TutorialEndsWithTheFirstPizza()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.StartNight();
            NightObjects night = scenes.Night;
            TutorialController tutorial = night.tutorial;

            // The intro slides, over a paused night.
            Assert.True(night.firstSteps.gameObject.activeSelf);
            Assert.Equal(new[] { true, false, false }, night.firstSteps.slides.Select(s => s.gameObject.activeSelf).ToArray());
            Assert.False(GamePlayController.Instance.IsRunning);
            // Two NextSlide calls move from the first of the three slides to the last; the night
            // stays paused through all of them.
            night.firstSteps.NextSlide();
            night.firstSteps.NextSlide();
            Assert.Equal(new[] { false, false, true }, night.firstSteps.slides.Select(s => s.gameObject.activeSelf).ToArray());

            // The last slide's button: the hand shows each step of the first pizza.
            tutorial.CallBackFirstStepsInfo();
            // One call hides the slides, shows the hand and starts the night, with no frames
            // between it and these asserts.
            Assert.False(night.firstSteps.gameObject.activeSelf);
            Assert.True(tutorial.hand.activeSelf);
            Assert.True(GamePlayController.Instance.IsRunning);
            Animator hand = tutorial.GetComponent<Animator>();
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_01"), tutorial.Speech.text);
            // Speech step and animator state move together: step 01 with Molho, 02 with Queijo, 03
            // with Tomate, 04 with Forno, the oven.
            Assert.Equal("Molho", hand.lastPlayedState);

            // A second of frames runs before the first drop; the later drops and the oven push
            // follow one another with no frames between them.
            FrameLoop.Run(1f);
            scenes.DropIngredient("Molho");
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_02"), tutorial.Speech.text);
            Assert.Equal("Queijo", hand.lastPlayedState);
            scenes.DropIngredient("Queijo");
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_03"), tutorial.Speech.text);
            Assert.Equal("Tomate", hand.lastPlayedState);
            scenes.DropIngredient("Tomate");
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_04"), tutorial.Speech.text);
            Assert.Equal("Forno", hand.lastPlayedState);

            // Into the oven: the tutorial closes and the pizza is sold once baked.
            scenes.PushToOven();
            Assert.False(tutorial.gameObject.activeSelf);
            FrameLoop.Run(4f);
            // GameHost.Errors() is the failure message, so an unsold pizza is reported together
            // with any error logged on the way.
            Assert.True(GamePlayController.Instance.scoreMoney > 0, GameHost.Errors());
            Assert.Equal(1, night.oven.BakedPizzas);

            // The next pizza is made without it.
            scenes.DropIngredient("Molho");
            Assert.False(tutorial.gameObject.activeSelf);
            GameHost.AssertNoErrors();
        }

        /// <summary>
        /// Each row puts pieces in a wrong order and expects the first step still missing in the
        /// order Molho, Queijo, Tomate, Forno. For "Queijo,Molho" sauce and cheese both count, so
        /// step 03 points at Tomate; for "Molho,Queijo,Forno" the pizza lacks tomato and is thrown
        /// away, so the tutorial goes back to step 01 and Molho.
        /// </summary>
        [Theory]
        [InlineData("Tomate,Molho,Queijo", "TUTORIAL_STEP_04", "Forno")]
        [InlineData("Queijo,Molho", "TUTORIAL_STEP_03", "Tomate")]
        [InlineData("Molho,Tomate", "TUTORIAL_STEP_02", "Queijo")]
        [InlineData("Molho,Queijo,Forno", "TUTORIAL_STEP_01", "Molho")]
        public void FirstNightSteps_OutOfOrder_TheHandPointsAtWhatIsStillMissing(string drops, string speech, string state)
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.StartNight();
            TutorialController tutorial = scenes.Night.tutorial;
            tutorial.CallBackFirstStepsInfo();
            FrameLoop.Run(1f);

            // "Forno": the pizza pushed to the oven; a wrong one is thrown away.
            foreach (string ingredient in drops.Split(','))
            {
                if (ingredient == "Forno") scenes.PushToOven();
                else scenes.DropIngredient(ingredient);
            }

            Assert.Equal(LanguageManager.Get(speech), tutorial.Speech.text);
            Assert.Equal(state, tutorial.GetComponent<Animator>().lastPlayedState);
            // In every row the tutorial stays open, unlike the correct oven push, which closes it.
            Assert.True(tutorial.gameObject.activeSelf);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void ThirdNight_ThreeOrdersQueued_PowerUpHint_ClearingTheQueueResumes()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.RealMenu = true;
            // Night indexes count from zero here: 2 is the third night, as in the test name, and 0
            // is a new player's first night.
            NightScenes.AdvanceToNight(2);
            scenes.OpenMainMenu();
            // The power-up window: the player picks its first power-up (not the clear-queue one) and starts.
            windowPowerUp window = scenes.Menu.powerUpWindow;
            scenes.Menu.startNight();
            FrameLoop.Run(1f);
            window.container.GetComponentsInChildren<PowerUpNodeSelect>()[0].Select();
            window.confirmForm();
            // The power-up window's confirm starts the scene load; up to 30 seconds are allowed
            // for the gameplay scene.
            NightScenes.WaitFor(InterfaceControllerManager.scene_GamePlay, 30f);
            TutorialController tutorial = scenes.Night.tutorial;

            // The hint appears once three orders have queued; up to 25 seconds of frames are run
            // for the hand to show, and the night must be paused while it does.
            Assert.True(FrameLoop.RunUntil(() => tutorial.hand.activeSelf, 25f));
            Assert.False(GamePlayController.Instance.IsRunning);
            Assert.Equal(LanguageManager.Get("TUTORIAL_POWERUP"), tutorial.Speech.text);
            Assert.Equal("Powerup", tutorial.GetComponent<Animator>().lastPlayedState);
            Assert.True(tutorial.PowerUpSlot1.IsActive);

            // Using the slot's power-up closes the tutorial and resumes the night in that same
            // call, as no frames run before the asserts.
            tutorial.PowerUpSlot1.ActivatePowerUp();

            Assert.False(tutorial.gameObject.activeSelf);
            Assert.True(GamePlayController.Instance.IsRunning);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void FirstCockroachEver_OverlayPausesTheNight_NextNightsCockroachComesWithoutIt()
        {
            NightScenes scenes = NightScenes.Launch(host);
            // Index 3 is the fourth night, past the story tutorials, so the night runs from the
            // start and the only overlay expected is the cockroach one.
            NightScenes.AdvanceToNight(3);
            scenes.StartNight();
            TutorialController tutorial = scenes.Night.tutorial;
            // No story tutorial from the fourth night on.
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.True(GamePlayController.Instance.IsRunning);

            Assert.True(FrameLoop.RunUntil(() => scenes.Night.cockroaches.CockRoach != null, 25f), GameHost.Errors());
            Assert.True(tutorial.overlayCockRoach.activeSelf);
            Assert.True(tutorial.block.activeSelf);
            Assert.False(GamePlayController.Instance.IsRunning);
            // The player flag is already set while the overlay shows; the next night's cockroach,
            // checked below, comes without the overlay.
            Assert.True(PlayerDataManager.Instance.SawCockRoach);
            // The block stays over the overlay for SecondsToActivate; a tenth of a second more of
            // frames lifts it before ClickOverlay is called.
            FrameLoop.Run(tutorial.SecondsToActivate + 0.1f);
            Assert.False(tutorial.block.activeSelf);

            tutorial.ClickOverlay();
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.True(GamePlayController.Instance.IsRunning);

            // The pause menu's exit (back to the menu the night came from), then the next night.
            GamePlayController.Instance.ExitGame();
            // Leaving the gameplay scene is not enough: the loading flag must also clear before
            // the next StartNight, within 20 seconds.
            Assert.True(FrameLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != InterfaceControllerManager.scene_GamePlay
                && !InterfaceControllerManager.Instance.isLoading, 20f));
            scenes.StartNight();
            Assert.True(FrameLoop.RunUntil(() => scenes.Night.cockroaches.CockRoach != null, 25f), GameHost.Errors());
            // A second cockroach for the same player brings no overlay, and the night keeps
            // running.
            Assert.False(scenes.Night.tutorial.overlayCockRoach.activeSelf);
            Assert.True(GamePlayController.Instance.IsRunning);
            GameHost.AssertNoErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RushTutorialAskedFor_SlidesThenTheHand_OrSkipped_TheTimerStartsAfterIt(bool skip)
        {
            NightScenes scenes = NightScenes.Launch(host);
            // An experienced player: without the tutorial button the rush would have none.
            NightScenes.AdvanceToNight(2);
            // With the tutorial button the intro slides and the skip button show, while both the
            // night and its timer stay stopped.
            scenes.StartRush(tutorialButton: true);

            NightObjects night = scenes.Night;
            TutorialController tutorial = night.tutorial;
            PizzaRushController rush = GamePlayController.Instance.RushController;
            NightTimer timer = GamePlayController.Instance.nightTimer;
            Assert.True(night.firstSteps.gameObject.activeSelf, GameHost.Errors());
            Assert.True(rush.SkipButton.gameObject.activeSelf);
            // The night and the rush timer are both held until the tutorial is skipped or its
            // pizza is baked.
            Assert.False(GamePlayController.Instance.IsRunning);
            Assert.False(timer.IsPlaying);

            if (skip)
            {
                tutorial.SkipTutorial();
            }
            else
            {
                // In the rush, the resource slides come between the intro and the hand.
                tutorial.CallBackFirstStepsInfo();
                Assert.True(night.resources.gameObject.activeSelf);
                // Closed within half a second of opening.
                FrameLoop.Run(0.2f);
                night.resources.NextSlide();
                tutorial.CallBackResourceInfo();
                Assert.True(tutorial.hand.activeSelf);
                // The hand showing does not start the timer; it waits for the tutorial pizza.
                Assert.False(timer.IsPlaying);

                FrameLoop.Run(1f);
                scenes.DropIngredient("Molho");
                scenes.DropIngredient("Queijo");
                scenes.DropIngredient("Tomate");
                scenes.PushToOven();
                Assert.False(tutorial.gameObject.activeSelf);
                // Frames for the oven's cooking time plus half a second let the tutorial pizza
                // finish before the shared asserts below.
                FrameLoop.Run(night.oven.DurationToCook + 0.5f);
            }

            // Both rows end here alike: the skip button hidden, the night running and the timer
            // playing.
            Assert.False(rush.SkipButton.gameObject.activeSelf);
            Assert.True(GamePlayController.Instance.IsRunning);
            Assert.True(timer.IsPlaying);

            // Back to the start menu: its rush button gives this player no tutorial.
            GamePlayController.Instance.ExitGame();
            // Exiting a rush leads to the rush game over scene, whose Cancel returns to the start
            // menu.
            NightScenes.WaitFor(InterfaceControllerManager.scene_GameOverRush);
            scenes.Lobby.Cancel();
            NightScenes.WaitFor(InterfaceControllerManager.scene_StartMenu);
            // Starting the rush again from the menu, after either row, shows this player no intro
            // slides.
            scenes.StartRush();
            Assert.False(scenes.Night.firstSteps.gameObject.activeSelf);
            GameHost.AssertNoErrors();
        }

        /// <summary>
        /// A new player at index 0 gets the intro slides with the timer stopped; at index 2 there
        /// are no slides and the timer plays at once.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(2, false)]
        public void RushFromItsButton_TutorialOnlyForANewPlayer(int levelID, bool tutorial)
        {
            NightScenes scenes = NightScenes.Launch(host);
            NightScenes.AdvanceToNight(levelID);

            scenes.StartRush(tutorialButton: false);

            Assert.Equal(tutorial, scenes.Night.firstSteps.gameObject.activeSelf);
            Assert.False(GamePlayController.Instance.RushController.SkipButton.gameObject.activeSelf);
            Assert.Equal(!tutorial, GamePlayController.Instance.nightTimer.IsPlaying);
            // Without it, the first level's new ingredients are shown, then the night goes on.
            FrameLoop.Run(5f);
            Assert.Equal(!tutorial, GamePlayController.Instance.IsRunning);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void ThirdNightsMenu_WithoutBasil_OverlayLiftsTheIngredientsButton()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.RealMenu = true;
            NightScenes.AdvanceToNight(2);

            scenes.OpenMainMenu();

            OverlayTutorial overlay = scenes.Menu.canvas.GetComponentInChildren<OverlayTutorial>();
            // Full alpha means the overlay has finished fading in and covers the menu.
            Assert.Equal(1f, overlay.GetComponent<CanvasGroup>().alpha);
            // The button sits on the canvas above the overlay, so only it can be pressed.
            Assert.Same(scenes.Menu.canvas.transform, scenes.Menu.GetResourcesButton.transform.parent);
            // In a Unity canvas later siblings draw over earlier ones, so a higher sibling index
            // puts the button above the overlay.
            Assert.True(scenes.Menu.GetResourcesButton.transform.GetSiblingIndex() > overlay.transform.GetSiblingIndex());
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void SecondMissionsThirdNight_BuyCoinsOverlayOnce_NotAfterARelaunch()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.RealMenu = true;
            GameConfiguration conf = GameController.Instance.Configuration;
            PlayerDataManager player = PlayerDataManager.Instance;
            // These calls finish the first mission at index 4, move into the second mission and on
            // two levels, which the test name calls that mission's third night.
            NightScenes.AdvanceToNight(4);
            player.GetNextMission(conf);
            player.UnlockNextMission(conf);
            player.ContinueToNextLevel();
            player.ContinueToNextLevel();

            scenes.OpenMainMenu();

            OverlayTutorial overlay = scenes.Menu.canvas.GetComponentInChildren<OverlayTutorial>();
            Assert.Equal(LanguageManager.Get("TUTORIAL_BUY_COINS"), overlay.textMessage.text);
            Assert.Same(scenes.Menu.canvas.transform, scenes.Menu.MoreCoins.transform.parent);
            // The flag is set as the overlay opens; after the quit and relaunch the menu is
            // expected to show no overlay at all.
            Assert.True(player.HasShownBuyCoinTutorial);

            host.Quit();
            // Relaunch starts the game again on the same host after the quit, so the player's
            // saved progress is read back.
            scenes.Relaunch(host);
            scenes.OpenMainMenu();
            Assert.Null(scenes.Menu.canvas.GetComponentInChildren<OverlayTutorial>());
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void SecondMissionsSecondNight_TipOverlay_ClosedByPressingTheMoneyBag()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.RealMenu = true;
            PlayerDataManager player = PlayerDataManager.Instance;
            NightScenes.AdvanceToNight(4);
            player.GetNextMission(GameController.Instance.Configuration);
            player.UnlockNextMission(GameController.Instance.Configuration);
            player.ContinueToNextLevel();
            scenes.OpenMainMenu();
            Assert.Equal(LanguageManager.Get("TUTORIAL_TIP"), scenes.Menu.canvas.GetComponentInChildren<OverlayTutorial>().textMessage.text);
            int money = player.Money;

            // One frame after the money bag is pressed the tip overlay is gone and the money has
            // risen.
            MenuScenes.PressMoneyBag(scenes.Menu.Pizzaria);
            FrameLoop.Step();
            Assert.Null(scenes.Menu.canvas.GetComponentInChildren<OverlayTutorial>());
            Assert.True(player.Money > money);
            GameHost.AssertNoErrors();
        }

        /// <summary>The app to the background mid-night: the options with the help screen, the night and its music paused until OK.</summary>
        [Fact]
        public void AppLeftDuringANight_OptionsWithTheHelpScreen_NightPausedUntilTheyClose()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.ActiveTutorial = false;
            NightScenes.AdvanceToNight(1);
            scenes.StartNight();
            GamePlayController game = GamePlayController.Instance;
            MusicPlayer mixer = GameController.Instance.Mixer;
            // One pizza of the current order goes into the oven, so something is baking when the
            // app is paused.
            scenes.MakePizza(scenes.Night.queue.CurrentRecipe);
            scenes.PushToOven();
            // The timer's fill is kept to show that it does not move while the options are open.
            float clock = game.nightTimer.SpriteOverlay.fillAmount;

            // Pause(true) sends the app to the background; a single frame is enough for the
            // options popup to open.
            FrameLoop.Pause(true);
            FrameLoop.Step();

            Assert.False(game.IsRunning);
            Assert.Same(mixer.PausedMixer, mixer.MasterMixer.currentSnapshot);
            popupOptions options = Assert.Single(game.canvas.GetComponentsInChildren<popupOptions>());
            HelpScreenController help = options.GetComponentInChildren<HelpScreenController>();
            // The help screen's fades start hidden and come in one after another: at 1.6 seconds
            // the first is at full alpha and the second still at zero, and after 4.6 seconds in
            // all both are.
            Assert.All(help.Fades, f => Assert.Equal(0f, f.CanvasGroup.alpha));
            FrameLoop.Run(1.6f);
            Assert.Equal(new[] { 1f, 0f }, help.Fades.Select(f => f.CanvasGroup.alpha).ToArray());
            FrameLoop.Run(3f);
            Assert.All(help.Fades, f => Assert.Equal(1f, f.CanvasGroup.alpha));
            // After 4.6 seconds paused the timer fill is unchanged and no money has come in, so
            // neither the night nor the oven advanced.
            Assert.Equal(clock, game.nightTimer.SpriteOverlay.fillAmount);
            Assert.Equal(0, game.scoreMoney);

            // OK closes the options; the night goes on and the pizza finishes baking.
            options.confirmForm();
            FrameLoop.Run(3.5f);
            // Unity's == null is true for a destroyed object, so this checks that the popup was
            // destroyed and not just hidden.
            Assert.True(options == null);
            Assert.True(game.IsRunning);
            Assert.Same(mixer.UnpausedMixer, mixer.MasterMixer.currentSnapshot);
            Assert.True(game.nightTimer.SpriteOverlay.fillAmount > clock);
            // Four is the money from the single pizza that was baking when the app paused, sold
            // once the night resumed.
            Assert.Equal(4, game.scoreMoney);
            GameHost.AssertNoErrors();
        }
    }
}
