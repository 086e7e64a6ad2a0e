using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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
    static readonly System.IO.StringWriter log = new System.IO.StringWriter();
    readonly System.IO.TextWriter console = Console.Out;

    public RushTests()
    {
        log.GetStringBuilder().Clear();
        Console.SetOut(log);
        PlayGamesPlatform.Reset();
        Advertisement.Reset();
        host.Launch(SystemLanguage.English, RushScene.Build);
        // The main menu opens the rush once the player's level reaches it; a player past the
        // story's first nights gets no rush tutorial.
        PlayerPrefs.SetInt("EnabledPizzaRush", 1);
        PlayerDataManager.Instance.ContinueToNextLevel();
        PlayerDataManager.Instance.ContinueToNextLevel();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        PlayGamesPlatform.Reset();
        Advertisement.Reset();
        host.Dispose();
    }

    [Fact]
    public void Rush_PlayedToTheEnd_ScoreCountedBestScoreKeptAndReported()
    {
        RushScene.StartMenu.startPizzaRush();
        RushScene.WaitFor(InterfaceControllerManager.scene_GameOverRush);
        FrameLoop.Run(3f);
        GameOverRushController lobby = RushScene.Lobby;
        Assert.Equal("0", lobby.lbl_Score.text);
        Assert.Equal(LanguageManager.Get("MENU_PLAY"), lobby.lbl_Play.text);
        Assert.False(lobby.LoginButton.gameObject.activeSelf);

        lobby.PlayAgain();
        RushScene.WaitFor(InterfaceControllerManager.scene_GamePlay);
        GamePlayController game = GamePlayController.Instance;
        Assert.True(game.isPizzaRush);
        PizzaRushController rush = game.RushController;
        Assert.Equal(LanguageManager.Get("GAME_LEVELNUM_PREFIXRESUME", 1), game.NivelText.text);

        // The level's new ingredient is shown, then the first order arrives.
        RushScene.UnlockIngredients(rush);
        Assert.Contains("Bacon", rush.AvailableIngredientsName);
        RushScene.WaitForOrder();

        // One pizza made and baked, with the clock run down a while: its points, and its
        // ingredients' seconds on the clock.
        FrameLoop.Run(10f);
        RushScene.WaitForOrder();
        Recipe order = RushScene.Queue.CurrentRecipe;
        int bonus = game.bonusBar.Value;
        RushScene.MakePizza(order);
        RushScene.SwipeIntoOven();
        float clock = 0;
        Assert.True(FrameLoop.RunUntil(() => { if (game.scoreXP > 0) return true; clock = game.nightTimer.SpriteOverlay.fillAmount; return false; }, 10f), "no score" + Errors());
        FrameLoop.Step(0.02f);
        int score = game.scoreXP;
        Assert.True(score >= order.ScoreXp * bonus, score + " < " + order.ScoreXp * bonus);
        float added = order.IngredientsName.Count * rush.RushConfiguration.AmountTimePizzaPerIngredient / rush.RushConfiguration.InitialTimeDuration;
        Assert.InRange(game.nightTimer.SpriteOverlay.fillAmount, clock + added - 0.003f, clock + added + 0.001f);

        // The night clock runs out: game over, then the lobby with the score.
        RushScene.WaitForGameOver();
        lobby = RushScene.Lobby;
        Assert.Equal(score.ToString(), lobby.lbl_Score.text);
        Assert.Equal(LanguageManager.Get("MENU_PLAY_AGAIN"), lobby.lbl_Play.text);
        Assert.Equal(score, PlayerDataManager.Instance.BestScore);
        Assert.Equal(score, PlayGamesPlatform.Scores[Board]["local-player"]);
        RankingNode first = Assert.Single(lobby.RankingContent.GetComponentsInChildren<RankingNode>());
        Assert.Equal("1. Player", first.nameText.text);
        Assert.Equal(score.ToString(), first.score.text);
        Assert.True(Errors() == "", Errors());
    }

    /// <summary>Every order of the first level served: the second level brings its ingredients, recipes and pace.</summary>
    [Fact]
    public void FirstLevelServed_SecondLevelUnlocksItsIngredientsAndRecipes()
    {
        PizzaRushController rush = RushScene.StartRush();
        LevelRush second = rush.RushConfiguration.Levels[1];

        for (int served = 0; rush._currentLevel == 0; served++)
        {
            Assert.True(served < rush.RushConfiguration.Levels[0].TotalRecipes, "still on the first level after " + served + " orders");
            RushScene.WaitForOrder();
            RushScene.MakePizza(RushScene.Queue.CurrentRecipe);
            Assert.True(FrameLoop.RunUntil(() => GamePlayController.Instance.ovenController.IsEmpty(), 10f), "oven busy" + Errors());
            RushScene.SwipeIntoOven();
        }

        Assert.Equal(LanguageManager.Get("GAMEPLAY_LEVELRUSHUP", 2), rush.LevelUpText.text);
        Assert.Equal(LanguageManager.Get("GAME_LEVELNUM_PREFIXRESUME", 2), GamePlayController.Instance.NivelText.text);
        Assert.Equal(second.SpeedFactor, GamePlayController.Instance.nightTimer.SpeedFactor);
        Assert.All(second.UnlockIngredients, i => Assert.Contains(i, rush.AvailableIngredientsName));
        Assert.Equal(new[] { "Tomate", "Bacon", "Marguerita", "Calabresa" }, rush.AvailableRecipes.Select(r => r.ID).ToArray());

        // The unlock box shows the three new ingredients, then the level's orders come.
        Assert.True(FrameLoop.RunUntil(() => rush.IngredientsUnlock.gameObject.activeSelf, 5f), "no unlock box" + Errors());
        PizzaConfiguration pizzas = GameController.Instance.Configuration.Pizzas;
        Assert.True(FrameLoop.RunUntil(() => second.UnlockIngredients.All(i => rush.IngredientsUnlock.GetComponentsInChildren<Image>().Any(im => im.sprite == pizzas.FindIngredient(i).MenuIcon)), 5f),
            "the new ingredients are not shown");
        Assert.True(FrameLoop.RunUntil(() => !rush.IngredientsUnlock.gameObject.activeSelf, 10f), "unlock box stays" + Errors());
        RushScene.WaitForOrder();
        Assert.True(GamePlayController.Instance.IsRunning);
        Assert.True(Errors() == "", Errors());
    }

    /// <summary>A full bonus bar in a rush drops a gift: the rush waits until it is taken, then the power-up fills a free slot.</summary>
    [Fact]
    public void FullBonusBar_GiftPausesTheRush_TakenPowerUpFillsAFreeSlot()
    {
        PizzaRushController rush = RushScene.StartRush();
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
        Assert.True(Errors() == "", Errors());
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
        RushScene.StartMenu.startPizzaRush();
        RushScene.WaitFor(InterfaceControllerManager.scene_GameOverRush);
        FrameLoop.Run(3f);

        GameOverRushController lobby = RushScene.Lobby;
        Assert.Equal("42", lobby.lbl_Score.text);
        Assert.Equal(moon, lobby.Moon.activeSelf);
        Assert.Equal(login, lobby.LoginButton.gameObject.activeSelf);
        Assert.Equal(loader, lobby.Loader.activeSelf);
        Assert.Empty(lobby.RankingContent.GetComponentsInChildren<RankingNode>());
        Assert.True(Errors() == "", Errors());
    }

    /// <summary>
    /// A round under the best score: the best stays (screen, save, leaderboard); leaving after a round
    /// plays the full ad, and a finished one is counted.
    /// </summary>
    [Fact]
    public void RoundBelowTheBestScore_BestKept_AdOnLeavingCounted()
    {
        PlayerDataManager.Instance.BestScore = 500;
        PlayGamesPlatform.Scores[Board] = new Dictionary<string, long> { { "local-player", 500 } };
        RushScene.StartRush();
        RushScene.WaitForGameOver();

        GameOverRushController lobby = RushScene.Lobby;
        Assert.Equal("0", lobby.lbl_Score.text);
        Assert.False(lobby.blk_recordBig.gameObject.activeSelf);
        Assert.Equal(500, PlayerDataManager.Instance.BestScore);
        Assert.Equal(500, PlayGamesPlatform.Scores[Board]["local-player"]);
        Assert.Equal("500", Assert.Single(lobby.RankingContent.GetComponentsInChildren<RankingNode>()).score.text);

        lobby.Cancel();
        RushScene.WaitFor("StartMenu");
        Assert.Equal(new[] { "video" }, Advertisement.Shown.ToArray());
        Assert.Equal(1, PlayerDataManager.Instance.RushFullAdsWatched);
        Assert.True(Errors() == "", Errors());
    }

    /// <summary>Exceptions thrown in the game's callbacks, with those a tween callback's safe mode only logged.</summary>
    static string Errors()
    {
        string text = log.ToString();
        int warning = text.IndexOf("[Warning]"), error = text.IndexOf("[Error]");
        int first = warning < 0 ? error : error < 0 ? warning : Math.Min(warning, error);
        return GameHost.Errors() + (first < 0 ? "" : Environment.NewLine + text.Substring(first));
    }

    // ---- the scenes the rush passes through ---------------------------------------------------

    static class RushScene
    {
        public static StartMenuController StartMenu;
        public static GameOverRushController Lobby;
        public static QueueController Queue;
        public static PizzaController Pizza;
        public static IngredientController Closet;
        public static GameObject Canvas;

        public static void Build(string scene)
        {
            if (scene == "StartMenu") BuildStartMenu();
            else if (scene == InterfaceControllerManager.scene_GameOverRush) BuildLobby();
            else if (scene == InterfaceControllerManager.scene_GamePlay) BuildMain();
        }

        public static void WaitFor(string scene)
        {
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == scene && !InterfaceControllerManager.Instance.isLoading, 20f),
                scene + " not loaded; active: " + SceneManager.GetActiveScene().name + Errors());
        }

        /// <summary>From the start menu through the lobby into a running rush, its first ingredients unlocked.</summary>
        public static PizzaRushController StartRush()
        {
            StartMenu.startPizzaRush();
            WaitFor(InterfaceControllerManager.scene_GameOverRush);
            FrameLoop.Run(1f);
            Lobby.PlayAgain();
            WaitFor(InterfaceControllerManager.scene_GamePlay);
            PizzaRushController rush = GamePlayController.Instance.RushController;
            UnlockIngredients(rush);
            WaitForOrder();
            return rush;
        }

        public static void WaitForOrder()
        {
            Assert.True(FrameLoop.RunUntil(() => Queue.CurrentRecipe != null && !Pizza.IsBusy, 10f), "no order" + Errors());
        }

        /// <summary>The night clock runs out: the game over, then the lobby with the round's score.</summary>
        public static void WaitForGameOver()
        {
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_GameOverRush
                && !InterfaceControllerManager.Instance.isLoading, 300f), "no game over" + Errors());
            FrameLoop.Run(5f);
        }

        /// <summary>The stage-up banner, then the unlock box's animation, until the orders run.</summary>
        public static void UnlockIngredients(PizzaRushController rush)
        {
            Assert.True(FrameLoop.RunUntil(() => rush.IngredientsUnlock.gameObject.activeSelf, 5f), "no unlock box" + Errors());
            Assert.True(FrameLoop.RunUntil(() => !rush.IngredientsUnlock.gameObject.activeSelf, 10f), "unlock box stays" + Errors());
        }

        /// <summary>Each ingredient of the order: a tap on its closet slot, then a flick toward the pizza.</summary>
        public static void MakePizza(Recipe order)
        {
            foreach (Ingredient ingredient in order.Ingredients(GameController.Instance.Configuration))
            {
                IngredientSlot slot = SlotOf(ingredient);
                Assert.True(slot != null, "no slot for " + ingredient.Name);
                slot.SelectIngredient();
                Input.SetTouches(new Vector2(540, 200));
                FrameLoop.Step(0.02f);
                Input.SetTouches(new Vector2(540, 900));
                FrameLoop.Step(0.02f);
                Input.SetTouches();
                FrameLoop.Step(0.02f);
            }
            Assert.Equal(order.IngredientsName.OrderBy(n => n), Pizza.ListOfIngredients.Select(i => i.Name).OrderBy(n => n));
        }

        static IngredientSlot SlotOf(Ingredient ingredient)
        {
            if (Closet.Sauce.CurrentIngredient == ingredient) return Closet.Sauce;
            if (Closet.Cheese.CurrentIngredient == ingredient) return Closet.Cheese;
            if (ingredient.Category != Closet.SelectedCategory)
                Closet.GetComponentsInChildren<CategoryChangerButton>().Single(b => b.Category == ingredient.Category).TouchEvent();
            return Closet.Slots.FirstOrDefault(s => s.gameObject.activeSelf && s.CurrentIngredient == ingredient);
        }

        /// <summary>The pizza dragged up from its centre and released over the oven.</summary>
        public static void SwipeIntoOven()
        {
            Input.SetMouse(new Vector3(540, 960, 0), true);
            FrameLoop.Step(0.02f);
            Input.SetMouse(new Vector3(540, 1400, 0), true);
            FrameLoop.Step(0.02f);
            Input.SetMouse(new Vector3(540, 1400, 0), false);
            FrameLoop.Step(0.02f);
        }

        static void BuildStartMenu()
        {
            GameObject canvas = NewCanvas();
            GameObject root = new GameObject("StartMenuController");
            root.SetActive(false);
            StartMenuController menu = root.AddComponent<StartMenuController>();
            menu.canvas = canvas;
            menu.logo = UI("Logo", canvas);
            menu.menu = UI("Menu", canvas);
            menu.hero = UI("Hero", canvas);
            menu.btnRushLock = UI("RushLock", canvas);
            menu.bottom = Add<CanvasGroup>("Bottom", canvas);
            menu.evnenix = Add<Image>("Signature", canvas);
            menu.btnRush = Add<Button>("BtnRush", canvas, typeof(CanvasGroup));
            menu.ConfirmSound = root.AddComponent<SoundEffect>();
            canvas.SetActive(true);
            root.SetActive(true);
            StartMenu = menu;
        }

        static void BuildLobby()
        {
            GameObject canvas = NewCanvas();
            GameObject root = new GameObject("GameOverRushController");
            root.SetActive(false);
            root.AddComponent<AudioSource>();
            root.AddComponent<SoundEffect>();
            GameOverRushController c = root.AddComponent<GameOverRushController>();
            c.canvas = canvas;
            c.ScoreObject = UI("Score", canvas, typeof(CanvasGroup));
            c.CenterDisplay = UI("Center", canvas, typeof(CanvasGroup));
            c.Baloon = UI("Baloon", canvas);
            c.BtnYes = Add<Button>("BtnYes", c.CenterDisplay, typeof(Image));
            c.lbl_XP = Add<Counter>("XP", c.ScoreObject, typeof(Text));
            c.lbl_XP.Mask = "{0:N0}";
            c.lbl_Score = Add<Text>("BestScore", c.CenterDisplay);
            c.lbl_Play = Add<Text>("Play", c.BtnYes.gameObject);
            c.lbl_Baloon = Add<Text>("Text", c.Baloon);
            c.blk_record = Add<BlinkText>("Record", c.CenterDisplay, typeof(Text));
            c.blk_recordBig = Add<BlinkText>("RecordBig", c.ScoreObject, typeof(Text));
            c.LoginButton = Add<Button>("Login", canvas, typeof(Image));
            c.RankingPrefab = RankingNode("RankingNode");
            c.RankingPrefab1st = RankingNode("RankingNode1st");
            c.RankingDisplay = UI("Ranking", canvas, typeof(CanvasGroup));
            c.Loader = UI("Loader", c.RankingDisplay);
            c.RankingContent = UI("Content", c.RankingDisplay);
            c.Moon = UI("Moon", canvas);
            canvas.SetActive(true);
            root.SetActive(true);
            Lobby = c;
        }

        static GameObject RankingNode(string name)
        {
            GameObject go = UI(name, Holder());
            RankingNode node = go.AddComponent<RankingNode>();
            node.nameText = Add<Text>("Name", go);
            node.score = Add<Text>("Score", go);
            return go;
        }

        static void BuildMain()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            Canvas = NewCanvas();
            GameObject root = new GameObject("GamePlayController");
            root.SetActive(false);

            // Orders.
            QueueController queue = Add<QueueController>("Queue", Canvas, typeof(AudioSource));
            queue.HurryUp = Add<HurryUpController>("HurryUp", Canvas, typeof(Image), typeof(Animator));
            queue.Slots = new List<QueueMarker>();
            for (int i = 0; i < 8; i++)
            {
                QueueMarker marker = Add<QueueMarker>("Marker" + i, queue.gameObject, typeof(Image), typeof(CanvasGroup), typeof(Animator));
                marker.transform.localPosition = new Vector3(100 * i, 0, 0);
                marker.Controller = queue;
                queue.Slots.Add(marker);
            }
            PizzaStreamController streams = Add<PizzaStreamController>("Streams", Canvas);
            streams.queue = queue;

            // The night clock with its rush time bar.
            NightTimer timer = Add<NightTimer>("NightTimer", Canvas, typeof(Image));
            timer.SpriteOverlay = Add<Image>("Progress", timer.gameObject);
            timer.HurryUpEffect = queue.HurryUp;
            NightTimerBonusAnimation timeBonus = Add<NightTimerBonusAnimation>("TimeBonus", timer.gameObject, typeof(CanvasGroup), typeof(AudioSource), typeof(Animator));
            timeBonus.Timer = timer.SpriteOverlay;
            timeBonus.ProgressSprite = Add<Image>("Bar", timeBonus.gameObject);
            timeBonus.Container = (RectTransform)UI("Container", timeBonus.gameObject).transform;
            timeBonus.combo = Add<Text>("Combo", Holder()).gameObject;
            timeBonus.Coin = UI("Coin", timeBonus.gameObject);
            timeBonus.Hit = UI("Hit", timeBonus.gameObject);
            timer.BonusAnimation = timeBonus;

            // Score counters.
            LevelPerformanceController performance = Add<LevelPerformanceController>("Performance", Canvas);
            performance.TextScoreMoney = Add<Counter>("Money", performance.gameObject, typeof(Text));
            performance.TextScoreXP = Add<Counter>("XP", performance.gameObject, typeof(Text));
            performance.TextScorePoints = Add<Counter>("Points", performance.gameObject, typeof(Text));
            foreach (Counter counter in performance.GetComponentsInChildren<Counter>(true)) counter.Mask = "{0:N0}";
            performance.MoneyBonus = Add<Text>("MoneyBonus", performance.gameObject, typeof(CanvasGroup));

            BonusBarController bonusBar = Add<BonusBarController>("BonusBar", Canvas, typeof(CanvasGroup), typeof(Animator));
            bonusBar.BonusBar = Add<Image>("Bar", bonusBar.gameObject);
            bonusBar.BonusMissSounds = Sound(bonusBar.gameObject);
            bonusBar.audiosourceExcellent = bonusBar.gameObject.AddComponent<AudioSource>();
            bonusBar.audiosourceCombo = bonusBar.audiosourceExcellent;
            bonusBar.audiosourceGotXp = bonusBar.audiosourceExcellent;
            bonusBar.BonusValueText = Add<Text>("Value", bonusBar.gameObject);
            bonusBar.BonusCountEffect = Add<CanvasGroup>("Count", bonusBar.gameObject, typeof(Text));
            bonusBar.BonusCountEmitter = Add<ParticleSystem>("Fire", bonusBar.gameObject);
            bonusBar.TargetBonus = UI("Target", bonusBar.gameObject);
            bonusBar.Coin = bonusBar.TargetBonus;

            FeedBackMessageController feedback = Add<FeedBackMessageController>("Feedback", Canvas, typeof(CanvasGroup));
            feedback.MessageTexts = Enumerable.Range(0, 5).Select(i => UI("Message" + i, feedback.gameObject)).ToList();

            CockRoachController cockroaches = Add<CockRoachController>("CockRoaches", Canvas);
            cockroaches.ColliderTransform = (RectTransform)cockroaches.transform;

            // The pizza on its support, with a collider to drag it by.
            GameObject support = UI("PizzaSupport", Canvas);
            PizzaController pizza = Add<PizzaController>("Pizza", support, typeof(PolygonCollider2D));
            pizza.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-2, -2), new Vector2(2, -2), new Vector2(2, 2), new Vector2(-2, 2) };
            pizza.PizzaSupport = (RectTransform)support.transform;
            pizza.YOffsetToDrag = 100;
            pizza.Dough = UI("Dough", pizza.gameObject, typeof(Image), typeof(Animator), typeof(CanvasGroup));
            pizza.Molho = UI("Molho", pizza.gameObject, typeof(Image), typeof(Animator));
            pizza.Queijo = UI("Queijo", pizza.gameObject, typeof(Image), typeof(Animator));
            pizza.Chocolate = UI("Chocolate", pizza.gameObject, typeof(Image), typeof(Animator));
            pizza.Slots = Enumerable.Range(0, 10).Select(i => UI("Slot" + i, pizza.gameObject, typeof(Image), typeof(Animator))).ToList();
            pizza.WrongPizza = UI("Wrong", pizza.gameObject, typeof(Animator));
            pizza.DoughAnimations = UI("DoughAnimations", pizza.gameObject, typeof(Animator));
            pizza.OnBurnVoices = new[] { Sound(pizza.gameObject) };
            pizza.WrongPizzaSound = Sound(pizza.gameObject);
            pizza.queue = queue;
            pizza.cockroachcontroller = cockroaches;
            performance.Pizza = pizza;

            // The oven and its timers.
            OvenController oven = Add<OvenController>("Oven", Canvas, typeof(AudioSource));
            oven.pizza = pizza;
            oven.Queue = queue;
            oven.soundeffect = oven.GetComponent<AudioSource>();
            oven.bonusBar = bonusBar;
            oven.OvenContainer = UI("Container", oven.gameObject);
            oven.Coin = UI("Coin", oven.gameObject);
            oven.TimersParent = UI("Timers", oven.gameObject);
            oven.timers = new List<OvenTimer>();
            for (int i = 0; i < 3; i++)
            {
                OvenTimer t = Add<OvenTimer>("Timer" + i, oven.TimersParent, typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
                t.SpriteOverlay = Add<Image>("Overlay", t.gameObject);
                GameObject done = UI("DonePizza", t.gameObject);
                Add<Text>("Profit", done);
                t.DonePizza = (RectTransform)done.transform;
                oven.timers.Add(t);
            }
            pizza.Oven = oven;

            // The closet: sauce, cheese, a category's slots and the category buttons.
            IngredientController closet = Add<IngredientController>("Closet", Canvas);
            ItemControl item = Add<ItemControl>("Item", Canvas, typeof(Image));
            item.pizzaController = pizza;
            closet.Sauce = Slot("Sauce", closet.gameObject, item);
            closet.Cheese = Slot("Cheese", closet.gameObject, item);
            closet.Slots = Enumerable.Range(0, 8).Select(i => Slot("Slot" + i, closet.gameObject, item)).ToList();
            closet.OtherIngredientsGroup = Add<CanvasGroup>("Others", closet.gameObject);
            closet.Background = Add<Image>("Background", closet.gameObject);
            closet.CheeseMoonGlow = UI("Glow", closet.gameObject);
            foreach (Ingredient.IngrCategory category in new[] { Ingredient.IngrCategory.Vegetable, Ingredient.IngrCategory.Meat, Ingredient.IngrCategory.Other })
            {
                CategoryChangerButton button = Add<CategoryChangerButton>("Tab" + category, closet.gameObject, typeof(CanvasGroup), typeof(AudioSource));
                button.IngredientController = closet;
                button.Category = category;
                button.AudioSource = button.GetComponent<AudioSource>();
            }

            // The order on top, ingredient by ingredient.
            RecipeDisplayController recipe = Add<RecipeDisplayController>("Recipe", Canvas, typeof(AudioSource));
            recipe.Slots = Enumerable.Range(0, 8).Select(i =>
            {
                GameObject slot = UI("Slot" + i, recipe.gameObject, typeof(Image));
                slot.AddComponent<SlotRecipeController>().check = UI("Check", slot);
                return slot;
            }).ToList();
            recipe.Pizza = pizza;
            recipe.BonusBar = bonusBar;
            recipe.currentNameText = Add<Text>("Name", recipe.gameObject);
            recipe.PizzaProfit = Add<Text>("Profit", recipe.gameObject);
            recipe.MoneyLossText = Add<Text>("Loss", recipe.gameObject, typeof(CanvasGroup));
            recipe.Closet = closet;
            recipe.RecipeImage = UI("Image", recipe.gameObject);
            recipe.Mask = (RectTransform)UI("Mask", recipe.gameObject).transform;
            recipe.Canvas = Add<CanvasGroup>("Group", recipe.gameObject);
            recipe.AnimatorBurn = Add<Animator>("Burn", recipe.gameObject);
            recipe.DropSound = recipe.GetComponent<AudioSource>();
            recipe.DropComboSound = recipe.DropSound;
            recipe.DropSoundComboClips = Enumerable.Range(0, 8).Select(i => new AudioClip()).ToArray();
            recipe.OnDropParticle = Add<ParticleSystem>("Drop", recipe.gameObject);
            closet.recipe = recipe;

            PowerUpController powerUps = Add<PowerUpController>("PowerUps", Canvas);
            powerUps.Slots = Enumerable.Range(0, 3).Select(i =>
            {
                PowerUpSlot slot = Add<PowerUpSlot>("Slot" + i, powerUps.gameObject, typeof(CanvasGroup), typeof(AudioSource));
                slot.OnActivateEffect = Add<Image>("Effect", slot.gameObject);
                slot.TimerOverlay = Add<Image>("Timer", slot.gameObject);
                slot.ImageOverlay = Add<Image>("Overlay", slot.gameObject);
                slot.ImageBackground = Add<Image>("Background", slot.gameObject);
                slot.AmountText = Add<Text>("Amount", slot.gameObject);
                return slot;
            }).ToList();
            powerUps.nightTimer = timer;
            powerUps.queue = queue;
            powerUps.pizza = pizza;
            powerUps.closet = closet;
            powerUps.bonus = bonusBar;
            powerUps.FullScreenEffectLayer = Add<Image>("FullScreen", Canvas);

            TutorialController tutorial = Add<TutorialController>("Tutorial", Canvas);
            tutorial.Pizza = pizza;
            tutorial.Oven = oven;
            tutorial.Closet = closet;
            tutorial.Queue = queue;
            tutorial.bonusBar = bonusBar;
            tutorial.overlay = UI("Overlay", tutorial.gameObject);
            tutorial.overlayFirstSteps = UI("FirstSteps", tutorial.gameObject);
            tutorial.overlayCockRoach = UI("CockRoach", tutorial.gameObject);
            tutorial.block = UI("Block", tutorial.gameObject);
            tutorial.hand = UI("Hand", tutorial.gameObject);

            // The controller itself, added last so the parts it drives are started first.
            GamePlayController game = root.AddComponent<GamePlayController>();
            game.canvas = Canvas;
            game.pizzaStreamController = streams;
            game.ovenController = oven;
            game.powerUpController = powerUps;
            game.nightTimer = timer;
            game.levelPerformance = performance;
            game.bonusBar = bonusBar;
            game.tutorial = tutorial;
            game.ingredientController = closet;
            game.recipeController = recipe;
            game.cockroachController = cockroaches;
            game.FeedBackMessage = feedback;
            game.GameOverMessageText = Add<Text>("GameOver", Canvas);
            game.NivelText = Add<Text>("Nivel", Canvas);
            game.OvenLinesOverlay = Add<Image>("OvenLines", Canvas);
            game.PizzaRushControllerPrefab = RushPrefab();
            // Lists the inspector serializes (empty in the scene).
            game.CustomIngredientsListAvaiable = new List<string>();
            game.levelPowers = new List<PowerUp>();
            game.Gift = new List<PowerUp>();

            Queue = queue;
            Pizza = pizza;
            Closet = closet;
            Canvas.SetActive(true);
            root.SetActive(true);
        }

        /// <summary>The rush controller's prefab: level-up banner, skip button, the unlock box and the gift.</summary>
        static GameObject RushPrefab()
        {
            GameObject go = UI("PizzaRushController", Holder());
            ((RectTransform)go.transform).sizeDelta = new Vector2(1080, 1920);
            PizzaRushController rush = go.AddComponent<PizzaRushController>();
            rush.RushConfiguration = Resources.Load<PizzaRushConfiguration>("PizzaRushConfiguration");
            rush.ForceTutorial = false;
            rush.AvailableIngredientsName = new List<string>();
            rush.AvailableRecipes = new List<Recipe>();
            rush.LevelUpText = Add<Text>("LevelUp", go);
            rush.SkipButton = Add<Button>("Skip", go, typeof(Image));

            IngredientsUnlock unlock = Add<IngredientsUnlock>("Unlock", go, typeof(CanvasGroup), typeof(SoundEffect), typeof(AudioSource));
            unlock.box = UI("Box", unlock.gameObject, typeof(CanvasGroup));
            unlock.ingredientPrefab = UI("Ingredient", Holder(), typeof(Image), typeof(CanvasGroup));
            rush.IngredientsUnlock = unlock;

            GameObject gift = UI("Gift", Holder(), typeof(SoundEffect), typeof(AudioSource));
            Gift g = gift.AddComponent<Gift>();
            g.box = UI("Box", gift);
            g.icon = Add<Image>("Icon", gift, typeof(Animator));
            rush.GiftPrefab = gift;
            return go;
        }

        static IngredientSlot Slot(string name, GameObject parent, ItemControl item)
        {
            IngredientSlot slot = Add<IngredientSlot>(name, parent, typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
            slot.Item = item;
            slot.AudioSourceRef = slot.GetComponent<AudioSource>();
            slot.locked = UI("Locked", slot.gameObject);
            return slot;
        }

        static RandomSound Sound(GameObject go)
        {
            return new RandomSound { Sounds = new[] { new AudioClip() }, Source = go.GetComponent<AudioSource>() ?? go.AddComponent<AudioSource>() };
        }

        /// <summary>An inactive holder outside the scene's tree: prefabs under it do not run, their copies do.</summary>
        static GameObject Holder()
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            return holder;
        }

        static GameObject NewCanvas()
        {
            GameObject canvas = UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            canvas.SetActive(false);
            return canvas;
        }

        static T Add<T>(string name, GameObject parent, params Type[] components) where T : Component
        {
            GameObject go = UI(name, parent, components);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static GameObject UI(string name, GameObject parent, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            foreach (Type t in components) go.AddComponent(t);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
