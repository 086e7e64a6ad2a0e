/*
 * Exercises a full night of play in xUnit, driven through the NightScenes helper. Each test class
 * instance owns its own GameHost: the constructor launches the scenes, turns the tutorial off and
 * opens the main menu, and Dispose tears the host down after the test. Tests build and bake
 * pizzas, move time forward with FrameLoop, and read results from the gameplay and player
 * singletons. Each test ends with GameHost.AssertNoErrors, so any error logged during the run also
 * fails it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 6: playing a night in the "main" scene and the won path through the end-night screen.
    /// The scenes come from NightScenes.
    /// </summary>
    public class NightTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets a fresh host, and
        /// Dispose releases it afterwards.
        /// </summary>
        readonly GameHost host = new GameHost();
        readonly NightScenes scenes;

        public NightTests()
        {
            scenes = NightScenes.Launch(host);
            // The flag is set before OpenMainMenu so that the menu opens with the tutorial already
            // switched off.
            scenes.ActiveTutorial = false;
            scenes.OpenMainMenu();
        }

        public void Dispose() { host.Dispose(); }

        /// <summary>
        /// Both properties re-read Instance on every access instead of caching it. The gameplay
        /// controller is gone once the night ends (see the null check after the end screen), and
        /// the next night has a new one.
        /// </summary>
        static GamePlayController Game { get { return GamePlayController.Instance; } }
        static PlayerDataManager Player { get { return PlayerDataManager.Instance; } }

        [Fact]
        public void FirstNight_BuildBakeAndDeliverEveryOrder_NightWonAndPaid()
        {
            // The balance is captured before the night, so the payout is checked as a difference
            // and does not depend on the starting money.
            int money = Player.Money;
            scenes.StartNightFromMenu();

            // The first order of Level_1 is on top and its recipe is shown.
            QueueController queue = Game.pizzaStreamController.queue;
            Assert.Equal("Tomate", queue.CurrentRecipe.ID);
            // This recipe's profit of 4 is what the loop below expects each delivered pizza to add
            // to scoreMoney. Each pizza also adds 10 XP.
            Assert.Equal("4", Game.recipeController.PizzaProfit.text);
            // The pizza's ingredient slots keep their size from the scene.
            Assert.All(Game.ovenController.pizza.Slots, s => Assert.Equal(new Vector2(120, 120), s.GetComponent<RectTransform>().sizeDelta));
            Assert.Equal(new[] { "Molho", "Queijo", "Tomate" },
                Game.recipeController.Slots.Where(s => s.activeSelf).Select(s => s.GetComponent<SlotRecipeController>().CurrentIngredient.Name).ToArray());

            int delivered = 0;
            // The loop ends when the queue has no current recipe or the night stops running.
            // Level_1 has three orders, so it ends with delivered = 3, money 3 × 4 = 12 and XP 3 ×
            // 10 = 30.
            while (Game.IsRunning && queue.CurrentRecipe != null)
            {
                scenes.MakePizza(queue.CurrentRecipe);
                Assert.Equal(OvenController.PizzaCheck.ValidPizza, scenes.PushToOven());
                delivered++;
                // Baked in the oven's 3 s, the pizza is sold.
                FrameLoop.Run(3.5f);
                Assert.Equal(4 * delivered, Game.scoreMoney);
                Assert.Equal(10 * delivered, Game.scoreXP);
            }
            // The level-performance labels show the same totals as text: 12 money and 30 XP.
            Assert.Equal(3, delivered);
            Assert.Equal("12", Game.levelPerformance.TextScoreMoney.GetComponent<Text>().text);
            Assert.Equal("30", Game.levelPerformance.TextScoreXP.GetComponent<Text>().text);

            // The night is won: the end-night screen shows the result.
            NightScenes.WaitFor(InterfaceControllerManager.scene_EndNight, 10f);
            EndNightScreenController screen = scenes.EndNight;
            // Frames keep running after the scene switch, so the screen's labels and bar have been
            // updated before they are read.
            FrameLoop.Run(4f);
            Assert.Equal("Night 1 complete!", screen.lbl_title.text);
            Assert.Equal("12", screen.lbl_money.GetComponent<Text>().text);
            // The bar holds the 30 XP earned out of a maximum of 100 for the first player level.
            // The XP test below starts from 90 XP to cross that 100.
            Assert.Equal(30f, screen.LevelBar.progressToNextLevel.value);
            Assert.Equal(100f, screen.LevelBar.progressToNextLevel.maxValue);
            Assert.True(screen.btn.GetComponent<Button>().interactable);
            // Unity's overloaded == reports a destroyed object as null, so this shows the gameplay
            // controller was destroyed when the night ended.
            Assert.True(GamePlayController.Instance == null);

            // Paid and kept: money and XP, the next night set.
            Assert.Equal(money + 12, Player.Money);
            Assert.Equal(30, Player.XP);
            // levelID counts from zero: 0 before any night is won, as the leaving test checks, and
            // 1 after winning the first night. That matches RequiredLevels[1] asserted below.
            Assert.Equal(1, Player.levelID);
            Assert.Equal(3, Player.BakedPizzas);

            // Moves from the end-night screen back to the main menu, where the next night is
            // started.
            screen.goToNextNight();
            NightScenes.WaitFor(InterfaceControllerManager.scene_MainMenu, 10f);

            // The next night is the mission's second level, with its clock running.
            scenes.StartNightFromMenu();
            Assert.Same(Player.Mission.RequiredLevels[1], Game.currentLevel);
            Assert.True(Game.nightTimer.IsPlaying);
            Assert.Equal("Tomate", Game.pizzaStreamController.queue.CurrentRecipe.ID);
            // The night's score starts again from 0, while the player's money keeps the earlier
            // 12.
            Assert.Equal(0, Game.scoreMoney);
            Assert.Equal(money + 12, Player.Money);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void LeavingTheNight_FromTheOptions_BackToTheMenu_NothingPaid()
        {
            int money = Player.Money;
            // One order is served, and then the night is left through ExitGame instead of being
            // finished. None of that order's money or XP reaches the player, and the level does
            // not advance.
            scenes.StartNight();
            scenes.Serve(Game.pizzaStreamController.queue.CurrentRecipe);

            Game.ExitGame();
            NightScenes.WaitFor(InterfaceControllerManager.scene_MainMenu, 10f);
            Assert.Equal(money, Player.Money);
            Assert.Equal(0, Player.XP);
            Assert.Equal(0, Player.levelID);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void MissingIngredient_WrongPizza_OrderStays_ComboLost()
        {
            scenes.StartNight();
            QueueController queue = Game.pizzaStreamController.queue;
            // Only two of the recipe's three ingredients are dropped; Tomate is left out, so the
            // oven check must reject the pizza.
            scenes.DropIngredient("Molho");
            scenes.DropIngredient("Queijo");
            // The miss sound is confirmed silent first, so the assert after the push shows the
            // wrong pizza started it.
            Assert.False(Game.bonusBar.BonusMissSounds.Source.isPlaying);

            Assert.Equal(OvenController.PizzaCheck.WrongPizza, scenes.PushToOven());
            Assert.True(Game.bonusBar.BonusMissSounds.Source.isPlaying);

            // The rejected pizza leaves the order at the head of the queue, with no pizza counted
            // as out. The pizza and oven are emptied, every recipe check is cleared and no money
            // is scored.
            Assert.Equal("Tomate", queue.CurrentRecipe.ID);
            Assert.Equal(0, queue.PizzaOutCount);
            Assert.Empty(Game.ovenController.pizza.ListOfIngredients);
            Assert.True(Game.ovenController.IsEmpty());
            Assert.All(Game.recipeController.Slots, s => Assert.False(s.GetComponent<SlotRecipeController>().isChecked));
            Assert.Equal(0, Game.scoreMoney);

            // The wrong-pizza animation ends; the same order is then built right.
            Game.ovenController.pizza.callBackAnimateWrongPizza();
            scenes.MakePizza(queue.CurrentRecipe);
            Assert.Equal(OvenController.PizzaCheck.ValidPizza, scenes.PushToOven());
            FrameLoop.Run(3.5f);
            Assert.Equal(4, Game.scoreMoney);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void ExtraIngredient_IsCharged_OnTheOrdersProfit()
        {
            GameConfiguration config = GameController.Instance.Configuration;
            // Manjericao is unlocked so it can be dropped. It is not one of this recipe's three
            // ingredients, so it counts as an extra.
            Player.EnableIngredients(config.Pizzas.FindIngredient("Manjericao"), config);
            scenes.StartNight();

            scenes.MakePizza(Game.pizzaStreamController.queue.CurrentRecipe);
            scenes.DropIngredient("Manjericao");
            // The extra costs 2 from the order's profit of 4: the profit shows 2, the loss shows
            // -2, and the sale later scores 2.
            Assert.Equal("2", Game.recipeController.PizzaProfit.text);
            Assert.Equal("-2", Game.recipeController.MoneyLossText.text);

            Assert.Equal(OvenController.PizzaCheck.ValidPizza, scenes.PushToOven());
            FrameLoop.Run(3.5f);
            Assert.Equal(2, Game.scoreMoney);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void DoubleMoneyInUse_PaysDouble_UntilItEnds_UsedOneSpentUnusedKept()
        {
            GameConfiguration config = GameController.Instance.Configuration;
            PowerUp doubleMoney = config.PowerUps.First(p => p.ID == "DoubleMoney");
            PowerUp slowTime = config.PowerUps.First(p => p.ID == "SlowTime");
            // Two DoubleMoney units are won, and both are taken into the night together with one
            // SlowTime.
            GameController.Instance.winPowerUp(doubleMoney);
            GameController.Instance.winPowerUp(doubleMoney);
            scenes.StartNight(doubleMoney, doubleMoney, slowTime);
            PowerUpSlot slot = Game.powerUpController.Slots[0];
            // Slot 0 is fully opaque and shows the DoubleMoney sprite, meaning the first slot
            // holds a ready DoubleMoney.
            Assert.Equal(1f, slot.GetComponent<CanvasGroup>().alpha);
            Assert.Same(doubleMoney.SpritePowerUp, slot.ImageBackground.sprite);

            slot.ActivatePowerUp();
            // FactorMoney 2 doubles the sale: 4 × 2 = 8 is scored, and the bonus label shows the
            // extra 4.
            Assert.Equal(2, Game.FactorMoney);
            QueueController queue = Game.pizzaStreamController.queue;
            scenes.MakePizza(queue.CurrentRecipe);
            scenes.PushToOven();
            FrameLoop.Run(3.5f);
            Assert.Equal(8, Game.scoreMoney);
            Assert.Equal("4", Game.levelPerformance.MoneyBonus.text);

            // After its 15 s the power-up ends and its slot empties; pizzas pay the plain price.
            FrameLoop.Run(12f);
            Assert.Equal(1, Game.FactorMoney);
            Assert.True(slot.IsEmpty);
            // PlayNight finishes the night. The two remaining orders pay the plain 4 each.
            scenes.PlayNight();

            // 8 + 4 + 4 = 16 reaches the mission money. SlowTime went unused and stays available
            // once. Of the two DoubleMoney units, one was used and spent, and the other is kept,
            // so one is available and one use is recorded.
            Assert.Equal(8 + 4 + 4, Player.MoneyMission);
            Assert.Equal(1, Player.AvailablePowerUpsIds.Count(id => id == "SlowTime"));
            Assert.Equal(1, Player.AvailablePowerUpsIds.Count(id => id == "DoubleMoney"));
            Assert.Equal(1, Player.PowerUpUsages["DoubleMoney"]);
            GameHost.AssertNoErrors();
        }

        /// <summary>Both units of a power-up picked in the window; one still in use as the night ends is spent, the other kept.</summary>
        [Fact]
        public void TwoOfAPowerUpPicked_OneInUseAsTheNightEnds_OneSpentOneKept()
        {
            PowerUp doubleMoney = GameController.Instance.Configuration.PowerUps.First(p => p.ID == "DoubleMoney");
            GameController.Instance.winPowerUp(doubleMoney);
            GameController.Instance.winPowerUp(doubleMoney);
            // The test goes through the power-up selection window instead of
            // NightScenes.StartNight. One second of frames lets the window's intro run before its
            // nodes are read.
            windowPowerUp window = MenuScenes.PowerUpWindow(MenuScenes.Canvas(), MenuScenes.Logo());
            window.AnimationIn();
            FrameLoop.Run(1f);
            PowerUpNodeSelect node = window.container.GetComponentsInChildren<PowerUpNodeSelect>().Single(n => n.id == doubleMoney);
            // Selecting the node twice picks both DoubleMoney units. confirmForm then starts the
            // gameplay scene.
            node.Select();
            node.Select();
            window.confirmForm();
            GameHost.WaitForScene(InterfaceControllerManager.scene_GamePlay);
            FrameLoop.Run(1f);

            QueueController queue = Game.pizzaStreamController.queue;
            scenes.Serve(queue.CurrentRecipe);
            scenes.Serve(queue.CurrentRecipe);
            // The second unit's slot is activated only after two plain orders. The third pizza
            // pays 4 × 2 = 8, giving 4 + 4 + 8, and the power-up is still in use as the night
            // ends.
            Game.powerUpController.Slots[1].ActivatePowerUp();
            scenes.PlayNight();

            Assert.Equal(4 + 4 + 8, Player.MoneyMission);
            Assert.Equal(1, Player.AvailablePowerUpsIds.Count(id => id == "DoubleMoney"));
            Assert.Equal(1, Player.PowerUpUsages["DoubleMoney"]);
            GameHost.AssertNoErrors();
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
            // 90 XP plus the night's 30 gives 120, which passes the first level's 100. The player
            // reaches level 2, whose bar maximum is 300. The first case has 0 points, earns 1 and
            // gets no coins. The second has 15 points, keeps 15 and is paid 1000 coins on top of
            // the night's 12.
            Player._SetXP(90);
            Player.EarnCoockingPoints(pointsBefore);
            int money = Player.Money;
            scenes.StartNight();
            scenes.PlayNight();

            EndNightScreenController screen = scenes.EndNight;
            Assert.Equal(2, Player.Nivel);
            Assert.Equal(pointsAfter, Player.CoockingPoints);
            Assert.Equal(money + 12 + coins, Player.Money);
            Assert.Equal(120, Player.XP);
            Assert.Equal("Level 2", screen.LevelBar.lblNivel.text);
            Assert.Equal(120f, screen.LevelBar.progressToNextLevel.value);
            Assert.Equal(300f, screen.LevelBar.progressToNextLevel.maxValue);
            // Exactly one notification must appear, and its text names the reward from the data
            // row.
            notificationAlert alert = Assert.Single(screen.canvas.GetComponentsInChildren<notificationAlert>());
            Assert.Equal(message, alert.label.text);
            Assert.True(screen.btn.GetComponent<Button>().interactable);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void TimedNight_FinishedEarly_TimeLeftPaysBonusXP()
        {
            // Moving to the next level gives a night with a 45 s clock, as the next assert checks.
            Player.ContinueToNextLevel();
            scenes.StartNight();
            Assert.Equal(45f, Game.currentLevel.TotalDuration);

            QueueController queue = Game.pizzaStreamController.queue;
            int delivered = 0;
            while (Game.IsRunning && queue.CurrentRecipe != null) { scenes.Serve(queue.CurrentRecipe); delivered++; }
            // The overlay fill is the used share of the clock, so 1 − fill is the share left. The
            // bonus truncates that share times BonusTimeMaxValue. For example, 0.25 left with a
            // maximum of 100 gives 25.
            float left = 1 - Game.nightTimer.SpriteOverlay.fillAmount;
            int bonus = (int)(left * GameController.Instance.Configuration.BonusTimeMaxValue);
            Assert.True(bonus > 0, "time left " + left);
            // scoreXP holds only the 10 per order. The time bonus shows up only in Player.XP once
            // the end-night screen is reached.
            Assert.Equal(10 * delivered, Game.scoreXP);

            NightScenes.WaitFor(InterfaceControllerManager.scene_EndNight, 10f);
            Assert.Equal(10 * delivered + bonus, Player.XP);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void TimedNight_24SecondsLeft_HurryUp_UntilTheNightEnds()
        {
            Player.ContinueToNextLevel();
            scenes.StartNight();
            HurryUpController hurry = Game.nightTimer.HurryUpEffect;
            // After 19 s of the 45 s clock, 26 s remain and the hurry image is still off. After 3
            // more seconds, 23 s remain and it is on, which brackets the 24 s threshold in the
            // test name.
            FrameLoop.Run(19f);
            Assert.False(hurry.GetComponent<Image>().enabled);

            FrameLoop.Run(3f);
            Assert.True(hurry.GetComponent<Image>().enabled);
            Assert.Equal("HurryUp", hurry.GetComponent<Animator>().lastPlayedState);
            // The hurry-up music is looked for among the audio sources under the mixer, and it
            // must be the one playing.
            Assert.Contains(GameController.Instance.Mixer.GetComponentsInChildren<AudioSource>(), a => a.clip == hurry.HurryUpMusic && a.isPlaying);

            QueueController queue = Game.pizzaStreamController.queue;
            while (Game.IsRunning && queue.CurrentRecipe != null) scenes.Serve(queue.CurrentRecipe);
            Assert.False(hurry.GetComponent<Image>().enabled);
            NightScenes.WaitFor(InterfaceControllerManager.scene_EndNight, 10f);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void Cockroach_TappedByThePlayer_Dies_ScoresAndIsCounted()
        {
            // A fixed random seed makes the cockroach's appearance repeat from run to run. After
            // three level moves the night is levelID 3.
            UnityEngine.Random.InitState(6);
            Player.PlayerSawCockRoach();
            for (int i = 0; i < 3; i++) Player.ContinueToNextLevel();
            scenes.StartNight();
            CockRoachController roaches = Game.cockroachController;
            Assert.Null(roaches.CockRoach);

            // Orders are served while the cockroach walks in; the player taps it at once.
            QueueController queue = Game.pizzaStreamController.queue;
            int delivered = 0, xpBefore = 0;
            GameObject seen = null;
            bool killed = false;
            while (Game.IsRunning && queue.CurrentRecipe != null)
            {
                // The extra condition becomes true as soon as a cockroach exists and none has been
                // handled yet, so the tap is made while it is on screen.
                scenes.Serve(queue.CurrentRecipe, () => seen == null && roaches.CockRoach != null);
                if (seen == null && roaches.CockRoach != null)
                {
                    seen = roaches.CockRoach;
                    Assert.True(seen.activeInHierarchy);
                    Assert.Same(roaches.transform, seen.transform.parent);
                    // Waiting for an empty oven keeps a pizza sale from changing scoreXP between
                    // the read below and the kill. The 100 XP is then the kill's alone.
                    FrameLoop.RunUntil(() => Game.ovenController.IsEmpty(), 5f);
                    xpBefore = Game.scoreXP;
                    seen.GetComponent<CockRoach>().KillCockRoach();
                    Assert.Equal(xpBefore + 100, Game.scoreXP);
                    FrameLoop.Run(0.5f);
                    // Unity's == reports the destroyed cockroach as null within half a second of
                    // the kill, and the controller drops its reference to it too.
                    Assert.True(seen == null);
                    Assert.Null(roaches.CockRoach);
                    killed = true;
                }
                delivered++;
            }
            Assert.True(killed);
            NightScenes.WaitFor(InterfaceControllerManager.scene_EndNight, 10f);
            Assert.Equal(1, Player.CockRoach);
            // The assert is a lower bound: the kill's 100 plus 10 per order, with any time bonus
            // allowed on top.
            Assert.True(Player.XP >= 100 + 10 * delivered);
            GameHost.AssertNoErrors();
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
            // SlowTime needs a night whose clock is shown, which the next level provides.
            if (id == "SlowTime") Player.ContinueToNextLevel(); // a night with the clock shown
            scenes.StartNight(power);
            QueueController queue = Game.pizzaStreamController.queue;
            PizzaController pizza = Game.ovenController.pizza;
            PowerUpSlot slot = Game.powerUpController.Slots[0];
            // ClearQueue needs waiting orders to act on. Serving the first order lets the second
            // stream's two orders arrive.
            if (id == "ClearQueue") scenes.Serve(queue.CurrentRecipe); // the second stream's two orders come in

            float fillBefore = Game.nightTimer.SpriteOverlay.fillAmount;
            slot.ActivatePowerUp();
            // A single frame lets the activated power-up apply before its effects are checked.
            FrameLoop.Step();

            switch (id)
            {
                case "SlowTime":
                    // The night clock runs 1.5x slower: 5 s use 5 / (1.5 x 45) of it.
                    Assert.Same(Game.nightTimer.FroozenBase, Game.nightTimer.GetComponent<Image>().sprite);
                    FrameLoop.Run(5f);
                    // The clock runs 1.5 times slower, so 45 × 1.5 = 67.5, and 5 / 67.5 ≈ 0.074 of
                    // the overlay fills in 5 s. This is checked to 2 decimal places.
                    Assert.Equal(5f / 67.5f, Game.nightTimer.SpriteOverlay.fillAmount - fillBefore, 2);
                    break;
                case "DoubleXP":
                    Assert.Equal("2X", Game.bonusBar.BonusValueText.text);
                    scenes.Serve(queue.CurrentRecipe);
                    // Doubled XP turns the order's 10 into 20. HotBonus below does the same with
                    // 5X, giving 50.
                    Assert.Equal(20, Game.scoreXP);
                    break;
                case "ClearQueue":
                    // One of the two waiting orders burns; one more pizza ends the night.
                    QueueMarker burnt = Assert.Single(queue.Slots, m => m.GetComponent<Animator>().lastPlayedState == "AnimaCleanOrders");
                    // The burn callback is called by hand to finish the burn animation. After one
                    // more serve the queue is empty, and only 2 pizzas count as baked: the first
                    // and this one, not the burnt order.
                    burnt.CallBackBurn();
                    scenes.Serve(queue.CurrentRecipe);
                    Assert.Null(queue.CurrentRecipe);
                    NightScenes.WaitFor(InterfaceControllerManager.scene_EndNight, 10f);
                    Assert.Equal(2, Player.BakedPizzas);
                    break;
                case "FrozenPizza":
                    FrameLoop.Run(1f);
                    // After one second the pizza already holds the full recipe without any drops,
                    // the slot has emptied, and the pizza passes the oven check.
                    Assert.Equal(new[] { "Molho", "Queijo", "Tomate" }, pizza.ListOfIngredients.Select(i => i.Name).ToArray());
                    Assert.True(slot.IsEmpty);
                    Assert.Equal(OvenController.PizzaCheck.ValidPizza, scenes.PushToOven());
                    break;
                case "HotBonus":
                    Assert.Equal("5X", Game.bonusBar.BonusValueText.text);
                    scenes.Serve(queue.CurrentRecipe);
                    Assert.Equal(50, Game.scoreXP);
                    break;
                case "LightRecipe":
                    IngredientController closet = Game.ingredientController;
                    // The sauce carries a non-default highlight material. After Molho is dropped
                    // that material passes to the cheese, the next ingredient in the recipe.
                    Material light = closet.Sauce.GetComponent<Image>().material;
                    Assert.NotEqual("Default UI Material", light.name);
                    scenes.DropIngredient("Molho");
                    Assert.Equal("Default UI Material", closet.Sauce.GetComponent<Image>().material.name);
                    Assert.Same(light, closet.Cheese.GetComponent<Image>().material);
                    break;
                case "InstantBurn":
                    scenes.MakePizza(queue.CurrentRecipe);
                    Assert.Equal(OvenController.PizzaCheck.ValidPizza, scenes.PushToOven());
                    // The 4 is scored right after the push, with no baking frames run, and no oven
                    // timer is left busy.
                    Assert.Equal(4, Game.scoreMoney);
                    Assert.True(Game.ovenController.timers.All(t => !t.IsBusy));
                    // A tap on the next pizza, released a frame later, does not burn it.
                    scenes.WaitForOrder();
                    scenes.MakePizza(queue.CurrentRecipe);
                    // (540, 960) is the point a touch lands on the pizza in the touch test below.
                    // The press is held for a single frame and released, and the three ingredients
                    // must stay.
                    Input.SetMouse(new Vector3(540, 960, 0), true);
                    FrameLoop.Step();
                    Input.SetMouse(new Vector3(540, 960, 0), false);
                    FrameLoop.Run(1f);
                    Assert.Equal(3, pizza.ListOfIngredients.Count);
                    break;
            }
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void FromTheFourthNight_EndNightScreen_ShowsTheMissionPanel()
        {
            // Two level moves make this the third night (levelID 2). Winning it sets levelID 3,
            // from which the end screen shows the mission panel.
            Player.ContinueToNextLevel();
            Player.ContinueToNextLevel();
            scenes.StartNight();
            scenes.PlayNight();

            EndNightScreenController screen = scenes.EndNight;
            Assert.Equal(3, Player.levelID);
            Assert.True(screen.missions.activeSelf);
            MissionController panel = screen.missions.GetComponent<MissionController>();
            Assert.Equal("500", panel.Money.text);
            ObjetiveDisplay[] objectives = screen.missions.GetComponentsInChildren<ObjetiveDisplay>();
            // The panel's objective labels must match the mission's objectives, in order.
            Assert.Equal(Player.Mission.Objectives.Select(o => o.GetLabelText(false)), objectives.Select(o => o.label.text));
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void EndNightMissionPanel_CountdownGoesOnThroughAPause_ThenShowsTheNewMissionAndItsReward()
        {
            Player.ContinueToNextLevel();
            Player.ContinueToNextLevel();
            scenes.StartNight();
            // Asking for the next mission during the night makes the end screen open on a
            // countdown, with the money hidden.
            Player.GetNextMission(GameController.Instance.Configuration);
            scenes.PlayNight();

            MissionController panel = scenes.EndNight.missions.GetComponent<MissionController>();
            Assert.False(panel.Money.gameObject.activeSelf);
            // The leading number of the countdown text is the seconds shown.
            int shown = int.Parse(panel.time.text.Split(' ')[0]);
            FrameLoop.Pause(true);
            // 2.1 s of real time with frames paused, plus 1 s of frames, is about 3.1 s. The
            // countdown shows exactly 3 fewer seconds, so it kept counting through the pause.
            System.Threading.Thread.Sleep(2100);
            FrameLoop.Pause(false);
            FrameLoop.Run(1f);
            Assert.Equal(LanguageManager.Get("MENU_MISSIONTIME_SECONDS", shown - 3), panel.time.text);

            // The new mission's objectives may take up to 70 s to appear. One more second lets the
            // panel fade fully in, with the header and the mission money shown.
            Assert.True(FrameLoop.RunUntil(() => panel.GetComponentsInChildren<ObjetiveDisplay>().Length > 0, 70f));
            FrameLoop.Run(1f);
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
            Assert.True(panel.Money.gameObject.activeSelf && panel.MissionHeader.activeSelf);
            Assert.Equal(Player.Mission.Money.ToString(), panel.Money.text);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void CockroachOnTheCounter_StealsTheDroppedIngredient_AndRunsOff()
        {
            UnityEngine.Random.InitState(6);
            Player.PlayerSawCockRoach();
            for (int i = 0; i < 3; i++) Player.ContinueToNextLevel();
            scenes.StartNight();
            CockRoachController roaches = Game.cockroachController;
            // The cockroach may take up to 25 s to appear with this seed.
            Assert.True(FrameLoop.RunUntil(() => roaches.CockRoach != null, 25f));
            CockRoach roach = roaches.CockRoach.GetComponent<CockRoach>();

            // Its first walk over the counter steals nothing; from its next walk on it does.
            Assert.True(FrameLoop.RunUntil(() => roach.WalkSoundEffect.isPlaying, 5f));
            scenes.DropIngredient("Molho");

            // The stolen Molho never reaches the pizza. The cockroach shows Molho's menu icon and
            // plays its run sound, and the icon is hidden again within 2.5 s.
            Assert.Empty(Game.ovenController.pizza.ListOfIngredients);
            Assert.True(roach.icon.activeSelf);
            Assert.Same(GameController.Instance.Configuration.Pizzas.FindIngredient("Molho").MenuIcon, roach.icon.GetComponent<Image>().sprite);
            Assert.True(roach.RunSoundEffect.isPlaying);
            FrameLoop.Run(2.5f);
            Assert.False(roach.icon.activeSelf);

            // Once it has left, the ingredient lands on the pizza.
            scenes.DropIngredient("Molho");
            Assert.Equal("Molho", Assert.Single(Game.ovenController.pizza.ListOfIngredients).Name);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void TurboOvenOverTwoTimers_BakesTwoPizzasAtOnce()
        {
            GameConfiguration config = GameController.Instance.Configuration;
            // Owning TurboOven with two oven timers lets two pizzas bake at once. No frames run
            // between pushes beyond WaitForOrder, so the third push finds the oven full.
            Player.SetImprovementDisplay(config.Improvements.First(i => i.ID == "TurboOven"), config);
            scenes.OvenTimers = 2;
            scenes.StartNightFromMenu();
            QueueController queue = Game.pizzaStreamController.queue;
            for (int i = 0; i < 3; i++)
            {
                scenes.WaitForOrder();
                scenes.MakePizza(queue.CurrentRecipe);
                Assert.Equal(i < 2 ? OvenController.PizzaCheck.ValidPizza : OvenController.PizzaCheck.FullOven, scenes.PushToOven());
            }
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void IngredientTouchedOnThePizza_ForOneFrame_LandsOnIt()
        {
            scenes.StartNightFromMenu();
            // The sauce is selected first, so the single-frame touch on the pizza point drops
            // Molho there.
            Game.ingredientController.Sauce.SelectIngredient();
            Input.SetTouches(new Vector2(540, 960));
            FrameLoop.Step();
            Input.SetTouches();
            FrameLoop.Run(0.1f);
            Assert.Equal("Molho", Assert.Single(Game.ovenController.pizza.ListOfIngredients).Name);
            GameHost.AssertNoErrors();
        }

        [Fact]
        public void SevenOrdersWaiting_QueueHurriesUp_MarkersBlink_UntilFewerWait()
        {
            UnityEngine.Random.InitState(3);
            Player.PlayerSawCockRoach();
            // Seed 3 and four level moves give a night where orders pile up faster than they are
            // served.
            for (int i = 0; i < 4; i++) Player.ContinueToNextLevel();
            scenes.StartNight();
            QueueController queue = Game.pizzaStreamController.queue;
            int waiting = 0;
            // The handler stores the number of orders reported on each enqueue, so waiting tracks
            // the latest count.
            queue.OnEnqueueOrder += n => waiting = n;

            Assert.True(FrameLoop.RunUntil(() => waiting >= queue.HurryUpNumber, 40f), "orders " + waiting);
            FrameLoop.Run(0.25f);
            Assert.True(Game.IsRunning);
            // Markers at full opacity are the ones in use. Their number must equal the waiting
            // count, and each must be tinted off its default colour.
            QueueMarker[] used = queue.Slots.Where(m => m.GetComponent<CanvasGroup>().alpha == 1).ToArray();
            Assert.Equal(waiting, used.Length);
            Assert.All(used, m => Assert.NotEqual(m.DefaultColor, m.GetComponent<Image>().color));
            Assert.True(queue.HurryUp.GetComponent<Image>().enabled);

            // Served down to six waiting orders, the blinking stops.
            for (int served = waiting; served >= queue.HurryUpNumber; served--)
            {
                Assert.All(queue.Slots.Where(m => m.GetComponent<CanvasGroup>().alpha == 1), m => Assert.NotEqual(m.DefaultColor, m.GetComponent<Image>().color));
                // Any cockroach is killed before each serve, since one on the counter can steal a
                // dropped ingredient, as the stealing test shows.
                if (Game.cockroachController.CockRoach != null) Game.cockroachController.CockRoach.GetComponent<CockRoach>().KillCockRoach();
                scenes.Serve(queue.CurrentRecipe);
            }
            // Once fewer than HurryUpNumber orders wait, every marker is back to its default
            // colour.
            Assert.All(queue.Slots, m => Assert.Equal(m.DefaultColor, m.GetComponent<Image>().color));
            GameHost.AssertNoErrors();
        }
    }
}
