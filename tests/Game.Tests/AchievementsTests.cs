using System;
using System.Collections.Generic;
using Evnenix.Common.Social;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 13, achievements: unlocked by play, reported to the platform, pending ones sent again. Plus
/// the rules the mended gaps carry: IntRange's ends, the rush's one-pizza streams, the
/// leaderboard's local-player row and the mission panel's branch.
/// </summary>
public class AchievementsTests : IDisposable
{
    readonly GameHost host = new GameHost();
    GamePlayController gamePlay;
    PizzaController pizza;
    OvenController oven;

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
        host.Launch(SystemLanguage.English, BuildNightScene);
        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager player = PlayerDataManager.Instance;

        // SocialManager signs the player in on first use, as on the main menu's start.
        Assert.True(FrameLoop.RunUntil(() => SocialManager.Instance.IsUserAuthenticated(), 1f));
        CountingPlatform platform = new CountingPlatform(Social.Active);
        Social.Active = platform;

        StartNightFromMenu();
        Assert.True(FrameLoop.RunUntil(() => gamePlay != null && gamePlay.IsRunning, 30f), "the night did not start" + GameHost.Errors());

        // The first night's orders: one Tomate, then two more; each is topped and pushed to the oven.
        int served = 0;
        while (served < 3)
        {
            Assert.True(FrameLoop.RunUntil(() => oven.Queue.CurrentRecipe != null && !pizza.IsBusy && oven.IsEmpty(), 60f), "no order to serve" + GameHost.Errors());
            Assert.Empty(player.Achievements);
            foreach (Ingredient ingredient in oven.Queue.CurrentRecipe.Ingredients(conf))
                pizza.AddIngredient(ingredient);
            SwipePizzaToOven();
            served++;
            Assert.Equal(served, oven.Queue.PizzaOutCount);
        }

        // The last pizza bakes and the night ends.
        Assert.True(FrameLoop.RunUntil(() => SceneManagerActive() == "EndNightScreen", 30f), "the night did not end" + GameHost.Errors());

        Assert.Equal(3, oven.BakedPizzas);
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
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    static string SceneManagerActive() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

    /// <summary>
    /// What the main menu's startNight does on the first nights (no power-up window): the night's
    /// level, then the game scene behind the loading logo.
    /// </summary>
    void StartNightFromMenu()
    {
        GameObject canvas = UI("MenuCanvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        GameController.SetUp(canvas);
        // The menu is on screen a moment before the player presses play.
        FrameLoop.Run(1f);

        PlayerDataManager.Instance.SetLevel(GameController.Instance.Configuration);
        InterfaceControllerManager.Instance.loadlevel("main", BuildLogo(canvas));
    }

    /// <summary>The main menu's loading logo with its inspector fields.</summary>
    static LogoAnimation BuildLogo(GameObject canvas)
    {
        GameObject root = UI("Logo", canvas);
        root.SetActive(false);
        LogoAnimation logo = root.AddComponent<LogoAnimation>();
        logo.logo = UI("Image", root);
        logo.logo.AddComponent<Image>();
        logo.label = UI("Label", root).AddComponent<Text>();
        logo.LoadingCanvas = UI("LoadingCanvas", root).AddComponent<Canvas>();
        logo.LoadingBar = UI("Bar", root).AddComponent<Scrollbar>();
        logo.particle = UI("Particle", root).AddComponent<ParticleSystem>();
        logo.LoadingTimeLimits = new FloatRange { Min = 2f, Max = 4f };
        logo.OnScreenPosition = Vector3.zero;
        logo.StartPosition = new Vector3(-1000, 0, 0);
        logo.ExitPosition = new Vector3(1000, 0, 0);
        root.SetActive(true);
        return logo;
    }

    /// <summary>The player drags the topped pizza up into the oven and lets go.</summary>
    void SwipePizzaToOven()
    {
        Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        Input.SetMouse(centre, true);
        FrameLoop.Step();
        Input.SetMouse(centre + new Vector3(0f, Screen.height / 4f, 0f), true);
        FrameLoop.Step();
        FrameLoop.Step();
        Input.SetMouse(centre + new Vector3(0f, Screen.height / 4f, 0f), false);
        FrameLoop.Step();
    }

    /// <summary>The "main" scene's objects with their inspector fields, as the scene holds them.</summary>
    void BuildNightScene(string scene)
    {
        if (scene != "main") return;

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();

        GameObject root = new GameObject("GamePlay");
        root.SetActive(false);
        gamePlay = root.AddComponent<GamePlayController>();
        gamePlay.canvas = canvas;
        gamePlay.NivelText = UI("NivelText", canvas).AddComponent<Text>();
        gamePlay.OvenLinesOverlay = UI("OvenLines", canvas).AddComponent<Image>();
        gamePlay.Gift = new List<PowerUp>();

        // Hurry-up alert and the order queue with its markers.
        HurryUpController hurryUp = UI("HurryUp", root).AddComponent<HurryUpController>();
        hurryUp.gameObject.AddComponent<Image>();
        hurryUp.gameObject.AddComponent<Animator>();
        GameObject queueObj = UI("Queue", root);
        queueObj.AddComponent<AudioSource>();
        QueueController queue = queueObj.AddComponent<QueueController>();
        queue.HurryUp = hurryUp;
        queue.Slots = new List<QueueMarker>();
        for (int i = 0; i < 5; i++)
        {
            GameObject m = UI("Marker" + i, queueObj);
            m.transform.localPosition = new Vector3(100 * i, 0, 0);
            m.AddComponent<Image>();
            m.AddComponent<CanvasGroup>();
            m.AddComponent<Animator>();
            QueueMarker marker = m.AddComponent<QueueMarker>();
            marker.Controller = queue;
            queue.Slots.Add(marker);
        }
        PizzaStreamController streams = root.AddComponent<PizzaStreamController>();
        streams.queue = queue;
        gamePlay.pizzaStreamController = streams;

        // Bonus bar.
        GameObject bonusObj = UI("BonusBar", root);
        bonusObj.AddComponent<CanvasGroup>();
        BonusBarController bonus = bonusObj.AddComponent<BonusBarController>();
        bonus.BonusBar = UI("Fill", bonusObj).AddComponent<Image>();
        bonus.BonusValueText = UI("Value", bonusObj).AddComponent<Text>();
        GameObject count = UI("Count", bonusObj);
        count.AddComponent<Text>();
        bonus.BonusCountEffect = count.AddComponent<CanvasGroup>();
        bonus.BonusCountEmitter = UI("Emitter", bonusObj).AddComponent<ParticleSystem>();
        bonus.TargetBonus = UI("Target", bonusObj);
        bonus.Coin = UI("Coin", bonusObj);
        bonus.audiosourceExcellent = bonusObj.AddComponent<AudioSource>();
        bonus.audiosourceCombo = bonusObj.AddComponent<AudioSource>();
        bonus.audiosourceGotXp = bonusObj.AddComponent<AudioSource>();
        bonus.BonusMissSounds = Sound(bonusObj);
        gamePlay.bonusBar = bonus;

        // Cockroach area (the first night has none).
        CockRoachController cockroaches = UI("CockRoaches", root).AddComponent<CockRoachController>();
        gamePlay.cockroachController = cockroaches;

        // The oven with one timer.
        GameObject ovenObj = UI("Oven", root);
        oven = ovenObj.AddComponent<OvenController>();
        oven.Queue = queue;
        oven.bonusBar = bonus;
        oven.soundeffect = ovenObj.AddComponent<AudioSource>();
        oven.OvenContainer = UI("OvenContainer", ovenObj);
        oven.Coin = UI("OvenCoin", ovenObj);
        oven.TimersParent = UI("Timers", ovenObj);
        GameObject timerObj = UI("Timer", oven.TimersParent);
        timerObj.AddComponent<Image>();
        timerObj.AddComponent<CanvasGroup>();
        timerObj.AddComponent<AudioSource>();
        OvenTimer timer = timerObj.AddComponent<OvenTimer>();
        timer.SpriteOverlay = UI("Progress", timerObj).AddComponent<Image>();
        GameObject done = UI("DonePizza", timerObj);
        done.AddComponent<Text>();
        UI("Bonus", done);
        timer.DonePizza = done.GetComponent<RectTransform>();
        oven.timers = new List<OvenTimer> { timer };
        gamePlay.ovenController = oven;

        // The pizza base: a support that moves, the dough, the fixed layers and the slots.
        GameObject support = UI("PizzaSupport", root);
        GameObject pizzaObj = UI("Pizza", support);
        PolygonCollider2D collider = pizzaObj.AddComponent<PolygonCollider2D>();
        collider.points = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
        pizza = pizzaObj.AddComponent<PizzaController>();
        pizza.PizzaSupport = support.GetComponent<RectTransform>();
        pizza.Oven = oven;
        pizza.queue = queue;
        pizza.cockroachcontroller = cockroaches;
        pizza.Dough = Layer("Dough", pizzaObj);
        pizza.Dough.AddComponent<CanvasGroup>();
        pizza.Molho = Layer("Molho", pizzaObj);
        pizza.Queijo = Layer("Queijo", pizzaObj);
        pizza.Chocolate = Layer("Chocolate", pizzaObj);
        pizza.Slots = new List<GameObject>();
        for (int i = 0; i < 8; i++)
            pizza.Slots.Add(Layer("Slot" + i, pizzaObj));
        pizza.WrongPizza = Layer("WrongPizza", pizzaObj);
        pizza.DoughAnimations = Layer("DoughAnimations", pizzaObj);
        pizza.OnBurnVoices = new[] { Sound(pizzaObj) };
        pizza.WrongPizzaSound = Sound(pizzaObj);
        oven.pizza = pizza;

        // Score counters.
        GameObject scores = UI("Scores", root);
        LevelPerformanceController performance = scores.AddComponent<LevelPerformanceController>();
        performance.Pizza = pizza;
        performance.TextScoreMoney = CounterOn("Money", scores);
        performance.TextScoreXP = CounterOn("XP", scores);
        performance.TextScorePoints = CounterOn("Points", scores);
        GameObject moneyBonus = UI("MoneyBonus", scores);
        moneyBonus.AddComponent<CanvasGroup>();
        performance.MoneyBonus = moneyBonus.AddComponent<Text>();
        gamePlay.levelPerformance = performance;

        // Night timer (the first night shows none) and the power-up bar (no power-ups yet).
        GameObject timerNight = UI("NightTimer", root);
        timerNight.AddComponent<Image>();
        NightTimer nightTimer = timerNight.AddComponent<NightTimer>();
        nightTimer.SpriteOverlay = UI("Progress", timerNight).AddComponent<Image>();
        nightTimer.HurryUpEffect = hurryUp;
        gamePlay.nightTimer = nightTimer;
        PowerUpController powerUps = UI("PowerUps", root).AddComponent<PowerUpController>();
        powerUps.Slots = new List<PowerUpSlot>();
        powerUps.nightTimer = nightTimer;
        powerUps.queue = queue;
        powerUps.pizza = pizza;
        powerUps.bonus = bonus;
        gamePlay.powerUpController = powerUps;

        root.SetActive(true);
    }

    static GameObject UI(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Layer(string name, GameObject parent)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Animator>();
        go.SetActive(false);
        return go;
    }

    static Counter CounterOn(string name, GameObject parent)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Text>();
        go.SetActive(false);
        Counter counter = go.AddComponent<Counter>();
        counter.Mask = "{0}";
        go.SetActive(true);
        return counter;
    }

    static RandomSound Sound(GameObject owner)
    {
        return new RandomSound { Sounds = new[] { new AudioClip() }, Source = owner.AddComponent<AudioSource>() };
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
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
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

    [Fact]
    public void Leaderboard_ShowsTheLocalPlayerAndOthersByName()
    {
        host.Launch();
        PlayGamesPlatform.Scores["CgkIvdSq4t8LEAIQAQ"] = new Dictionary<string, long> { { "rival", 900 } };
        PlayGamesPlatform.UserNames["rival"] = "Ana";
        SocialManager social = SocialManager.Instance;
        social.ReportScore(500, "CgkIvdSq4t8LEAIQAQ");

        List<LeaderboardData> rows = null;
        social.OnLoadLeaderboard += r => rows = r;
        social.LoadLeaderboard(new GameObject("Caller").AddComponent<RankingNode>(), "CgkIvdSq4t8LEAIQAQ");
        Assert.True(FrameLoop.RunUntil(() => rows != null, 10f), GameHost.Errors());

        List<string> shown = rows.ConvertAll(Show);
        Assert.Equal(new List<string> { "1. Ana 900", "2. Player 500" }, shown);
        Assert.Equal(LeaderboardData.State.Player, rows[1].PlayerState);
        Assert.Equal(LeaderboardData.State.OtherPlayer, rows[0].PlayerState);
    }

    static string Show(LeaderboardData data)
    {
        GameObject go = new GameObject("RankingNode");
        RankingNode node = go.AddComponent<RankingNode>();
        node.nameText = go.AddComponent<Text>();
        node.score = new GameObject("Score").AddComponent<Text>();
        node.Init(data);
        return node.nameText.text + " " + node.score.text;
    }

    [Fact]
    public void MissionPanel_OnAMission_ListsItsObjectivesAndReward()
    {
        host.Launch();
        Assert.True(GameController.Instance);
        Mission mission = PlayerDataManager.Instance.Mission;

        GameObject panel = UI("Missions", null);
        panel.SetActive(false);
        panel.AddComponent<CanvasGroup>();
        MissionController missions = panel.AddComponent<MissionController>();
        missions.noMission = UI("NoMission", panel);
        missions.prefabObjectives = Resources.Load("Alerts/ObjectiveItem") as GameObject;
        missions.time = UI("Time", panel).AddComponent<Text>();
        missions.Money = UI("Money", panel).AddComponent<Text>();
        missions.MissionHeader = UI("Header", panel);
        panel.SetActive(true);

        missions.showMission(false);
        FrameLoop.Run(1f);

        Assert.False(missions.noMission.activeSelf);
        Assert.True(missions.Money.gameObject.activeSelf);
        Assert.Equal(mission.Money.ToString(), missions.Money.text);
        Assert.Equal(mission.Objectives.Count, panel.GetComponentsInChildren<ObjetiveDisplay>().Length);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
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
