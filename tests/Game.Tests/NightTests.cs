using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 6: playing a night in the "main" scene and the won path through the end-night screen.
    /// The scenes are built by NightScene as the editor scenes would hold them.
    /// </summary>
    public class NightTests : IDisposable
    {
        readonly GameHost host;

        public NightTests()
        {
            host = new GameHost();
            FrameLoop.Reset(InterfaceControllerManager.scene_MainMenu);
            SceneManager.sceneBuilder = NightScene.Build;
            GameObject canvas = NightScene.UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
            GameController.SetUp(canvas);
        }

        public void Dispose() { host.Dispose(); }

        static GamePlayController Game { get { return GamePlayController.Instance; } }
        static PlayerDataManager Player { get { return PlayerDataManager.Instance; } }

        [Fact]
        public void FirstNight_BuildBakeAndDeliverEveryOrder_NightWonAndPaid()
        {
            int money = Player.Money;
            NightScene.StartNightFromMenu();

            // The first order of Level_1 is on top and its recipe is shown.
            QueueController queue = Game.pizzaStreamController.queue;
            Assert.Equal("Tomate", queue.CurrentRecipe.ID);
            Assert.Equal("4", Game.recipeController.PizzaProfit.text);
            Assert.Equal(new[] { "Molho", "Queijo", "Tomate" },
                Game.recipeController.Slots.Where(s => s.activeSelf).Select(s => s.GetComponent<SlotRecipeController>().CurrentIngredient.Name).ToArray());

            int delivered = 0;
            while (Game.IsRunning && queue.CurrentRecipe != null)
            {
                NightScene.Build(queue.CurrentRecipe);
                Assert.Equal(OvenController.PizzaCheck.ValidPizza, NightScene.PushToOven());
                delivered++;
                // Baked in the oven's 3 s, the pizza is sold.
                FrameLoop.Run(3.5f);
                Assert.Equal(4 * delivered, Game.scoreMoney);
                Assert.Equal(10 * delivered, Game.scoreXP);
            }
            Assert.Equal(3, delivered);
            Assert.Equal("12", Game.levelPerformance.TextScoreMoney.GetComponent<Text>().text);
            Assert.Equal("30", Game.levelPerformance.TextScoreXP.GetComponent<Text>().text);

            // The night is won: the end-night screen shows the result.
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_EndNight, 10f), GameHost.Errors());
            EndNightScreenController screen = NightScene.EndNight;
            FrameLoop.Run(4f);
            Assert.Equal("Night 1 complete!", screen.lbl_title.text);
            Assert.Equal("12", screen.lbl_money.GetComponent<Text>().text);
            Assert.Equal(30f, screen.LevelBar.progressToNextLevel.value);
            Assert.Equal(100f, screen.LevelBar.progressToNextLevel.maxValue);
            Assert.True(screen.btn.GetComponent<Button>().interactable);
            Assert.True(GamePlayController.Instance == null);

            // Paid and kept: money and XP, the next night set.
            Assert.Equal(money + 12, Player.Money);
            Assert.Equal(30, Player.XP);
            Assert.Equal(1, Player.levelID);
            Assert.Equal(3, Player.BakedPizzas);

            screen.goToNextNight();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_MainMenu
                && !InterfaceControllerManager.Instance.isLoading, 10f));

            // The next night is the mission's second level, with its clock running.
            NightScene.StartNightFromMenu();
            Assert.Same(Player.Mission.RequiredLevels[1], Game.currentLevel);
            Assert.True(Game.nightTimer.IsPlaying);
            Assert.Equal("Tomate", Game.pizzaStreamController.queue.CurrentRecipe.ID);
            Assert.Equal(0, Game.scoreMoney);
            Assert.Equal(money + 12, Player.Money);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void LeavingTheNight_FromTheOptions_BackToTheMenu_NothingPaid()
        {
            int money = Player.Money;
            NightScene.StartNight();
            NightScene.Serve(Game.pizzaStreamController.queue.CurrentRecipe);

            Game.ExitGame();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_MainMenu
                && !InterfaceControllerManager.Instance.isLoading, 10f));
            Assert.Equal(money, Player.Money);
            Assert.Equal(0, Player.XP);
            Assert.Equal(0, Player.levelID);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void MissingIngredient_WrongPizza_OrderStays_ComboLost()
        {
            NightScene.StartNight();
            QueueController queue = Game.pizzaStreamController.queue;
            NightScene.Drop("Molho");
            NightScene.Drop("Queijo");
            Assert.False(Game.bonusBar.BonusMissSounds.Source.isPlaying);

            Assert.Equal(OvenController.PizzaCheck.WrongPizza, NightScene.PushToOven());
            Assert.True(Game.bonusBar.BonusMissSounds.Source.isPlaying);

            Assert.Equal("Tomate", queue.CurrentRecipe.ID);
            Assert.Equal(0, queue.PizzaOutCount);
            Assert.Empty(Game.ovenController.pizza.ListOfIngredients);
            Assert.True(Game.ovenController.IsEmpty());
            Assert.All(Game.recipeController.Slots, s => Assert.False(s.GetComponent<SlotRecipeController>().isChecked));
            Assert.Equal(0, Game.scoreMoney);

            // The wrong-pizza animation ends; the same order is then built right.
            Game.ovenController.pizza.callBackAnimateWrongPizza();
            NightScene.Build(queue.CurrentRecipe);
            Assert.Equal(OvenController.PizzaCheck.ValidPizza, NightScene.PushToOven());
            FrameLoop.Run(3.5f);
            Assert.Equal(4, Game.scoreMoney);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void ExtraIngredient_IsCharged_OnTheOrdersProfit()
        {
            GameConfiguration config = GameController.Instance.Configuration;
            Player.EnableIngredients(config.Pizzas.FindIngredient("Manjericao"), config);
            NightScene.StartNight();

            NightScene.Build(Game.pizzaStreamController.queue.CurrentRecipe);
            NightScene.Drop("Manjericao");
            Assert.Equal("2", Game.recipeController.PizzaProfit.text);
            Assert.Equal("-2", Game.recipeController.MoneyLossText.text);

            Assert.Equal(OvenController.PizzaCheck.ValidPizza, NightScene.PushToOven());
            FrameLoop.Run(3.5f);
            Assert.Equal(2, Game.scoreMoney);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void DoubleMoneyInUse_PaysDouble_UntilItEnds_UsedOneSpentUnusedKept()
        {
            GameConfiguration config = GameController.Instance.Configuration;
            PowerUp doubleMoney = config.PowerUps.First(p => p.ID == "DoubleMoney");
            PowerUp slowTime = config.PowerUps.First(p => p.ID == "SlowTime");
            GameController.Instance.winPowerUp(doubleMoney);
            NightScene.StartNight(doubleMoney, slowTime);
            PowerUpSlot slot = Game.powerUpController.Slots[0];
            Assert.Equal(1f, slot.GetComponent<CanvasGroup>().alpha);
            Assert.Same(doubleMoney.SpritePowerUp, slot.ImageBackground.sprite);

            slot.ActivatePowerUp();
            Assert.Equal(2, Game.FactorMoney);
            QueueController queue = Game.pizzaStreamController.queue;
            NightScene.Build(queue.CurrentRecipe);
            NightScene.PushToOven();
            FrameLoop.Run(3.5f);
            Assert.Equal(8, Game.scoreMoney);
            Assert.Equal("4", Game.levelPerformance.MoneyBonus.text);

            // After its 15 s the power-up ends and its slot empties; pizzas pay the plain price.
            FrameLoop.Run(12f);
            Assert.Equal(1, Game.FactorMoney);
            Assert.True(slot.IsEmpty);
            NightScene.PlayNight();

            Assert.Equal(8 + 4 + 4, Player.MoneyMission);
            Assert.Equal(1, Player.AvailablePowerUpsIds.Count(id => id == "SlowTime"));
            Assert.DoesNotContain("DoubleMoney", Player.AvailablePowerUpsIds);
            Assert.Equal(1, Player.PowerUpUsages["DoubleMoney"]);
            Assert.Empty(FrameLoop.Exceptions);
        }

        /// <summary>
        /// A level up pays the level's cooking point; once the player holds enough points for every
        /// locked ingredient, it pays coins instead.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0, "You won 1 cooking point!")]
        [InlineData(15, 15, 1000, "You won 1000 coins!")]
        public void XPOverTheLevelsNeed_EndNightScreen_LevelsUpAndPaysTheReward(int pointsBefore, int pointsAfter, int coins, string message)
        {
            Player._SetXP(90);
            Player.EarnCoockingPoints(pointsBefore);
            int money = Player.Money;
            NightScene.StartNight();
            NightScene.PlayNight();

            EndNightScreenController screen = NightScene.EndNight;
            Assert.Equal(2, Player.Nivel);
            Assert.Equal(pointsAfter, Player.CoockingPoints);
            Assert.Equal(money + 12 + coins, Player.Money);
            Assert.Equal(120, Player.XP);
            Assert.Equal("Level 2", screen.LevelBar.lblNivel.text);
            Assert.Equal(120f, screen.LevelBar.progressToNextLevel.value);
            Assert.Equal(300f, screen.LevelBar.progressToNextLevel.maxValue);
            notificationAlert alert = Assert.Single(screen.canvas.GetComponentsInChildren<notificationAlert>());
            Assert.Equal(message, alert.label.text);
            Assert.True(screen.btn.GetComponent<Button>().interactable);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void TimedNight_FinishedEarly_TimeLeftPaysBonusXP()
        {
            Player.ContinueToNextLevel();
            NightScene.StartNight();
            Assert.Equal(45f, Game.currentLevel.TotalDuration);

            QueueController queue = Game.pizzaStreamController.queue;
            int delivered = 0;
            while (Game.IsRunning && queue.CurrentRecipe != null) { NightScene.Serve(queue.CurrentRecipe); delivered++; }
            float left = 1 - Game.nightTimer.SpriteOverlay.fillAmount;
            int bonus = (int)(left * GameController.Instance.Configuration.BonusTimeMaxValue);
            Assert.True(bonus > 0, "time left " + left);
            Assert.Equal(10 * delivered, Game.scoreXP);

            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_EndNight, 10f), GameHost.Errors());
            Assert.Equal(10 * delivered + bonus, Player.XP);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void TimedNight_24SecondsLeft_HurryUp_UntilTheNightEnds()
        {
            Player.ContinueToNextLevel();
            NightScene.StartNight();
            HurryUpController hurry = Game.nightTimer.HurryUpEffect;
            FrameLoop.Run(19f);
            Assert.False(hurry.GetComponent<Image>().enabled);

            FrameLoop.Run(3f);
            Assert.True(hurry.GetComponent<Image>().enabled);
            Assert.Equal("HurryUp", hurry.GetComponent<Animator>().lastPlayedState);
            Assert.Contains(GameController.Instance.Mixer.GetComponentsInChildren<AudioSource>(), a => a.clip == hurry.HurryUpMusic && a.isPlaying);

            QueueController queue = Game.pizzaStreamController.queue;
            while (Game.IsRunning && queue.CurrentRecipe != null) NightScene.Serve(queue.CurrentRecipe);
            Assert.False(hurry.GetComponent<Image>().enabled);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_EndNight, 10f), GameHost.Errors());
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void Cockroach_TappedByThePlayer_Dies_ScoresAndIsCounted()
        {
            UnityEngine.Random.InitState(6);
            Player.PlayerSawCockRoach();
            for (int i = 0; i < 3; i++) Player.ContinueToNextLevel();
            NightScene.StartNight();
            CockRoachController roaches = Game.cockroachController;
            Assert.Null(roaches.CockRoach);

            // Orders are served while the cockroach walks in; the player taps it at once.
            QueueController queue = Game.pizzaStreamController.queue;
            int delivered = 0, xpBefore = 0;
            GameObject seen = null;
            bool killed = false;
            while (Game.IsRunning && queue.CurrentRecipe != null)
            {
                NightScene.Serve(queue.CurrentRecipe, () => seen == null && roaches.CockRoach != null);
                if (seen == null && roaches.CockRoach != null)
                {
                    seen = roaches.CockRoach;
                    Assert.True(seen.activeInHierarchy);
                    Assert.Same(roaches.transform, seen.transform.parent);
                    FrameLoop.RunUntil(() => Game.ovenController.IsEmpty(), 5f);
                    xpBefore = Game.scoreXP;
                    seen.GetComponent<CockRoach>().KillCockRoach();
                    Assert.Equal(xpBefore + 100, Game.scoreXP);
                    FrameLoop.Run(0.5f);
                    Assert.True(seen == null);
                    Assert.Null(roaches.CockRoach);
                    killed = true;
                }
                delivered++;
            }
            Assert.True(killed);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_EndNight, 10f), GameHost.Errors());
            Assert.Equal(1, Player.CockRoach);
            Assert.True(Player.XP >= 100 + 10 * delivered);
            Assert.Empty(FrameLoop.Exceptions);
        }

        /// <summary>Each power-up, tapped in its slot during the first order of a night, does what its description says.</summary>
        [Theory]
        [InlineData("SlowTime")]
        [InlineData("DoubleXP")]
        [InlineData("ClearQueue")]
        [InlineData("FrozenPizza")]
        [InlineData("HotBonus")]
        [InlineData("LightRecipe")]
        [InlineData("InstantBurn")]
        public void PowerUpInUse_DoesWhatItSays(string id)
        {
            GameConfiguration config = GameController.Instance.Configuration;
            PowerUp power = config.PowerUps.First(p => p.ID == id);
            GameController.Instance.winPowerUp(power);
            if (id == "SlowTime") Player.ContinueToNextLevel(); // a night with the clock shown
            NightScene.StartNight(power);
            QueueController queue = Game.pizzaStreamController.queue;
            PizzaController pizza = Game.ovenController.pizza;
            PowerUpSlot slot = Game.powerUpController.Slots[0];
            if (id == "ClearQueue") NightScene.Serve(queue.CurrentRecipe); // the second stream's two orders come in

            float fillBefore = Game.nightTimer.SpriteOverlay.fillAmount;
            slot.ActivatePowerUp();
            FrameLoop.Step();

            switch (id)
            {
                case "SlowTime":
                    // The night clock runs 1.5x slower: 5 s use 5 / (1.5 x 45) of it.
                    Assert.Same(Game.nightTimer.FroozenBase, Game.nightTimer.GetComponent<Image>().sprite);
                    FrameLoop.Run(5f);
                    Assert.Equal(5f / 67.5f, Game.nightTimer.SpriteOverlay.fillAmount - fillBefore, 2);
                    break;
                case "DoubleXP":
                    Assert.Equal("2X", Game.bonusBar.BonusValueText.text);
                    NightScene.Serve(queue.CurrentRecipe);
                    Assert.Equal(20, Game.scoreXP);
                    break;
                case "ClearQueue":
                    // One of the two waiting orders burns; one more pizza ends the night.
                    QueueMarker burnt = Assert.Single(queue.Slots, m => m.GetComponent<Animator>().lastPlayedState == "AnimaCleanOrders");
                    burnt.CallBackBurn();
                    NightScene.Serve(queue.CurrentRecipe);
                    Assert.Null(queue.CurrentRecipe);
                    Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_EndNight, 10f));
                    Assert.Equal(2, Player.BakedPizzas);
                    break;
                case "FrozenPizza":
                    FrameLoop.Run(1f);
                    Assert.Equal(new[] { "Molho", "Queijo", "Tomate" }, pizza.ListOfIngredients.Select(i => i.Name).ToArray());
                    Assert.True(slot.IsEmpty);
                    Assert.Equal(OvenController.PizzaCheck.ValidPizza, NightScene.PushToOven());
                    break;
                case "HotBonus":
                    Assert.Equal("5X", Game.bonusBar.BonusValueText.text);
                    NightScene.Serve(queue.CurrentRecipe);
                    Assert.Equal(50, Game.scoreXP);
                    break;
                case "LightRecipe":
                    IngredientController closet = Game.ingredientController;
                    Material light = closet.Sauce.GetComponent<Image>().material;
                    Assert.NotEqual("Default UI Material", light.name);
                    NightScene.Drop("Molho");
                    Assert.Equal("Default UI Material", closet.Sauce.GetComponent<Image>().material.name);
                    Assert.Same(light, closet.Cheese.GetComponent<Image>().material);
                    break;
                case "InstantBurn":
                    NightScene.Build(queue.CurrentRecipe);
                    Assert.Equal(OvenController.PizzaCheck.ValidPizza, NightScene.PushToOven());
                    Assert.Equal(4, Game.scoreMoney);
                    Assert.True(Game.ovenController.timers.All(t => !t.IsBusy));
                    break;
            }
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void FromTheFourthNight_EndNightScreen_ShowsTheMissionPanel()
        {
            Player.ContinueToNextLevel();
            Player.ContinueToNextLevel();
            NightScene.StartNight();
            NightScene.PlayNight();

            EndNightScreenController screen = NightScene.EndNight;
            Assert.Equal(3, Player.levelID);
            Assert.True(screen.missions.activeSelf);
            MissionController panel = screen.missions.GetComponent<MissionController>();
            Assert.Equal("500", panel.Money.text);
            ObjetiveDisplay[] objectives = screen.missions.GetComponentsInChildren<ObjetiveDisplay>();
            Assert.Equal(Player.Mission.Objectives.Select(o => o.GetLabelText(false)), objectives.Select(o => o.label.text));
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void CockroachOnTheCounter_StealsTheDroppedIngredient_AndRunsOff()
        {
            UnityEngine.Random.InitState(6);
            Player.PlayerSawCockRoach();
            for (int i = 0; i < 3; i++) Player.ContinueToNextLevel();
            NightScene.StartNight();
            CockRoachController roaches = Game.cockroachController;
            Assert.True(FrameLoop.RunUntil(() => roaches.CockRoach != null, 25f));
            CockRoach roach = roaches.CockRoach.GetComponent<CockRoach>();

            // Its first walk over the counter steals nothing; from its next walk on it does.
            Assert.True(FrameLoop.RunUntil(() => roach.WalkSoundEffect.isPlaying, 5f));
            NightScene.Drop("Molho");

            Assert.Empty(Game.ovenController.pizza.ListOfIngredients);
            Assert.True(roach.icon.activeSelf);
            Assert.Same(GameController.Instance.Configuration.Pizzas.FindIngredient("Molho").MenuIcon, roach.icon.GetComponent<Image>().sprite);
            Assert.True(roach.RunSoundEffect.isPlaying);
            FrameLoop.Run(2.5f);
            Assert.False(roach.icon.activeSelf);

            // Once it has left, the ingredient lands on the pizza.
            NightScene.Drop("Molho");
            Assert.Equal("Molho", Assert.Single(Game.ovenController.pizza.ListOfIngredients).Name);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void SevenOrdersWaiting_QueueHurriesUp_MarkersBlink_UntilFewerWait()
        {
            UnityEngine.Random.InitState(3);
            Player.PlayerSawCockRoach();
            for (int i = 0; i < 4; i++) Player.ContinueToNextLevel();
            NightScene.StartNight();
            QueueController queue = Game.pizzaStreamController.queue;
            int waiting = 0;
            queue.OnEnqueueOrder += n => waiting = n;

            Assert.True(FrameLoop.RunUntil(() => waiting >= queue.HurryUpNumber, 40f), "orders " + waiting);
            FrameLoop.Run(0.25f);
            Assert.True(Game.IsRunning);
            QueueMarker[] used = queue.Slots.Where(m => m.GetComponent<CanvasGroup>().alpha == 1).ToArray();
            Assert.Equal(waiting, used.Length);
            Assert.All(used, m => Assert.NotEqual(m.DefaultColor, m.GetComponent<Image>().color));
            Assert.True(queue.HurryUp.GetComponent<Image>().enabled);

            // Served down to six waiting orders, the blinking stops.
            for (int served = waiting; served >= queue.HurryUpNumber; served--)
            {
                Assert.All(queue.Slots.Where(m => m.GetComponent<CanvasGroup>().alpha == 1), m => Assert.NotEqual(m.DefaultColor, m.GetComponent<Image>().color));
                if (Game.cockroachController.CockRoach != null) Game.cockroachController.CockRoach.GetComponent<CockRoach>().KillCockRoach();
                NightScene.Serve(queue.CurrentRecipe);
            }
            Assert.All(queue.Slots, m => Assert.Equal(m.DefaultColor, m.GetComponent<Image>().color));
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void AppToTheBackground_NightPausesUnderTheOptions_UntilTheyClose()
        {
            Player.ContinueToNextLevel();
            NightScene.StartNight();
            QueueController queue = Game.pizzaStreamController.queue;
            NightScene.Build(queue.CurrentRecipe);
            NightScene.PushToOven();
            float clock = Game.nightTimer.SpriteOverlay.fillAmount;

            FrameLoop.Pause(true);
            FrameLoop.Pause(false);
            popupOptions options = Assert.Single(Game.canvas.GetComponentsInChildren<popupOptions>());
            Assert.NotNull(options.GetComponentInChildren<HelpScreenController>());
            Assert.False(Game.IsRunning);
            FrameLoop.Run(5f);
            Assert.Equal(clock, Game.nightTimer.SpriteOverlay.fillAmount);
            Assert.Equal(0, Game.scoreMoney);

            // OK closes the options; the night goes on and the pizza finishes baking.
            options.confirmForm();
            FrameLoop.Run(3.5f);
            Assert.True(Game.IsRunning);
            Assert.True(Game.nightTimer.SpriteOverlay.fillAmount > clock);
            Assert.Equal(4, Game.scoreMoney);
            Assert.True(options == null);
            Assert.Empty(FrameLoop.Exceptions);
        }
    }

    /// <summary>
    /// The "main" and "EndNightScreen" scenes as the editor holds them, and the player's hands
    /// (ingredient taps and flicks, the pizza swipe into the oven).
    /// </summary>
    static class NightScene
    {
        /// <summary>The end-night screen last built.</summary>
        public static EndNightScreenController EndNight;

        public static void Build(string scene)
        {
            if (scene == InterfaceControllerManager.scene_GamePlay) BuildNight();
            else if (scene == InterfaceControllerManager.scene_EndNight) BuildEndNight();
            // The main menu's own objects are job 4's; its controller's Awake sets the scene up.
            else if (scene == InterfaceControllerManager.scene_MainMenu) GameController.SetUp(UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster)));
        }

        /// <summary>The main menu's start button (levels 0 and 1 skip the power-up window), then frames until the night runs.</summary>
        public static void StartNightFromMenu()
        {
            GameObject go = new GameObject("MainMenu");
            go.SetActive(false);
            MainMenuController menu = go.AddComponent<MainMenuController>();
            menu.Logo = Logo();
            FrameLoop.Run(0.5f);
            menu.startNight();
            Assert.True(FrameLoop.RunUntil(() => GamePlayController.Instance != null && GamePlayController.Instance.IsRunning
                && !InterfaceControllerManager.Instance.isLoading, 30f), GameHost.Errors());
            FrameLoop.Run(0.5f);
        }

        /// <summary>The power-up window's confirm: the night loads with these power-ups, then frames until it runs.</summary>
        public static void StartNight(params PowerUp[] powerUps)
        {
            PlayerDataManager.Instance.SetLevel(GameController.Instance.Configuration);
            LogoAnimation logo = Logo();
            FrameLoop.Run(0.5f);
            InterfaceControllerManager.Instance.loadlevel(InterfaceControllerManager.scene_GamePlay, logo, powerUps.ToList());
            Assert.True(FrameLoop.RunUntil(() => GamePlayController.Instance != null && GamePlayController.Instance.IsRunning
                && !InterfaceControllerManager.Instance.isLoading, 30f), GameHost.Errors());
            FrameLoop.Run(0.5f);
        }

        /// <summary>Every order built, baked and sold; then frames until the end-night screen has shown the result.</summary>
        public static void PlayNight()
        {
            QueueController queue = GamePlayController.Instance.pizzaStreamController.queue;
            while (GamePlayController.Instance.IsRunning && queue.CurrentRecipe != null)
                Serve(queue.CurrentRecipe);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_EndNight, 10f), GameHost.Errors());
            FrameLoop.Run(6f);
        }

        /// <summary>One order built, pushed into the oven and baked (frames until the oven is empty).</summary>
        public static void Serve(Recipe recipe, Func<bool> stopEarly = null)
        {
            OvenController oven = GamePlayController.Instance.ovenController;
            Build(recipe);
            Assert.Equal(OvenController.PizzaCheck.ValidPizza, PushToOven());
            FrameLoop.RunUntil(() => oven == null || oven.IsEmpty() || stopEarly != null && stopEarly(), 5f);
        }

        // ---- the player's hands ----------------------------------------------------------------

        static Vector2 ScreenCentre { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

        /// <summary>Each ingredient of the recipe: tap its slot in the closet and flick it onto the pizza.</summary>
        public static void Build(Recipe recipe)
        {
            foreach (string name in recipe.IngredientsName) Drop(name);
        }

        public static void Drop(string ingredientName)
        {
            IngredientController closet = GamePlayController.Instance.ingredientController;
            IngredientSlot slot = new[] { closet.Sauce, closet.Cheese }.Concat(closet.Slots)
                .First(s => s.gameObject.activeSelf && s.CurrentIngredient != null && s.CurrentIngredient.Name == ingredientName);
            slot.SelectIngredient();
            Input.SetTouches(new Vector2(ScreenCentre.x, 100));
            FrameLoop.Step();
            Input.SetTouches(ScreenCentre);
            FrameLoop.Step();
            Input.SetTouches();
            FrameLoop.Step();
        }

        /// <summary>Swipe the pizza up into the oven; returns the oven's answer as the player sees it.</summary>
        public static OvenController.PizzaCheck PushToOven()
        {
            OvenController oven = GamePlayController.Instance.ovenController;
            int served = oven.Queue.PizzaOutCount;
            int before = oven.pizza.ListOfIngredients.Count;

            Input.SetMouse(ScreenCentre, true);
            FrameLoop.Step();
            Input.SetMouse(ScreenCentre + new Vector2(0, 200), true);
            FrameLoop.Step();
            Input.SetMouse(ScreenCentre + new Vector2(0, 200), false);
            FrameLoop.Step();
            Input.SetMouse(ScreenCentre, false);

            OvenController.PizzaCheck result;
            if (oven.Queue.PizzaOutCount > served) result = OvenController.PizzaCheck.ValidPizza;
            else if (oven.pizza.WrongPizza.activeSelf) result = OvenController.PizzaCheck.WrongPizza;
            else if (before == 0) result = OvenController.PizzaCheck.EmptyPizza;
            else result = OvenController.PizzaCheck.FullOven;
            FrameLoop.Run(0.6f);
            return result;
        }

        // ---- building ------------------------------------------------------------------------

        public static GameObject UI(string name, GameObject parent, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            foreach (Type t in components) go.AddComponent(t);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        static T Add<T>(GameObject parent, string name, params Type[] components) where T : Component
        {
            GameObject go = UI(name, parent, components);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static Text Label(GameObject parent, string name) { return Add<Text>(parent, name); }
        static Image Img(GameObject parent, string name) { return Add<Image>(parent, name); }
        static AudioSource Sound(GameObject parent, string name) { return Add<AudioSource>(parent, name); }

        static RandomSound Random(GameObject parent, string name)
        {
            return new RandomSound { Sounds = new[] { new AudioClip() }, Source = Sound(parent, name) };
        }

        static Counter NewCounter(GameObject parent, string name)
        {
            GameObject go = UI(name, parent, typeof(Text));
            Counter c = go.AddComponent<Counter>();
            c.Mask = "{0}";
            return c;
        }

        static void Camera()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        static void BuildNight()
        {
            Camera();
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            GameObject canvas = new GameObject("Canvas");
            canvas.SetActive(false);
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();

            GameObject gameGo = new GameObject("GamePlay");
            gameGo.SetActive(false);
            GamePlayController game = gameGo.AddComponent<GamePlayController>();
            game.canvas = canvas;
            game.NivelText = Label(canvas, "Nivel");
            game.GameOverMessageText = Label(canvas, "GameOverMessage");
            game.OvenLinesOverlay = Img(canvas, "OvenLinesOverlay");
            game.CustomIngredientsListAvaiable = new List<string>();
            game.Gift = new List<PowerUp>();
            game.WinSound = new AudioClip();
            game.LooseSound = new AudioClip();
            game.HelpScreenPrefab = UI("HelpScreen", prefabs);
            game.HelpScreenPrefab.AddComponent<HelpScreenController>().Fades = new HelpScreenController.CanvasGroupFadeIn[0];

            // Feedback messages (index 4: the oven is full).
            FeedBackMessageController feedback = Add<FeedBackMessageController>(canvas, "FeedBack", typeof(CanvasGroup));
            feedback.MessageTexts = Enumerable.Range(0, 5).Select(i => UI("Message" + i, feedback.gameObject, typeof(Text))).ToList();
            game.FeedBackMessage = feedback;

            // Hurry-up alert.
            HurryUpController hurry = Add<HurryUpController>(canvas, "HurryUp", typeof(Image), typeof(Animator));
            hurry.HurryUpMusic = new AudioClip();

            // The order queue and its markers.
            QueueController queue = Add<QueueController>(canvas, "Queue", typeof(AudioSource));
            queue.HurryUp = hurry;
            queue.Slots = new List<QueueMarker>();
            for (int i = 0; i < 8; i++)
            {
                QueueMarker marker = Add<QueueMarker>(queue.gameObject, "Marker" + i, typeof(Image), typeof(CanvasGroup), typeof(Animator));
                marker.transform.localPosition = new Vector3(100 * i, 0, 0);
                marker.Controller = queue;
                marker.DefaultColor = Color.white;
                marker.DangerColor = Color.red;
                queue.Slots.Add(marker);
            }
            PizzaStreamController streams = Add<PizzaStreamController>(canvas, "Streams");
            streams.queue = queue;
            game.pizzaStreamController = streams;

            // Score counters.
            LevelPerformanceController performance = Add<LevelPerformanceController>(canvas, "Performance");
            performance.TextScoreMoney = NewCounter(performance.gameObject, "Money");
            performance.TextScoreXP = NewCounter(performance.gameObject, "XP");
            performance.TextScorePoints = NewCounter(performance.gameObject, "Points");
            performance.MoneyBonus = Add<Text>(performance.gameObject, "MoneyBonus", typeof(CanvasGroup));
            game.levelPerformance = performance;

            // Bonus (combo) bar.
            BonusBarController bonus = Add<BonusBarController>(canvas, "BonusBar", typeof(CanvasGroup), typeof(Animator));
            bonus.BonusBar = Img(bonus.gameObject, "Bar");
            bonus.BonusMissSounds = Random(bonus.gameObject, "Miss");
            bonus.audiosourceExcellent = Sound(bonus.gameObject, "Excellent");
            bonus.audiosourceCombo = Sound(bonus.gameObject, "Combo");
            bonus.audiosourceGotXp = Sound(bonus.gameObject, "GotXp");
            bonus.BonusValueText = Label(bonus.gameObject, "Value");
            bonus.TargetBonus = UI("TargetBonus", bonus.gameObject);
            bonus.Coin = UI("Coin", bonus.gameObject);
            bonus.BonusCountEffect = Add<CanvasGroup>(bonus.gameObject, "BonusCount", typeof(Text));
            bonus.BonusCountEmitter = Add<ParticleSystem>(bonus.gameObject, "Emitter");
            game.bonusBar = bonus;

            // Night timer with its bonus-time bar.
            NightTimer timer = Add<NightTimer>(canvas, "NightTimer", typeof(Image));
            timer.SpriteOverlay = Img(timer.gameObject, "Progress");
            timer.FroozenBase = new Sprite();
            timer.FroozenProgress = new Sprite();
            timer.NormalBase = new Sprite();
            timer.NormalProgress = new Sprite();
            timer.HurryUpEffect = hurry;
            NightTimerBonusAnimation timeBonus = Add<NightTimerBonusAnimation>(canvas, "TimeBonus", typeof(CanvasGroup), typeof(AudioSource), typeof(Animator));
            timeBonus.Timer = timer.SpriteOverlay;
            timeBonus.ProgressSprite = Img(timeBonus.gameObject, "Progress");
            timeBonus.Container = Add<RectTransform>(timeBonus.gameObject, "Container");
            timeBonus.Container.sizeDelta = new Vector2(400, 40);
            timeBonus.combo = UI("Combo", prefabs, typeof(Text));
            timeBonus.Coin = performance.TextScoreXP.gameObject;
            timeBonus.Hit = UI("Hit", timeBonus.gameObject);
            timer.BonusAnimation = timeBonus;
            game.nightTimer = timer;

            // The pizza on its support, the dragged item, the closet.
            RectTransform support = Add<RectTransform>(canvas, "PizzaSupport");
            GameObject pizzaGo = UI("Pizza", support.gameObject, typeof(PolygonCollider2D));
            pizzaGo.tag = "Pizza";
            pizzaGo.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            pizzaGo.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-100, -100), new Vector2(100, -100), new Vector2(100, 100), new Vector2(-100, 100) };
            PizzaController pizza = pizzaGo.AddComponent<PizzaController>();
            pizza.PizzaSupport = support;
            pizza.queue = queue;
            pizza.Dough = UI("Dough", pizzaGo, typeof(Animator), typeof(CanvasGroup));
            pizza.Molho = UI("Molho", pizzaGo, typeof(Image), typeof(Animator));
            pizza.Queijo = UI("Queijo", pizzaGo, typeof(Image), typeof(Animator));
            pizza.Chocolate = UI("Chocolate", pizzaGo, typeof(Image), typeof(Animator));
            pizza.Slots = Enumerable.Range(0, 8).Select(i => UI("Slot" + i, pizzaGo, typeof(Image), typeof(Animator))).ToList();
            pizza.WrongPizza = UI("WrongPizza", pizzaGo, typeof(Animator));
            pizza.DoughAnimations = UI("DoughAnimations", pizzaGo, typeof(Animator));
            pizza.OnBurnVoices = new[] { Random(pizzaGo, "Voice0"), Random(pizzaGo, "Voice1") };
            pizza.WrongPizzaSound = Random(pizzaGo, "WrongSound");

            ItemControl item = Add<ItemControl>(canvas, "DragItem", typeof(Image));
            item.pizzaController = pizza;
            item.OffScreenPosition = new Vector3(-5000, 0, 0);

            IngredientController closet = Add<IngredientController>(canvas, "Closet");
            closet.Background = Img(closet.gameObject, "Background");
            closet.OtherIngredientsGroup = Add<CanvasGroup>(closet.gameObject, "Others");
            closet.CheeseMoonGlow = UI("MoonGlow", closet.gameObject);
            IngredientSlot NewSlot(string name)
            {
                IngredientSlot s = Add<IngredientSlot>(closet.gameObject, name, typeof(Image), typeof(CanvasGroup));
                s.Item = item;
                s.locked = UI("Locked", s.gameObject);
                s.AudioSourceRef = Sound(s.gameObject, "Sound");
                return s;
            }
            closet.Sauce = NewSlot("Sauce");
            closet.Cheese = NewSlot("Cheese");
            closet.Slots = Enumerable.Range(0, 4).Select(i => NewSlot("Slot" + i)).ToList();
            game.ingredientController = closet;

            // The recipe on top of the queue.
            RecipeDisplayController recipe = Add<RecipeDisplayController>(canvas, "Recipe", typeof(CanvasGroup));
            recipe.Pizza = pizza;
            recipe.BonusBar = bonus;
            recipe.Closet = closet;
            recipe.Canvas = recipe.GetComponent<CanvasGroup>();
            recipe.currentNameText = Label(recipe.gameObject, "Name");
            recipe.PizzaProfit = Label(recipe.gameObject, "Profit");
            recipe.MoneyLossText = Add<Text>(recipe.gameObject, "MoneyLoss", typeof(CanvasGroup));
            recipe.RecipeImage = UI("RecipeImage", recipe.gameObject);
            recipe.Mask = Add<RectTransform>(recipe.gameObject, "Mask");
            recipe.AnimatorBurn = Add<Animator>(recipe.gameObject, "Burn");
            recipe.DropSound = Sound(recipe.gameObject, "Drop");
            recipe.DropComboSound = Sound(recipe.gameObject, "DropCombo");
            recipe.DropSoundComboClips = Enumerable.Range(0, 8).Select(i => new AudioClip()).ToArray();
            recipe.OnDropParticle = Add<ParticleSystem>(recipe.gameObject, "DropParticle");
            recipe.Slots = Enumerable.Range(0, 8).Select(i =>
            {
                GameObject s = UI("Slot" + i, recipe.gameObject, typeof(Image));
                s.AddComponent<SlotRecipeController>().check = UI("Check", s);
                return s;
            }).ToList();
            closet.recipe = recipe;
            game.recipeController = recipe;

            // The oven: its container gets the owned oven's prefab; one timer per oven place.
            OvenController oven = Add<OvenController>(canvas, "Oven");
            oven.pizza = pizza;
            oven.Queue = queue;
            oven.bonusBar = bonus;
            oven.OvenContainer = UI("OvenContainer", oven.gameObject);
            oven.Coin = UI("Coin", oven.gameObject);
            oven.soundeffect = Sound(oven.gameObject, "Full");
            oven.TimersParent = UI("Timers", oven.gameObject);
            oven.timers = Enumerable.Range(0, 3).Select(i =>
            {
                OvenTimer t = Add<OvenTimer>(oven.TimersParent, "Timer" + i, typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
                t.SpriteOverlay = Img(t.gameObject, "Overlay");
                t.DonePizza = Add<RectTransform>(t.gameObject, "DonePizza", typeof(Text));
                UI("Bonus", t.DonePizza.gameObject, typeof(Image));
                return t;
            }).ToList();
            pizza.Oven = oven;
            game.ovenController = oven;

            // Power-up buttons.
            PowerUpController powers = Add<PowerUpController>(canvas, "PowerUps");
            powers.nightTimer = timer;
            powers.queue = queue;
            powers.pizza = pizza;
            powers.closet = closet;
            powers.bonus = bonus;
            powers.FullScreenEffectLayer = Img(canvas, "FullScreenEffect");
            powers.Slots = Enumerable.Range(0, 3).Select(i =>
            {
                PowerUpSlot s = Add<PowerUpSlot>(powers.gameObject, "Slot" + i, typeof(CanvasGroup), typeof(AudioSource));
                s.OnActivateEffect = Img(s.gameObject, "Effect");
                s.TimerOverlay = Img(s.gameObject, "Timer");
                s.ImageOverlay = Img(s.gameObject, "Overlay");
                s.ImageBackground = Img(s.gameObject, "Background");
                s.AmountText = Label(s.gameObject, "Amount");
                return s;
            }).ToList();
            game.powerUpController = powers;

            // Cockroaches walk over the counter.
            CockRoachController roaches = Add<CockRoachController>(canvas, "CockRoaches");
            roaches.GetComponent<RectTransform>().sizeDelta = new Vector2(1500, 670);
            roaches.ColliderTransform = Add<RectTransform>(roaches.gameObject, "Counter");
            roaches.ColliderTransform.sizeDelta = new Vector2(600, 300);
            roaches.minCockRoachSpeed = 1;
            roaches.maxCockRoachSpeed = 2;
            roaches.CockRoachPrefab = CockRoachPrefab(prefabs);
            pizza.cockroachcontroller = roaches;
            game.cockroachController = roaches;

            // The tutorial (off outside the story's first nights).
            TutorialController tutorial = Add<TutorialController>(canvas, "Tutorial");
            tutorial.overlay = UI("Overlay", tutorial.gameObject);
            tutorial.overlayFirstSteps = UI("FirstSteps", tutorial.gameObject);
            tutorial.overlayCockRoach = UI("CockRoach", tutorial.gameObject, typeof(CanvasGroup));
            tutorial.block = UI("Block", tutorial.gameObject);
            tutorial.hand = UI("Hand", tutorial.gameObject);
            tutorial.Abdul = UI("Abdul", tutorial.gameObject);
            tutorial.Pizza = pizza;
            tutorial.Oven = oven;
            tutorial.Closet = closet;
            tutorial.Queue = queue;
            tutorial.bonusBar = bonus;
            game.tutorial = tutorial;

            gameGo.SetActive(true);
            canvas.SetActive(true);
        }

        static GameObject CockRoachPrefab(GameObject prefabs)
        {
            GameObject go = UI("CockRoach", prefabs, typeof(Image), typeof(Animator), typeof(CanvasGroup), typeof(SoundEffect));
            CockRoach roach = go.AddComponent<CockRoach>();
            roach.icon = UI("Icon", go, typeof(Image));
            roach.touchIcon = UI("Touch", go);
            roach.GiftIcon = UI("Gift", go);
            roach.Watchout = UI("Watchout", go);
            roach.RunSoundEffect = Sound(go, "Run");
            roach.InSoundEffect = Sound(go, "In");
            roach.WalkSoundEffect = Sound(go, "Walk");
            return go;
        }

        static void BuildEndNight()
        {
            Camera();
            GameObject canvas = new GameObject("Canvas");
            canvas.SetActive(false);
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();

            EndNightScreenController screen = Add<EndNightScreenController>(canvas, "EndNight");
            EndNight = screen;
            screen.canvas = canvas;
            screen.lbl_money = NewCounter(screen.gameObject, "Money");
            screen.lbl_title = Label(screen.gameObject, "TitleText");
            screen.title = UI("Title", screen.gameObject);
            screen.content = UI("Content", screen.gameObject, typeof(CanvasGroup));
            screen.btn = UI("Continue", screen.gameObject, typeof(Button), typeof(CanvasGroup));
            screen.btn.GetComponent<Button>().interactable = false;
            screen.btnGetFace = UI("GetFace", screen.gameObject);
            screen.hero = UI("Hero", screen.gameObject);
            screen.ratebutton = UI("Rate", screen.gameObject);
            screen.ProgressDisplay = UI("ProgressDisplay", screen.gameObject);
            screen.Progress = Img(screen.ProgressDisplay, "Progress");

            MissionController mission = Add<MissionController>(screen.gameObject, "Missions", typeof(CanvasGroup));
            mission.noMission = UI("NoMission", mission.gameObject);
            mission.prefabObjectives = Resources.Load("Alerts/ObjectiveItem") as GameObject;
            mission.time = Label(mission.gameObject, "Time");
            mission.Money = Label(mission.gameObject, "Money");
            mission.MissionHeader = UI("Header", mission.gameObject);
            screen.missions = mission.gameObject;

            LevelBarController bar = Add<LevelBarController>(screen.gameObject, "LevelBar", typeof(SoundEffect));
            bar.progressToNextLevel = Add<Slider>(bar.gameObject, "Slider");
            bar.lblNivel = Label(bar.gameObject, "Nivel");
            bar.lblBonusMultiplier = Label(bar.gameObject, "Multiplier");
            bar.levelBar = UI("Bar", bar.gameObject, typeof(CanvasGroup));
            bar.levelup = UI("LevelUp", bar.gameObject, typeof(Text));
            bar.cplevelUp = UI("CookingPoints", bar.gameObject, typeof(Image), typeof(CanvasGroup));
            bar.cplevelUpTarget = UI("CookingPointsTarget", bar.gameObject);
            bar.CoinSprite = new Sprite();
            screen.LevelBar = bar;

            canvas.SetActive(true);
        }

        /// <summary>The main menu's loading logo (handed to the loader by startNight).</summary>
        static LogoAnimation Logo()
        {
            GameObject go = new GameObject("Logo");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            LogoAnimation logo = go.AddComponent<LogoAnimation>();
            logo.logo = UI("logo", go, typeof(Image));
            logo.label = UI("label", go, typeof(Text)).GetComponent<Text>();
            logo.LoadingCanvas = UI("loading", go, typeof(Canvas)).GetComponent<Canvas>();
            logo.LoadingBar = UI("bar", logo.LoadingCanvas.gameObject, typeof(Scrollbar)).GetComponent<Scrollbar>();
            logo.particle = UI("particle", go, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            logo.LoadingTimeLimits = new FloatRange { Min = 2f, Max = 4f };
            go.SetActive(true);
            return logo;
        }
    }
}
