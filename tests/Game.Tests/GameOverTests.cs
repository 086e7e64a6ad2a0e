using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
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
        readonly GameHost host = new GameHost();

        public GameOverTests()
        {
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
            GameController.Instance.Configuration.ChanceToCallPromoVideo = 1f;

            scenes.StartNight();
            // The second night opens with its tutorial overlay; its button closes it.
            Assert.True(scenes.Night.tutorial.overlay.activeSelf);
            scenes.Night.tutorial.CallBackResourceInfo();
            Assert.True(GamePlayController.Instance.IsRunning);

            // Nobody serves: the night's 45 seconds run out.
            FrameLoop.Run(46f);
            Assert.False(GamePlayController.Instance.IsRunning);
            Assert.Equal(LanguageManager.Get("GAME_TIMEOUT"), scenes.Night.gameOverMessage.text);

            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_GameOver
                && !InterfaceControllerManager.Instance.isLoading, 20f), GameHost.Errors());
            FrameLoop.Run(3f);

            GameOverScreen screen = scenes.Over;
            Assert.True(GamePlayController.Instance == null);
            Assert.Equal(moneyBefore.ToString(), screen.money.text);
            Assert.Equal(1f, screen.controller.BtnYes.transform.localScale.x, 3);
            // A lost second night still moves the story on (its level continues on lose).
            Assert.Equal(2, PlayerDataManager.Instance.levelID);

            // The offer: the video panel with a power-up, not the purchase panel.
            Assert.True(screen.controller.PowerUpVideo.activeSelf);
            Assert.False(screen.controller.PowerUpAdvertise.activeSelf);
            PowerUp offered = GameController.Instance.Configuration.PowerUps
                .Single(p => LanguageManager.Get("POWERUP_" + p.ID) == screen.controller.PowerUpVideoLabel.text);
            int owned = PlayerDataManager.Instance.AvailablePowerUpsIds.Count(id => id == offered.ID);

            screen.controller.OpenVideo();
            FrameLoop.Run(0.5f);

            Assert.Equal(new[] { GameController.Instance.Configuration.RewardPromoVideoZone }, Advertisement.Shown.ToArray());
            Assert.False(screen.controller.PowerUpVideo.activeSelf);
            Assert.Equal(owned + 1, PlayerDataManager.Instance.AvailablePowerUpsIds.Count(id => id == offered.ID));
            Assert.Equal(PlayerDataManager.Instance.Money, moneyBefore);
            Assert.Equal(LanguageManager.Get("NOTIFICATION_RECEIVEPOWERUP", screen.controller.PowerUpVideoLabel.text),
                screen.controller.canvas.GetComponentInChildren<notificationAlert>().label.text);

            screen.controller.PlayAgain();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_MainMenu
                && !InterfaceControllerManager.Instance.isLoading, 20f));
            Assert.Empty(FrameLoop.Exceptions);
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
            scenes.DropIngredient("Molho");
            scenes.DropIngredient("Queijo");
            scenes.DropIngredient("Tomate");
            scenes.SwipePizzaToOven();
            FrameLoop.Run(4f);
            int nightXP = GamePlayController.Instance.scoreXP;
            Assert.True(nightXP > 0 && GamePlayController.Instance.scoreMoney > 0);

            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_GameOver
                && !InterfaceControllerManager.Instance.isLoading, 60f), GameHost.Errors());
            FrameLoop.Run(6f);

            int kept = (int)(nightXP * GameController.Instance.Configuration.factorGameOverScoreWin);
            Assert.True(kept > 0);
            Assert.Equal(xp + kept, player.XP);
            Assert.Equal(money, player.Money);
            Slider bar = scenes.Over.controller.LevelBar.progressToNextLevel;
            Assert.Equal(player.XP, bar.value, 3);
            Assert.Equal(nivel, player.Nivel);
            Assert.Equal(cookingPoints, player.CoockingPoints);
            Assert.Equal(LanguageManager.Get("GAME_LEVELNUM_PREFIX", nivel), scenes.Over.controller.LevelBar.lblNivel.text);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NoVideoReady_PurchaseOffer_PaysWithCoinsOrShowsTheNoMoneyAlert(bool hasCoins)
        {
            Advertisement.Ready = false;
            GameOverScreen screen = LoseSecondNightByFullQueue();
            GameOverController c = screen.controller;
            Assert.False(c.PowerUpVideo.activeSelf);
            Assert.True(c.PowerUpAdvertise.activeSelf);
            PowerUp offered = GameController.Instance.Configuration.PowerUps.Single(p => p.Price.ToString() == c.PowerUpAdvertisePrice.text
                && LanguageManager.Get("POWERUP_ADVERTISETITLE", LanguageManager.Get("POWERUP_" + p.ID)) == c.PowerUpAdvertiseTitle.text);
            PlayerDataManager player = PlayerDataManager.Instance;
            if (!hasCoins) player.SpendMoney(player.Money - offered.Price + 1);
            int money = player.Money;
            int owned = player.AvailablePowerUpsIds.Count(id => id == offered.ID);

            c.BuyPowerUp();
            FrameLoop.Run(1f);
            windowAlertGuest confirm = c.canvas.GetComponentInChildren<windowAlertGuest>();
            Assert.Equal(LanguageManager.Get("GUEST_BILLINGCONFIRM"), confirm.label.text);
            confirm.confirmForm();
            FrameLoop.Run(2f);

            windowAlert noMoney = c.canvas.GetComponentInChildren<windowAlert>();
            if (hasCoins)
            {
                Assert.Null(noMoney);
                Assert.Equal(money - offered.Price, player.Money);
                Assert.Equal(owned + 1, player.AvailablePowerUpsIds.Count(id => id == offered.ID));
                Assert.Equal(player.Money.ToString(), screen.money.text);
            }
            else
            {
                Assert.Equal(LanguageManager.Get("ERROR_NOTENOUGHTMONEY"), noMoney.label.text);
                Assert.Equal(money, player.Money);
                Assert.Equal(owned, player.AvailablePowerUpsIds.Count(id => id == offered.ID));
            }
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Theory]
        [InlineData(ShowResult.Skipped, "NOTIFICATION_VIDEO_NOT_WATCHED")]
        [InlineData(ShowResult.Failed, "NOTIFICATION_FAIL_VIDEO")]
        public void VideoNotFinished_NoPowerUp_PlayerIsTold(ShowResult result, string notification)
        {
            GameController.Instance.Configuration.ChanceToCallPromoVideo = 1f;
            GameOverController c = LoseSecondNightByFullQueue().controller;
            List<string> owned = new List<string>(PlayerDataManager.Instance.AvailablePowerUpsIds);
            Advertisement.NextResult = result;

            c.OpenVideo();
            FrameLoop.Run(0.5f);

            Assert.Equal(owned, PlayerDataManager.Instance.AvailablePowerUpsIds);
            Assert.Equal(LanguageManager.Get(notification), c.canvas.GetComponentInChildren<notificationAlert>().label.text);
            Assert.Empty(FrameLoop.Exceptions);
        }

        /// <summary>
        /// The second night (its timer left running) with a short queue: the orders of its two
        /// streams do not fit, the night is lost and the game-over screen opens.
        /// </summary>
        GameOverScreen LoseSecondNightByFullQueue()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.QueueSlots = 3;
            NightScenes.AdvanceToNight(1);
            scenes.StartNight();
            scenes.Night.tutorial.CallBackResourceInfo();

            FrameLoop.Run(16f);
            Assert.False(GamePlayController.Instance.IsRunning);
            Assert.Equal(LanguageManager.Get("GAME_FULLQUEUE"), scenes.Night.gameOverMessage.text);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_GameOver
                && !InterfaceControllerManager.Instance.isLoading, 20f), GameHost.Errors());
            FrameLoop.Run(3f);
            return scenes.Over;
        }
    }

    /// <summary>The gameplay scene's objects, as the scene holds them.</summary>
    public class NightObjects
    {
        public GamePlayController gameplay;
        public TutorialController tutorial;
        public TutorialSlider firstSteps, resources;
        public PizzaController pizza;
        public OvenController oven;
        public QueueController queue;
        public IngredientController closet;
        public CockRoachController cockroaches;
        public RecipeDisplayController recipe;
        public PowerUpController powerUps;
        public Text gameOverMessage;
        public GameObject helpScreenPrefab;
    }

    /// <summary>The game-over scene's objects.</summary>
    public class GameOverScreen
    {
        public GameOverController controller;
        public Text money;
    }

    /// <summary>
    /// Scene building for the night and the game-over screen (J2's helper): the menu scenes get a
    /// canvas set up as their controllers do, "main" gets the gameplay scene, "GameOver" its screen.
    /// </summary>
    public class NightScenes
    {
        public NightObjects Night;
        public GameOverScreen Over;
        public int QueueSlots = 8;
        public bool ActiveTutorial = true;

        public static NightScenes Launch(GameHost host)
        {
            NightScenes s = new NightScenes();
            host.Launch(SystemLanguage.English, s.Build);
            return s;
        }

        /// <summary>When set, the main menu scene is built with its controller (for its overlays).</summary>
        public bool RealMenu;
        public MainMenuController Menu;

        void Build(string scene)
        {
            if (scene == InterfaceControllerManager.scene_GamePlay) Night = BuildNight();
            else if (scene == InterfaceControllerManager.scene_GameOver) Over = BuildGameOver();
            else if (scene == InterfaceControllerManager.scene_MainMenu && RealMenu) Menu = BuildMenu();
            else GameController.SetUp(Canvas());
        }

        /// <summary>A new start of the app, with these scenes.</summary>
        public void Relaunch(GameHost host)
        {
            host.Launch(SystemLanguage.English, Build);
        }

        /// <summary>The start menu's button to the main menu.</summary>
        public void OpenMainMenu()
        {
            if (SceneManager.GetActiveScene().name != InterfaceControllerManager.scene_MainMenu)
                InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_MainMenu);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_MainMenu
                && !InterfaceControllerManager.Instance.isLoading, 20f), GameHost.Errors());
            FrameLoop.Run(2f);
        }

        /// <summary>
        /// The start menu's pizza rush button (or its tutorial button) opens the rush lobby; the
        /// lobby's play loads the rush night.
        /// </summary>
        public void StartRush(bool tutorialButton)
        {
            GameObject menuObj = new GameObject("StartMenu");
            menuObj.SetActive(false);
            StartMenuController menu = menuObj.AddComponent<StartMenuController>();
            menu.ConfirmSound = menuObj.AddComponent<SoundEffect>();
            if (tutorialButton) menu.ForceTutorial();
            else
            {
                PlayerPrefs.SetInt("EnabledPizzaRush", 1);
                menu.startPizzaRush();
            }
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_GameOverRush
                && !InterfaceControllerManager.Instance.isLoading, 20f));
            InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_GamePlay, true);
            Assert.True(FrameLoop.RunUntil(() => GamePlayController.Instance != null && !InterfaceControllerManager.Instance.isLoading, 20f), GameHost.Errors());
            FrameLoop.Run(1f);
        }

        /// <summary>The menu's start button: the night loads behind the logo animation.</summary>
        public void StartNight(List<PowerUp> powerUps = null)
        {
            InterfaceControllerManager.Instance.loadlevel(InterfaceControllerManager.scene_GamePlay, Logo(), powerUps);
            Assert.True(FrameLoop.RunUntil(() => GamePlayController.Instance != null && !InterfaceControllerManager.Instance.isLoading, 30f), GameHost.Errors());
            FrameLoop.Run(1f);
        }

        /// <summary>
        /// The player touches the ingredient's slot in the closet and flicks it onto the pizza.
        /// </summary>
        public void DropIngredient(string name)
        {
            IngredientController closet = Night.closet;
            IngredientSlot slot = new[] { closet.Sauce, closet.Cheese }.Concat(closet.Slots)
                .First(s => s.gameObject.activeSelf && s.CurrentIngredient != null && s.CurrentIngredient.Name == name);
            slot.SelectIngredient();
            Input.SetTouches(new Vector2(540, 300));
            FrameLoop.Step();
            Input.SetTouches(new Vector2(540, 1500));
            FrameLoop.Step();
            Input.SetTouches();
            FrameLoop.Step();
        }

        /// <summary>The player swipes the pizza up from the screen's centre into the oven.</summary>
        public void SwipePizzaToOven()
        {
            Input.SetMouse(new Vector3(540, 960, 0), true);
            FrameLoop.Step();
            Input.SetMouse(new Vector3(540, 1200, 0), true);
            FrameLoop.Step();
            Input.SetMouse(new Vector3(540, 1200, 0), false);
            FrameLoop.Step();
            FrameLoop.Run(1f);
        }

        public static void AdvanceToNight(int levelID)
        {
            while (PlayerDataManager.Instance.levelID < levelID)
                PlayerDataManager.Instance.ContinueToNextLevel();
            PlayerDataManager.Instance.SetLevel(GameController.Instance.Configuration);
        }

        // ---- the gameplay scene -----------------------------------------------------------------

        NightObjects BuildNight()
        {
            NightObjects n = new NightObjects();
            GameObject canvas = Canvas();
            canvas.SetActive(false);
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            // Prefabs the scene's fields point at: kept under an inactive holder, as assets.
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            GameObject gpObj = UI("GamePlay", canvas);
            Text nivelText = Txt("Nivel", canvas);
            n.gameOverMessage = Txt("GameOverMessage", canvas);
            Image ovenLines = UI("OvenLines", canvas, typeof(Image)).GetComponent<Image>();

            GameObject feedback = UI("FeedBack", canvas, typeof(CanvasGroup));
            FeedBackMessageController feedbackMessage = feedback.AddComponent<FeedBackMessageController>();
            feedbackMessage.MessageTexts = Enumerable.Range(0, 5).Select(i => UI("msg" + i, feedback, typeof(Text))).ToList();

            // Queue and streams.
            GameObject hurry = UI("HurryUp", canvas, typeof(Image), typeof(Animator));
            HurryUpController hurryUp = hurry.AddComponent<HurryUpController>();
            GameObject queueObj = UI("Queue", canvas, typeof(AudioSource));
            QueueController queue = queueObj.AddComponent<QueueController>();
            n.queue = queue;
            queue.HurryUp = hurryUp;
            queue.Slots = new List<QueueMarker>();
            for (int i = 0; i < QueueSlots; i++)
            {
                GameObject m = UI("Marker" + i, queueObj, typeof(Image), typeof(CanvasGroup), typeof(Animator));
                m.transform.localPosition = new Vector3(100 * i, 0, 0);
                QueueMarker marker = m.AddComponent<QueueMarker>();
                marker.Controller = queue;
                queue.Slots.Add(marker);
            }
            GameObject streams = UI("Streams", canvas);
            PizzaStreamController streamController = streams.AddComponent<PizzaStreamController>();
            streamController.queue = queue;

            // Night timer.
            GameObject timerObj = UI("NightTimer", canvas, typeof(Image));
            GameObject progress = UI("Progress", timerObj, typeof(Image));
            NightTimer timer = timerObj.AddComponent<NightTimer>();
            timer.SpriteOverlay = progress.GetComponent<Image>();
            timer.HurryUpEffect = hurryUp;
            GameObject bonusAnim = UI("BonusAnimation", timerObj, typeof(CanvasGroup), typeof(AudioSource), typeof(Animator));
            NightTimerBonusAnimation bonusAnimation = bonusAnim.AddComponent<NightTimerBonusAnimation>();
            bonusAnimation.Timer = timer.SpriteOverlay;
            bonusAnimation.Container = UI("Container", bonusAnim).GetComponent<RectTransform>();
            bonusAnimation.ProgressSprite = UI("ProgressSprite", bonusAnim, typeof(Image)).GetComponent<Image>();
            bonusAnimation.combo = UI("Combo", prefabs, typeof(Text));
            bonusAnimation.Coin = UI("Coin", bonusAnim);
            bonusAnimation.Hit = UI("Hit", bonusAnim);
            timer.BonusAnimation = bonusAnimation;

            // Scores and bonus bar.
            GameObject perf = UI("Performance", canvas);
            LevelPerformanceController performance = perf.AddComponent<LevelPerformanceController>();
            performance.TextScoreMoney = CounterUI("Money", perf);
            performance.TextScoreXP = CounterUI("XP", perf);
            performance.TextScorePoints = CounterUI("Points", perf);
            performance.MoneyBonus = UI("MoneyBonus", perf, typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();

            GameObject bonusObj = UI("BonusBar", canvas, typeof(CanvasGroup), typeof(Animator));
            BonusBarController bonus = bonusObj.AddComponent<BonusBarController>();
            bonus.BonusBar = UI("Bar", bonusObj, typeof(Image)).GetComponent<Image>();
            bonus.BonusValueText = Txt("Value", bonusObj);
            bonus.BonusCountEffect = UI("Count", bonusObj, typeof(CanvasGroup), typeof(Text)).GetComponent<CanvasGroup>();
            bonus.BonusCountEmitter = UI("Emitter", bonusObj, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            bonus.TargetBonus = UI("Target", bonusObj);
            bonus.audiosourceCombo = bonusObj.AddComponent<AudioSource>();
            bonus.audiosourceGotXp = bonus.audiosourceCombo;
            bonus.BonusMissSounds = Sound(bonusObj);
            performance.Pizza = null;

            // Cockroaches.
            GameObject roaches = UI("CockRoaches", canvas);
            CockRoachController cockroach = roaches.AddComponent<CockRoachController>();
            n.cockroaches = cockroach;
            cockroach.ColliderTransform = UI("Counter", roaches).GetComponent<RectTransform>();
            cockroach.minCockRoachSpeed = 1;
            cockroach.maxCockRoachSpeed = 2;
            GameObject roach = UI("CockRoach", prefabs, typeof(Image), typeof(Animator), typeof(SoundEffect), typeof(AudioSource));
            CockRoach roachScript = roach.AddComponent<CockRoach>();
            roachScript.icon = UI("Icon", roach);
            roachScript.touchIcon = UI("Touch", roach);
            roachScript.GiftIcon = UI("Gift", roach);
            roachScript.Watchout = UI("Watchout", roach);
            roachScript.RunSoundEffect = roachScript.InSoundEffect = roachScript.WalkSoundEffect = roach.GetComponent<AudioSource>();
            cockroach.CockRoachPrefab = roach;

            // Pizza and oven.
            // The pizza's touch area: a square of 2 world units around the screen's centre.
            GameObject pizzaObj = UI("Pizza", canvas, typeof(PolygonCollider2D));
            pizzaObj.tag = "Pizza";
            pizzaObj.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1) };
            PizzaController pizza = pizzaObj.AddComponent<PizzaController>();
            n.pizza = pizza;
            pizza.Dough = UI("Dough", pizzaObj, typeof(Animator), typeof(CanvasGroup));
            pizza.Molho = UI("Molho", pizzaObj, typeof(Image), typeof(Animator));
            pizza.Queijo = UI("Queijo", pizzaObj, typeof(Image), typeof(Animator));
            pizza.Chocolate = UI("Chocolate", pizzaObj, typeof(Image), typeof(Animator));
            pizza.Slots = Enumerable.Range(0, 8).Select(i => UI("Slot" + i, pizzaObj, typeof(Image), typeof(Animator))).ToList();
            pizza.WrongPizza = UI("Wrong", pizzaObj, typeof(Animator));
            pizza.PizzaSupport = UI("Support", pizzaObj).GetComponent<RectTransform>();
            pizza.DoughAnimations = UI("DoughAnimations", pizzaObj, typeof(Animator));
            pizza.OnBurnVoices = new[] { Sound(pizzaObj) };
            pizza.WrongPizzaSound = Sound(pizzaObj);
            pizza.queue = queue;
            pizza.cockroachcontroller = cockroach;

            GameObject ovenObj = UI("Oven", canvas, typeof(AudioSource));
            OvenController oven = ovenObj.AddComponent<OvenController>();
            n.oven = oven;
            oven.pizza = pizza;
            oven.Queue = queue;
            oven.bonusBar = bonus;
            oven.soundeffect = ovenObj.GetComponent<AudioSource>();
            oven.OvenContainer = UI("Container", ovenObj);
            oven.TimersParent = UI("Timers", ovenObj);
            oven.Coin = UI("Coin", ovenObj);
            oven.timers = new List<OvenTimer>();
            for (int i = 0; i < 3; i++)
            {
                GameObject t = UI("Timer" + i, oven.TimersParent, typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
                OvenTimer ot = t.AddComponent<OvenTimer>();
                ot.SpriteOverlay = UI("Overlay", t, typeof(Image)).GetComponent<Image>();
                ot.DonePizza = UI("DonePizza", t, typeof(Text)).GetComponent<RectTransform>();
                UI("Bonus", ot.DonePizza.gameObject, typeof(Image));
                oven.timers.Add(ot);
            }
            pizza.Oven = oven;

            // Ingredients closet.
            GameObject closetObj = UI("Closet", canvas);
            IngredientController closet = closetObj.AddComponent<IngredientController>();
            n.closet = closet;
            GameObject item = UI("DraggedItem", canvas, typeof(Image));
            ItemControl dragged = item.AddComponent<ItemControl>();
            dragged.pizzaController = pizza;
            closet.Slots = Enumerable.Range(0, 4).Select(i => IngredientSlotUI("Slot" + i, closetObj, dragged)).ToList();
            closet.Sauce = IngredientSlotUI("Sauce", closetObj, dragged);
            closet.Cheese = IngredientSlotUI("Cheese", closetObj, dragged);
            closet.OtherIngredientsGroup = UI("Others", closetObj, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            closet.Background = UI("Background", closetObj, typeof(Image)).GetComponent<Image>();
            closet.CheeseMoonGlow = UI("MoonGlow", closetObj);

            // The top order's recipe card.
            GameObject recipeObj = UI("Recipe", canvas, typeof(CanvasGroup), typeof(Animator), typeof(AudioSource), typeof(ParticleSystem));
            RecipeDisplayController recipe = recipeObj.AddComponent<RecipeDisplayController>();
            n.recipe = recipe;
            recipe.Slots = Enumerable.Range(0, 8).Select(i =>
            {
                GameObject slot = UI("Slot" + i, recipeObj, typeof(Image));
                slot.AddComponent<SlotRecipeController>().check = UI("Check", slot, typeof(Image));
                return slot;
            }).ToList();
            recipe.Pizza = pizza;
            recipe.BonusBar = bonus;
            recipe.Closet = closet;
            closet.recipe = recipe;
            recipe.currentNameText = Txt("Name", recipeObj);
            recipe.PizzaProfit = Txt("Profit", recipeObj);
            recipe.MoneyLossText = UI("MoneyLoss", recipeObj, typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();
            recipe.RecipeImage = UI("Image", recipeObj);
            recipe.Mask = UI("Mask", recipeObj).GetComponent<RectTransform>();
            recipe.Canvas = recipeObj.GetComponent<CanvasGroup>();
            recipe.AnimatorBurn = recipeObj.GetComponent<Animator>();
            recipe.DropSound = recipe.DropComboSound = recipeObj.GetComponent<AudioSource>();
            recipe.DropSoundComboClips = Enumerable.Range(0, 8).Select(i => new AudioClip()).ToArray();
            recipe.OnDropParticle = recipeObj.GetComponent<ParticleSystem>();

            // Power-ups.
            GameObject powerObj = UI("PowerUps", canvas);
            PowerUpController power = powerObj.AddComponent<PowerUpController>();
            n.powerUps = power;
            power.Slots = Enumerable.Range(0, 3).Select(i => PowerUpSlotUI("PowerSlot" + i, powerObj)).ToList();
            power.nightTimer = timer;
            power.queue = queue;
            power.pizza = pizza;
            power.closet = closet;
            power.bonus = bonus;
            power.FullScreenEffectLayer = UI("FullScreen", powerObj, typeof(Image)).GetComponent<Image>();

            // Tutorial.
            GameObject tutObj = UI("Tutorial", canvas, typeof(Animator));
            TutorialController tutorial = tutObj.AddComponent<TutorialController>();
            n.tutorial = tutorial;
            tutorial.ActiveTutorial = ActiveTutorial;
            tutorial.Pizza = pizza;
            tutorial.Oven = oven;
            tutorial.Closet = closet;
            tutorial.Queue = queue;
            tutorial.bonusBar = bonus;
            tutorial.FirstStepsStates = new List<string> { "Molho", "Queijo", "Tomate", "Forno", "Default" };
            n.firstSteps = Slider("FirstSteps", tutObj, 3);
            tutorial.overlayFirstSteps = n.firstSteps.gameObject;
            n.resources = Slider("Resources", tutObj, 2);
            tutorial.overlay = n.resources.gameObject;
            tutorial.overlayCockRoach = UI("CockRoachOverlay", tutObj, typeof(CanvasGroup));
            tutorial.block = UI("Block", tutObj);
            tutorial.hand = UI("Hand", tutObj);
            tutorial.switchCategoryVegetables = UI("Vegetables", tutObj);
            tutorial.switchCategoryMeat = UI("Meat", tutObj);
            tutorial.switchCategoryOthers = UI("Others", tutObj);
            tutorial.SecondsToActivate = 2;
            tutorial.Abdul = UI("Abdul", tutObj, typeof(CanvasGroup));
            tutorial.Speech = Txt("Speech", tutorial.Abdul);
            tutorial.PowerUpSlot1 = power.Slots[0];

            // The pizza rush's controller, made by the gameplay controller in rush mode.
            GameObject rushObj = UI("PizzaRushController", prefabs);
            PizzaRushController rush = rushObj.AddComponent<PizzaRushController>();
            rush.RushConfiguration = Resources.Load<PizzaRushConfiguration>("PizzaRushConfiguration");
            rush.ForceTutorial = false;
            // Serialized lists, empty as the inspector keeps them.
            rush.AvailableRecipes = new List<Recipe>();
            rush.AvailableIngredientsName = new List<string>();
            rush.LevelUpText = Txt("LevelUp", rushObj);
            rush.SkipButton = UI("Skip", rushObj, typeof(Image), typeof(Button)).GetComponent<Button>();
            GameObject unlock = UI("IngredientsUnlock", rushObj, typeof(SoundEffect), typeof(AudioSource), typeof(CanvasGroup));
            rush.IngredientsUnlock = unlock.AddComponent<IngredientsUnlock>();
            rush.IngredientsUnlock.box = UI("Box", unlock, typeof(CanvasGroup));
            rush.IngredientsUnlock.ingredientPrefab = UI("Ingredient", prefabs, typeof(Image), typeof(CanvasGroup));

            // The pause menu's help screen, put under the options popup.
            GameObject help = UI("HelpScreen", prefabs);
            HelpScreenController helpScreen = help.AddComponent<HelpScreenController>();
            helpScreen.Fades = Enumerable.Range(0, 2).Select(i => new HelpScreenController.CanvasGroupFadeIn
            {
                CanvasGroup = UI("Page" + i, help, typeof(CanvasGroup)).GetComponent<CanvasGroup>(),
                Duration = 0.5f,
                Delay = 1 + i,
            }).ToArray();
            n.helpScreenPrefab = help;

            // The gameplay controller starts after the scene's other scripts (the rush starts in its
            // Start and needs them ready), so it is added last.
            GamePlayController gp = gpObj.AddComponent<GamePlayController>();
            n.gameplay = gp;
            gp.canvas = canvas;
            gp.CustomIngredientsListAvaiable = new List<string>();
            gp.Gift = new List<PowerUp>();
            gp.NivelText = nivelText;
            gp.GameOverMessageText = n.gameOverMessage;
            gp.OvenLinesOverlay = ovenLines;
            gp.FeedBackMessage = feedbackMessage;
            gp.pizzaStreamController = streamController;
            gp.nightTimer = timer;
            gp.levelPerformance = performance;
            gp.bonusBar = bonus;
            gp.cockroachController = cockroach;
            gp.ovenController = oven;
            gp.ingredientController = closet;
            gp.recipeController = recipe;
            gp.powerUpController = power;
            gp.tutorial = tutorial;
            gp.PizzaRushControllerPrefab = rushObj;
            gp.HelpScreenPrefab = help;

            canvas.SetActive(true);
            return n;
        }

        // ---- the main menu scene (what its start and its overlays reach) ---------------------------

        MainMenuController BuildMenu()
        {
            GameObject canvas = Canvas();
            canvas.SetActive(false);
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            GameObject root = UI("MainMenu", canvas);
            GameObject center = UI("Center", root, typeof(CanvasGroup));
            ShowableRectTransform exit = Showable("Exit", root);
            ShowableRectTransform progressDisplay = Showable("ProgressDisplay", root);
            ShowableRectTransform top = Showable("Top", root);
            ShowableRectTransform zoom = Showable("Zoom", root);
            zoom.gameObject.AddComponent<CanvasGroup>();
            zoom.gameObject.AddComponent<Image>();
            GameObject storeRow = UI("StoreRow", root);
            GameObject getResources = ButtonWithIcon("GetResources", storeRow);
            GameObject buyItem = ButtonWithIcon("BuyItem", storeRow);
            buyItem.AddComponent<CanvasGroup>();

            GameObject pizzaria = UI("Pizzaria", root);
            PizzariaController p = pizzaria.AddComponent<PizzariaController>();
            p.slots = new List<SlotController>();
            p.Timer = UI("Timer", pizzaria, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            p.MoneyBag = UI("MoneyBag", pizzaria, typeof(UnityEngine.EventSystems.EventTrigger));
            p.RoofTransform = UI("Roof", pizzaria).transform;

            // Its panels (ShowableRectTransform) start before it shows them: the controller comes last.
            GameObject menuObj = UI("MainMenuController", canvas);
            MainMenuController m = menuObj.AddComponent<MainMenuController>();
            m.canvas = canvas;
            m.NewFloor = UI("NewFloor", root);
            m.MoreCoins = UI("MoreCoins", root, typeof(Button));
            m.Money = CounterUI("Money", root);
            m.MoneyCenter = CounterUI("MoneyCenter", root);
            m.lblNight = Txt("Night", root);
            m.lblCookingPoints = Txt("CookingPoints", root);
            m.lblNivel = Txt("Nivel", root);
            m.lblNextLevel = Txt("NextLevel", root);
            m.progressToNextLevel = UI("Progress", root, typeof(Slider)).GetComponent<Slider>();
            m.Fireworks = UI("Fireworks", root);
            m.center = center;
            m.btnStartContainer = UI("Start", center, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            m.btnExit = exit;
            m.progressDisplay = progressDisplay;
            m.TopInterface = top;
            m.btnZoom = zoom;
            m.TopHorizontalLayoutTransform = UI("TopRow", root).GetComponent<RectTransform>();
            m.StoreHorizontalLayoutTransform = storeRow.GetComponent<RectTransform>();
            m.GetResourcesButton = m.btnGetResources = getResources;
            m.btnBuyItem = buyItem;
            m.btnSlide = UI("Slide", root);
            m.OverlayLeft = Overlay("OverlayLeft", prefabs);
            m.OverlayRight = Overlay("OverlayRight", prefabs);
            m.Pizzaria = p;

            canvas.SetActive(true);
            return m;
        }

        static ShowableRectTransform Showable(string name, GameObject parent)
        {
            ShowableRectTransform s = UI(name, parent).AddComponent<ShowableRectTransform>();
            s.ToBeDisabledObjects = new GameObject[0];
            s.Duration = 0.5f;
            return s;
        }

        static GameObject ButtonWithIcon(string name, GameObject parent)
        {
            GameObject go = UI(name, parent, typeof(Image), typeof(Button));
            UI("Label", go, typeof(Text));
            UI("Icon", go, typeof(Image));
            return go;
        }

        static GameObject Overlay(string name, GameObject parent)
        {
            GameObject go = UI(name, parent, typeof(Image), typeof(CanvasGroup));
            OverlayTutorial overlay = go.AddComponent<OverlayTutorial>();
            overlay.textMessage = Txt("Message", go);
            // Serialized strings are empty, never null; the menu sets the key for each message.
            overlay.textMessage.gameObject.AddComponent<TextMultilanguage>().key = string.Empty;
            return go;
        }

        // ---- the game-over scene ----------------------------------------------------------------

        GameOverScreen BuildGameOver()
        {
            GameOverScreen s = new GameOverScreen();
            GameObject canvas = Canvas();
            canvas.SetActive(false);
            GameObject root = UI("GameOver", canvas, typeof(AudioSource));
            GameOverController c = root.AddComponent<GameOverController>();
            s.controller = c;
            c.canvas = canvas;
            c.CharImage = UI("Char", root, typeof(Animator)).GetComponent<Animator>();
            c.BtnYes = UI("BtnYes", root, typeof(Image), typeof(Button)).GetComponent<Button>();

            GameObject bar = UI("LevelBar", root, typeof(SoundEffect));
            LevelBarController levelBar = bar.AddComponent<LevelBarController>();
            levelBar.levelBar = UI("Bar", bar, typeof(CanvasGroup));
            levelBar.progressToNextLevel = UI("Slider", levelBar.levelBar, typeof(Slider)).GetComponent<Slider>();
            levelBar.lblNivel = Txt("Nivel", levelBar.levelBar);
            levelBar.lblBonusMultiplier = Txt("Multiplier", bar);
            levelBar.levelup = UI("LevelUp", bar, typeof(Text));
            levelBar.cplevelUp = UI("CookingPoint", bar, typeof(Image), typeof(CanvasGroup));
            levelBar.cplevelUpTarget = UI("CookingPointTarget", bar);
            c.LevelBar = levelBar;

            c.PowerUpVideo = UI("PowerUpVideo", root, typeof(CanvasGroup));
            c.PowerUpVideoLabel = Txt("Label", c.PowerUpVideo);
            c.PowerUpVideoIcone = UI("Icon", c.PowerUpVideo, typeof(Image)).GetComponent<Image>();
            c.PowerUpInfo = UI("PowerUpInfo", root, typeof(CanvasGroup));
            c.PowerUpInfoLabel = Txt("Label", c.PowerUpInfo);
            c.PowerUpInfoTitle = Txt("Title", c.PowerUpInfo);
            c.PowerUpInfoIcone = UI("Icon", c.PowerUpInfo, typeof(Image)).GetComponent<Image>();
            c.PowerUpAdvertise = UI("PowerUpAdvertise", root, typeof(CanvasGroup));
            c.PowerUpAdvertiseLabel = Txt("Label", c.PowerUpAdvertise);
            c.PowerUpAdvertiseTitle = Txt("Title", c.PowerUpAdvertise);
            c.PowerUpAdvertisePrice = Txt("Price", c.PowerUpAdvertise);
            c.PowerUpAdvertiseIcone = UI("Icon", c.PowerUpAdvertise, typeof(Image)).GetComponent<Image>();
            c.Money = CounterUI("Money", root);
            s.money = c.Money.GetComponent<Text>();

            canvas.SetActive(true);
            return s;
        }

        // ---- pieces -----------------------------------------------------------------------------

        static GameObject Canvas()
        {
            return UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
        }

        static TutorialSlider Slider(string name, GameObject parent, int slides)
        {
            GameObject go = UI(name, parent, typeof(AudioSource));
            TutorialSlider slider = go.AddComponent<TutorialSlider>();
            slider.ClickSound = go.GetComponent<AudioSource>();
            slider.slides = Enumerable.Range(0, slides).Select(i => UI("Slide" + i, go, typeof(CanvasGroup)).GetComponent<CanvasGroup>()).ToList();
            return slider;
        }

        static IngredientSlot IngredientSlotUI(string name, GameObject parent, ItemControl item)
        {
            GameObject go = UI(name, parent, typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
            IngredientSlot slot = go.AddComponent<IngredientSlot>();
            slot.Item = item;
            slot.AudioSourceRef = go.GetComponent<AudioSource>();
            return slot;
        }

        static PowerUpSlot PowerUpSlotUI(string name, GameObject parent)
        {
            GameObject go = UI(name, parent, typeof(CanvasGroup), typeof(AudioSource));
            PowerUpSlot slot = go.AddComponent<PowerUpSlot>();
            slot.OnActivateEffect = UI("Effect", go, typeof(Image)).GetComponent<Image>();
            slot.TimerOverlay = UI("Timer", go, typeof(Image)).GetComponent<Image>();
            slot.ImageOverlay = UI("Overlay", go, typeof(Image)).GetComponent<Image>();
            slot.ImageBackground = UI("Background", go, typeof(Image)).GetComponent<Image>();
            slot.AmountText = Txt("Amount", go);
            return slot;
        }

        static Counter CounterUI(string name, GameObject parent)
        {
            GameObject go = UI(name, parent, typeof(Text));
            Counter counter = go.AddComponent<Counter>();
            counter.Mask = "{0}";
            return counter;
        }

        static RandomSound Sound(GameObject go)
        {
            AudioSource source = go.GetComponent<AudioSource>() ?? go.AddComponent<AudioSource>();
            return new RandomSound { Sounds = new[] { new AudioClip() }, Source = source };
        }

        static Text Txt(string name, GameObject parent)
        {
            return UI(name, parent, typeof(Text)).GetComponent<Text>();
        }

        static LogoAnimation Logo()
        {
            GameObject go = new GameObject("Logo");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            LogoAnimation logo = go.AddComponent<LogoAnimation>();
            logo.logo = UI("logo", go, typeof(Image));
            logo.label = Txt("label", go);
            logo.LoadingCanvas = UI("loading", go, typeof(Canvas)).GetComponent<Canvas>();
            logo.LoadingBar = UI("bar", logo.LoadingCanvas.gameObject, typeof(Scrollbar)).GetComponent<Scrollbar>();
            logo.particle = UI("particle", go, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            logo.LoadingTimeLimits = new FloatRange { Min = 2f, Max = 4f };
            go.SetActive(true);
            return logo;
        }

        public static GameObject UI(string name, GameObject parent, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            foreach (Type t in components) go.AddComponent(t);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
