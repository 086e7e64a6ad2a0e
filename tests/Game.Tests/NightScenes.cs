/*
 * Builds in code the scenes around a night for tests: the gameplay scene with its controllers
 * wired to one another, and the end-night, game-over and rush lobby scenes. The player's touches
 * and swipes through a night are also driven from here. Launch passes Build to GameHost.Launch as
 * the callback for scene names, and Build stores the controllers it makes in public fields that
 * the play helpers later read. A helper such as Serve therefore only works once the gameplay scene
 * has loaded and Night is set, and StartRush needs StartMenu and Lobby to have been built. Each
 * builder wires its objects under inactive canvases and holders and activates them last, so the
 * scripts' Awake and OnEnable see their fields already set. The waits step FrameLoop frames with
 * timeouts and report GameHost.Errors() when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MenuScenes;

namespace Game.Tests
{
    /// <summary>The gameplay scene's objects, as the scene holds them.</summary>
    public class NightObjects
    {
        /// <summary>
        /// Filled in by BuildNight, and replaced with a fresh set each time the gameplay scene is
        /// built.
        /// </summary>
        public TutorialController tutorial;
        /// <summary>
        /// The tutorial's two overlays: firstSteps is built with 3 slides and resources with 2.
        /// </summary>
        public TutorialSlider firstSteps, resources;
        public PizzaController pizza;
        public OvenController oven;
        public QueueController queue;
        public IngredientController closet;
        public CockRoachController cockroaches;
        public Text gameOverMessage;
    }

    /// <summary>The game-over scene's objects.</summary>
    public class GameOverScreen
    {
        public GameOverController controller;
        /// <summary>
        /// The Text on the controller's Money counter, kept so tests can read the amount shown.
        /// </summary>
        public Text money;
    }

    /// <summary>
    /// The scenes around a night as the editor holds them ("StartMenu", "MainMenu", "main",
    /// "EndNightScreen", "GameOver", "GameOverRush"), and the player's hands in a night.
    /// </summary>
    public class NightScenes
    {
        /// <summary>
        /// Reassigned by Build on every load of the gameplay scene, so references taken before a
        /// reload point at the previous scene's objects.
        /// </summary>
        public NightObjects Night;
        public GameOverScreen Over;
        /// <summary>
        /// Set by BuildEndNight when the end-night scene is built.
        /// </summary>
        public EndNightScreenController EndNight;
        public StartMenuController StartMenu;
        /// <summary>
        /// The rush game-over controller, used as the lobby; StartRush calls its PlayAgain.
        /// </summary>
        public GameOverRushController Lobby;
        public MainMenuController Menu;
        /// <summary>
        /// How many queue markers and oven timers BuildNight creates; change them before the
        /// gameplay scene loads for them to take effect.
        /// </summary>
        public int QueueSlots = 8, OvenTimers = 3;
        /// <summary>
        /// Copied into the tutorial controller's ActiveTutorial when the gameplay scene is built.
        /// </summary>
        public bool ActiveTutorial = true;
        /// <summary>When set, the main menu scene is built with its controller (for its overlays).</summary>
        public bool RealMenu;

        /// <summary>A launch through the boot camera with these scenes.</summary>
        public static NightScenes Launch(GameHost host)
        {
            // Fields such as RealMenu can only be set after this call, because the launch runs
            // inside it.
            NightScenes s = new NightScenes();
            s.Relaunch(host);
            return s;
        }

        public void Relaunch(GameHost host)
        {
            // Build is handed over as the callback, so every scene the launch loads is built by
            // this instance and its fields are filled in as scenes arrive.
            host.Launch(SystemLanguage.English, Build);
        }

        void Build(string scene)
        {
            // Picks a builder by scene name. The main menu with RealMenu false, and any scene not
            // listed, fall through to the final branch, which gets only a bare canvas passed to
            // GameController.SetUp.
            if (scene == InterfaceControllerManager.scene_GamePlay) Night = BuildNight();
            else if (scene == InterfaceControllerManager.scene_EndNight) BuildEndNight();
            else if (scene == InterfaceControllerManager.scene_GameOver) Over = BuildGameOver();
            else if (scene == InterfaceControllerManager.scene_GameOverRush) BuildLobby();
            else if (scene == InterfaceControllerManager.scene_StartMenu) StartMenu = MenuScenes.BuildStartMenu();
            else if (scene == InterfaceControllerManager.scene_MainMenu && RealMenu)
            {
                // A separate MenuScenes builder makes the real main menu, and only its MainMenu
                // controller is kept.
                MenuScenes menu = new MenuScenes();
                menu.Build(scene);
                Menu = menu.MainMenu;
            }
            else GameController.SetUp(Canvas());
        }

        public static void WaitFor(string scene, float seconds = 20f)
        {
            // Passes only once the active scene has the name and the manager has finished loading.
            // After the timeout (20 seconds by default) it fails, and the message names the scene
            // that is active instead.
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == scene && !InterfaceControllerManager.Instance.isLoading, seconds),
                scene + " not loaded; active: " + SceneManager.GetActiveScene().name + GameHost.Errors());
        }

        public static void AdvanceToNight(int levelID)
        {
            // Calls ContinueToNextLevel once per missing level, so from level 2 to level 4 it
            // makes two calls; at or above the target it makes none.
            while (PlayerDataManager.Instance.levelID < levelID)
                PlayerDataManager.Instance.ContinueToNextLevel();
            // Applies the reached level to the game configuration; this needs
            // GameController.Instance to exist.
            PlayerDataManager.Instance.SetLevel(GameController.Instance.Configuration);
        }

        /// <summary>The start menu's button to the main menu.</summary>
        public void OpenMainMenu()
        {
            // Loads only when not already there, but still waits below, so a load already in
            // progress is awaited too.
            if (SceneManager.GetActiveScene().name != InterfaceControllerManager.scene_MainMenu)
                InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_MainMenu);
            WaitFor(InterfaceControllerManager.scene_MainMenu);
            FrameLoop.Run(2f);
        }

        /// <summary>The main menu's start button (levels 0 and 1 skip the power-up window).</summary>
        public void StartNightFromMenu()
        {
            // The controller is added to an inactive object, so Unity never calls its Awake or
            // Start; only startNight runs, with Logo set by hand.
            GameObject go = new GameObject("MainMenu");
            go.SetActive(false);
            MainMenuController menu = go.AddComponent<MainMenuController>();
            menu.Logo = Logo();
            // Half a second of frames with the logo in place before the level load starts.
            FrameLoop.Run(0.5f);
            menu.startNight();
            WaitForNight();
        }

        /// <summary>The power-up window's confirm: the player's night loads behind the logo with these power-ups.</summary>
        public void StartNight(params PowerUp[] powerUps)
        {
            // Sets the level from the configuration before loading; with no arguments the params
            // array is empty and the load gets an empty power-up list.
            PlayerDataManager.Instance.SetLevel(GameController.Instance.Configuration);
            LogoAnimation logo = Logo();
            FrameLoop.Run(0.5f);
            // Loads the gameplay scene behind the logo and then waits for the night itself.
            InterfaceControllerManager.Instance.loadlevel(InterfaceControllerManager.scene_GamePlay, logo, powerUps.ToList());
            WaitForNight();
        }

        static void WaitForNight()
        {
            // Waits up to 30 seconds for the gameplay controller to exist and the load to finish,
            // then runs one more second of frames.
            Assert.True(FrameLoop.RunUntil(() => GamePlayController.Instance != null && !InterfaceControllerManager.Instance.isLoading, 30f), GameHost.Errors());
            FrameLoop.Run(1f);
        }

        /// <summary>The start menu's rush button (or its tutorial button), then the lobby's play.</summary>
        public PizzaRushController StartRush(bool tutorialButton = false)
        {
            // Requires StartMenu, which is set when the start menu scene is built. The tutorial
            // button skips the preference, while the rush button first sets EnabledPizzaRush to 1.
            if (tutorialButton) StartMenu.ForceTutorial();
            else
            {
                PlayerPrefs.SetInt("EnabledPizzaRush", 1);
                StartMenu.startPizzaRush();
            }
            // The lobby scene's build sets Lobby, which PlayAgain below needs.
            WaitFor(InterfaceControllerManager.scene_GameOverRush);
            FrameLoop.Run(1f);
            Lobby.PlayAgain();
            WaitFor(InterfaceControllerManager.scene_GamePlay);
            // Waits only for the scene name and the load to finish, not for the night to run; the
            // rush controller is read from the gameplay controller.
            return GamePlayController.Instance.RushController;
        }

        /// <summary>The stage-up banner, then the unlock box's animation, until the orders run.</summary>
        public static void UnlockIngredients(PizzaRushController rush)
        {
            // Two stages: the unlock box must appear within 5 seconds and then close within 10
            // more.
            Assert.True(FrameLoop.RunUntil(() => rush.IngredientsUnlock.gameObject.activeSelf, 5f), "no unlock box" + GameHost.Errors());
            Assert.True(FrameLoop.RunUntil(() => !rush.IngredientsUnlock.gameObject.activeSelf, 10f), "unlock box stays" + GameHost.Errors());
        }

        public void WaitForOrder()
        {
            // An order is ready once the queue has a current recipe and the pizza is no longer
            // busy; after 10 seconds the assertion fails.
            Assert.True(FrameLoop.RunUntil(() => Night.queue.CurrentRecipe != null && !Night.pizza.IsBusy, 10f), "no order" + GameHost.Errors());
        }

        /// <summary>Every order built, baked and sold; then frames until the end-night screen has shown the result.</summary>
        public void PlayNight()
        {
            // Serves orders until the night stops or the queue runs dry. Serve asserts ValidPizza
            // each time, so a wrong pizza or a full oven ends the test there.
            while (GamePlayController.Instance.IsRunning && Night.queue.CurrentRecipe != null)
                Serve(Night.queue.CurrentRecipe);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_EndNight, 10f), GameHost.Errors());
            // Six more seconds after the scene change give the end-night screen frames to show the
            // result.
            FrameLoop.Run(6f);
        }

        /// <summary>One order built, pushed into the oven and baked (frames until the oven is empty).</summary>
        public void Serve(Recipe recipe, Func<bool> stopEarly = null)
        {
            // The oven is taken once, so after a scene change the local still refers to the
            // destroyed object; Unity's overloaded == then makes it compare equal to null.
            OvenController oven = Night.oven;
            MakePizza(recipe);
            // Building and pushing are separate steps, so anything other than a valid pizza fails
            // here before the bake wait.
            Assert.Equal(OvenController.PizzaCheck.ValidPizza, PushToOven());
            // The wait ends when the oven is gone or empty, or when stopEarly returns true; &&
            // binds first, so stopEarly is only called when given. The result is not asserted, so
            // after 5 seconds Serve simply returns.
            FrameLoop.RunUntil(() => oven == null || oven.IsEmpty() || stopEarly != null && stopEarly(), 5f);
        }

        public void MakePizza(Recipe recipe)
        {
            // Drops the ingredients in the recipe's order, one touch sequence each.
            foreach (string name in recipe.IngredientsName) DropIngredient(name);
        }

        /// <summary>The player touches the ingredient's slot (its category's tab first) and flicks it onto the pizza.</summary>
        public void DropIngredient(string name)
        {
            IngredientController closet = Night.closet;
            // Searches sauce, then cheese, then the category slots, for an active slot currently
            // holding an ingredient of that name.
            Func<IngredientSlot> find = () => new[] { closet.Sauce, closet.Cheese }.Concat(closet.Slots)
                .FirstOrDefault(s => s.gameObject.activeSelf && s.CurrentIngredient != null && s.CurrentIngredient.Name == name);
            // The ingredient is not showing, so the tab for its category is touched, which changes
            // the slots before the second search.
            if (find() == null)
            {
                Ingredient.IngrCategory category = GameController.Instance.Configuration.Pizzas.FindIngredient(name).Category;
                // Single needs exactly one tab with that category. BuildNight creates one each for
                // Vegetable, Meat and Other, so an ingredient of any other category throws here.
                closet.GetComponentsInChildren<CategoryChangerButton>().Single(b => b.Category == category).TouchEvent();
            }
            // If the ingredient is still not found after the tab change, find() returns null and
            // this call throws.
            find().SelectIngredient();
            // A touch near the bottom edge, then a move to (540, 960), the centre of the 1080×1920
            // canvas, where the pizza's touch area sits, then a release. Each position lasts one
            // frame.
            Input.SetTouches(new Vector2(540, 100));
            FrameLoop.Step();
            Input.SetTouches(new Vector2(540, 960));
            FrameLoop.Step();
            Input.SetTouches();
            FrameLoop.Step();
        }

        /// <summary>The player swipes the pizza up from the screen's centre; returns the oven's answer as seen.</summary>
        public OvenController.PizzaCheck PushToOven()
        {
            // Records the oven's served count and the pizza's ingredient count before the swipe,
            // because the result is worked out afterwards from what changed.
            OvenController oven = Night.oven;
            int served = oven.Queue.PizzaOutCount;
            int before = oven.pizza.ListOfIngredients.Count;
            // Press at the centre, drag 240 pixels up to y 1200 and release there, one frame per
            // step.
            Input.SetMouse(new Vector3(540, 960, 0), true);
            FrameLoop.Step();
            Input.SetMouse(new Vector3(540, 1200, 0), true);
            FrameLoop.Step();
            Input.SetMouse(new Vector3(540, 1200, 0), false);
            FrameLoop.Step();
            // Puts the mouse back at the centre, released, without stepping a frame.
            Input.SetMouse(new Vector3(540, 960, 0), false);

            OvenController.PizzaCheck result;
            // The checks run in this order. A served count that went from 3 to 4 means ValidPizza
            // even if other flags are set. Otherwise a visible wrong-pizza marker means
            // WrongPizza, and a pizza that had no ingredients before the swipe means EmptyPizza.
            // Anything else is taken as a full oven.
            if (oven.Queue.PizzaOutCount > served) result = OvenController.PizzaCheck.ValidPizza;
            else if (oven.pizza.WrongPizza.activeSelf) result = OvenController.PizzaCheck.WrongPizza;
            else if (before == 0) result = OvenController.PizzaCheck.EmptyPizza;
            else result = OvenController.PizzaCheck.FullOven;
            // Runs 0.6 seconds of frames after the answer has been read.
            FrameLoop.Run(0.6f);
            return result;
        }

        // ---- the gameplay scene -----------------------------------------------------------------

        NightObjects BuildNight()
        {
            // All wiring happens while the canvas is inactive; it and the gameplay root are only
            // activated at the end.
            NightObjects n = new NightObjects();
            GameObject canvas = Canvas();
            canvas.SetActive(false);
            // A camera tagged MainCamera at z -10, which Unity's Camera.main looks up by that tag,
            // plus an EventSystem for UI input.
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // Prefabs the scene's fields point at: kept under an inactive holder, as assets.
            GameObject prefabs = new GameObject("Prefabs");
            // Objects under this holder are inactive in the hierarchy, so their scripts do not run
            // where they sit.
            prefabs.SetActive(false);

            // A root object of the scene (it is kept over the next scene), activated with the scene.
            GameObject gpObj = UI("GamePlay", null);
            // Kept inactive until the end so GamePlayController, added last, does not wake before
            // the rest is wired.
            gpObj.SetActive(false);
            // The same Text is stored on NightObjects and handed to the gameplay controller
            // further down.
            n.gameOverMessage = Txt("GameOverMessage", canvas);

            FeedBackMessageController feedback = Add<FeedBackMessageController>("FeedBack", canvas, typeof(CanvasGroup));
            // Five message Text objects under the feedback controller.
            feedback.MessageTexts = Enumerable.Range(0, 5).Select(i => UI("msg" + i, feedback.gameObject, typeof(Text))).ToList();

            // Queue and streams.
            HurryUpController hurry = Add<HurryUpController>("HurryUp", canvas, typeof(Image), typeof(Animator));
            hurry.HurryUpMusic = new AudioClip();
            QueueController queue = Add<QueueController>("Queue", canvas, typeof(AudioSource));
            n.queue = queue;
            queue.HurryUp = hurry;
            // One marker per QueueSlots, spaced 100 units apart along x; with 8 slots they sit at
            // x 0 to 700. Each points back to the queue.
            queue.Slots = new List<QueueMarker>();
            for (int i = 0; i < QueueSlots; i++)
            {
                QueueMarker marker = Add<QueueMarker>("Marker" + i, queue.gameObject, typeof(Image), typeof(CanvasGroup), typeof(Animator));
                marker.transform.localPosition = new Vector3(100 * i, 0, 0);
                marker.Controller = queue;
                marker.DefaultColor = Color.white;
                marker.DangerColor = Color.red;
                queue.Slots.Add(marker);
            }
            PizzaStreamController streams = Add<PizzaStreamController>("Streams", canvas);
            streams.queue = queue;

            // Scores.
            LevelPerformanceController performance = Add<LevelPerformanceController>("Performance", canvas);
            // Three counters for money, XP and points, each with the plain "{0}" mask from
            // CounterUI.
            performance.TextScoreMoney = CounterUI("Money", performance.gameObject);
            performance.TextScoreXP = CounterUI("XP", performance.gameObject);
            performance.TextScorePoints = CounterUI("Points", performance.gameObject);
            performance.MoneyBonus = Add<Text>("MoneyBonus", performance.gameObject, typeof(CanvasGroup));

            // Night timer with its bonus-time bar.
            NightTimer timer = Add<NightTimer>("NightTimer", canvas, typeof(Image));
            timer.SpriteOverlay = Add<Image>("Progress", timer.gameObject);
            // Separate frozen and normal sprites for the timer's base and progress bar; the
            // hurry-up effect is shared with the queue.
            timer.FroozenBase = new Sprite();
            timer.FroozenProgress = new Sprite();
            timer.NormalBase = new Sprite();
            timer.NormalProgress = new Sprite();
            timer.HurryUpEffect = hurry;
            NightTimerBonusAnimation timeBonus = Add<NightTimerBonusAnimation>("TimeBonus", timer.gameObject, typeof(CanvasGroup), typeof(AudioSource), typeof(Animator));
            timeBonus.Timer = timer.SpriteOverlay;
            timeBonus.Container = Add<RectTransform>("Container", timeBonus.gameObject);
            timeBonus.Container.sizeDelta = new Vector2(400, 40);
            timeBonus.ProgressSprite = Add<Image>("ProgressSprite", timeBonus.gameObject);
            // The combo object sits under the inactive prefab holder, while the coin target reuses
            // the XP counter's object.
            timeBonus.combo = UI("Combo", prefabs, typeof(Text));
            timeBonus.Coin = performance.TextScoreXP.gameObject;
            timeBonus.Hit = UI("Hit", timeBonus.gameObject);
            timer.BonusAnimation = timeBonus;

            // Bonus (combo) bar.
            BonusBarController bonus = Add<BonusBarController>("BonusBar", canvas, typeof(CanvasGroup), typeof(Animator));
            bonus.BonusBar = Add<Image>("Bar", bonus.gameObject);
            bonus.BonusValueText = Txt("Value", bonus.gameObject);
            bonus.BonusCountEffect = Add<CanvasGroup>("Count", bonus.gameObject, typeof(Text));
            bonus.BonusCountEmitter = Add<ParticleSystem>("Emitter", bonus.gameObject);
            bonus.TargetBonus = UI("Target", bonus.gameObject);
            bonus.Coin = UI("Coin", bonus.gameObject);
            bonus.audiosourceExcellent = Add<AudioSource>("Excellent", bonus.gameObject);
            bonus.audiosourceCombo = Add<AudioSource>("Combo", bonus.gameObject);
            bonus.audiosourceGotXp = Add<AudioSource>("GotXp", bonus.gameObject);
            bonus.BonusMissSounds = Sound(UI("Miss", bonus.gameObject));

            // Cockroaches walk over the counter.
            CockRoachController cockroach = Add<CockRoachController>("CockRoaches", canvas);
            n.cockroaches = cockroach;
            // The roaches' area is 1500×670, and the counter rectangle inside it is 600×300.
            cockroach.GetComponent<RectTransform>().sizeDelta = new Vector2(1500, 670);
            cockroach.ColliderTransform = Add<RectTransform>("Counter", cockroach.gameObject);
            cockroach.ColliderTransform.sizeDelta = new Vector2(600, 300);
            // Roach speeds range from 1 to 2.
            cockroach.minCockRoachSpeed = 1;
            cockroach.maxCockRoachSpeed = 2;
            // A roach object under the prefab holder, given to the controller as its prefab with
            // icons and three sound sources.
            CockRoach roach = Add<CockRoach>("CockRoach", prefabs, typeof(Image), typeof(Animator), typeof(CanvasGroup), typeof(SoundEffect));
            roach.icon = UI("Icon", roach.gameObject, typeof(Image));
            roach.touchIcon = UI("Touch", roach.gameObject);
            roach.GiftIcon = UI("Gift", roach.gameObject);
            roach.Watchout = UI("Watchout", roach.gameObject);
            roach.RunSoundEffect = Add<AudioSource>("Run", roach.gameObject);
            roach.InSoundEffect = Add<AudioSource>("In", roach.gameObject);
            roach.WalkSoundEffect = Add<AudioSource>("Walk", roach.gameObject);
            cockroach.CockRoachPrefab = roach.gameObject;

            // The pizza on its support; its touch area a square of 2 world units around the screen's centre.
            RectTransform support = Add<RectTransform>("PizzaSupport", canvas);
            PizzaController pizza = Add<PizzaController>("Pizza", support.gameObject, typeof(PolygonCollider2D));
            n.pizza = pizza;
            pizza.tag = "Pizza";
            pizza.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            // The collider points are local: ±100 scaled by 0.01 gives ±1 world unit, the square
            // of 2 units around the centre that the touch and swipe helpers aim at.
            pizza.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-100, -100), new Vector2(100, -100), new Vector2(100, 100), new Vector2(-100, 100) };
            pizza.PizzaSupport = support;
            GameObject pizzaObj = pizza.gameObject;
            pizza.Dough = UI("Dough", pizzaObj, typeof(Animator), typeof(CanvasGroup));
            pizza.Molho = UI("Molho", pizzaObj, typeof(Image), typeof(Animator));
            pizza.Queijo = UI("Queijo", pizzaObj, typeof(Image), typeof(Animator));
            pizza.Chocolate = UI("Chocolate", pizzaObj, typeof(Image), typeof(Animator));
            // Ten topping slots, each 120×120.
            pizza.Slots = Enumerable.Range(0, 10).Select(i => UI("Slot" + i, pizzaObj, typeof(Image), typeof(Animator))).ToList();
            pizza.Slots.ForEach(s => s.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120));
            pizza.WrongPizza = UI("Wrong", pizzaObj, typeof(Animator));
            // Starts hidden; PushToOven reads its activeSelf to tell a wrong pizza from a full
            // oven.
            pizza.WrongPizza.SetActive(false);
            pizza.DoughAnimations = UI("DoughAnimations", pizzaObj, typeof(Animator));
            pizza.OnBurnVoices = new[] { Sound(UI("Voice0", pizzaObj)), Sound(UI("Voice1", pizzaObj)) };
            pizza.WrongPizzaSound = Sound(UI("WrongSound", pizzaObj));
            pizza.queue = queue;
            pizza.cockroachcontroller = cockroach;
            performance.Pizza = pizza;

            OvenController oven = Add<OvenController>("Oven", canvas, typeof(AudioSource));
            n.oven = oven;
            oven.pizza = pizza;
            oven.Queue = queue;
            oven.bonusBar = bonus;
            oven.soundeffect = oven.GetComponent<AudioSource>();
            oven.OvenContainer = UI("Container", oven.gameObject);
            oven.TimersParent = UI("Timers", oven.gameObject);
            oven.Coin = UI("Coin", oven.gameObject);
            // One timer per OvenTimers under the timers parent, each with an overlay and a
            // done-pizza marker that has a Bonus image.
            oven.timers = Enumerable.Range(0, OvenTimers).Select(i =>
            {
                OvenTimer t = Add<OvenTimer>("Timer" + i, oven.TimersParent, typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
                t.SpriteOverlay = Add<Image>("Overlay", t.gameObject);
                t.DonePizza = Add<RectTransform>("DonePizza", t.gameObject, typeof(Text));
                UI("Bonus", t.DonePizza.gameObject, typeof(Image));
                return t;
            }).ToList();
            // The pizza's back-reference to the oven is set only once the oven and its timers
            // exist.
            pizza.Oven = oven;

            // The closet: sauce, cheese, a category's slots and the category tabs.
            IngredientController closet = Add<IngredientController>("Closet", canvas);
            n.closet = closet;
            // A single dragged-item object is shared by every slot, parked off screen at x -5000.
            ItemControl dragged = Add<ItemControl>("DraggedItem", canvas, typeof(Image));
            dragged.pizzaController = pizza;
            dragged.OffScreenPosition = new Vector3(-5000, 0, 0);
            closet.Sauce = IngredientSlotUI("Sauce", closet.gameObject, dragged);
            closet.Cheese = IngredientSlotUI("Cheese", closet.gameObject, dragged);
            // Eight category slots after sauce and cheese; DropIngredient searches them in this
            // order.
            closet.Slots = Enumerable.Range(0, 8).Select(i => IngredientSlotUI("Slot" + i, closet.gameObject, dragged)).ToList();
            closet.OtherIngredientsGroup = Add<CanvasGroup>("Others", closet.gameObject);
            closet.Background = Add<Image>("Background", closet.gameObject);
            closet.CheeseMoonGlow = UI("MoonGlow", closet.gameObject);
            // One tab per category, the invariant that DropIngredient's Single lookup relies on.
            foreach (Ingredient.IngrCategory category in new[] { Ingredient.IngrCategory.Vegetable, Ingredient.IngrCategory.Meat, Ingredient.IngrCategory.Other })
            {
                CategoryChangerButton button = Add<CategoryChangerButton>("Tab" + category, closet.gameObject, typeof(CanvasGroup), typeof(AudioSource));
                button.IngredientController = closet;
                button.Category = category;
                button.AudioSource = button.GetComponent<AudioSource>();
            }

            // The top order's recipe card.
            RecipeDisplayController recipe = Add<RecipeDisplayController>("Recipe", canvas, typeof(CanvasGroup));
            // The recipe card gets eight slots, each with its own check image.
            recipe.Slots = Enumerable.Range(0, 8).Select(i =>
            {
                GameObject slot = UI("Slot" + i, recipe.gameObject, typeof(Image));
                slot.AddComponent<SlotRecipeController>().check = UI("Check", slot, typeof(Image));
                return slot;
            }).ToList();
            recipe.Pizza = pizza;
            recipe.BonusBar = bonus;
            recipe.Closet = closet;
            // The closet and the recipe card refer to each other.
            closet.recipe = recipe;
            recipe.currentNameText = Txt("Name", recipe.gameObject);
            recipe.PizzaProfit = Txt("Profit", recipe.gameObject);
            recipe.MoneyLossText = Add<Text>("MoneyLoss", recipe.gameObject, typeof(CanvasGroup));
            recipe.RecipeImage = UI("Image", recipe.gameObject);
            recipe.Mask = Add<RectTransform>("Mask", recipe.gameObject);
            recipe.Canvas = recipe.GetComponent<CanvasGroup>();
            recipe.AnimatorBurn = Add<Animator>("Burn", recipe.gameObject);
            recipe.DropSound = Add<AudioSource>("Drop", recipe.gameObject);
            recipe.DropComboSound = Add<AudioSource>("DropCombo", recipe.gameObject);
            // Eight empty clips for the drop-combo sound.
            recipe.DropSoundComboClips = Enumerable.Range(0, 8).Select(i => new AudioClip()).ToArray();
            recipe.OnDropParticle = Add<ParticleSystem>("DropParticle", recipe.gameObject);

            // Power-ups.
            PowerUpController power = Add<PowerUpController>("PowerUps", canvas);
            // Three power-up slots; the tutorial is given the first one.
            power.Slots = Enumerable.Range(0, 3).Select(i =>
            {
                PowerUpSlot slot = Add<PowerUpSlot>("PowerSlot" + i, power.gameObject, typeof(CanvasGroup), typeof(AudioSource));
                slot.OnActivateEffect = Add<Image>("Effect", slot.gameObject);
                slot.TimerOverlay = Add<Image>("Timer", slot.gameObject);
                slot.ImageOverlay = Add<Image>("Overlay", slot.gameObject);
                slot.ImageBackground = Add<Image>("Background", slot.gameObject);
                slot.AmountText = Txt("Amount", slot.gameObject);
                return slot;
            }).ToList();
            power.nightTimer = timer;
            power.queue = queue;
            power.pizza = pizza;
            power.closet = closet;
            power.bonus = bonus;
            power.FullScreenEffectLayer = Add<Image>("FullScreen", power.gameObject);

            // Tutorial.
            TutorialController tutorial = Add<TutorialController>("Tutorial", canvas, typeof(Animator));
            GameObject tutObj = tutorial.gameObject;
            n.tutorial = tutorial;
            tutorial.ActiveTutorial = ActiveTutorial;
            tutorial.Pizza = pizza;
            tutorial.Oven = oven;
            tutorial.Closet = closet;
            tutorial.Queue = queue;
            tutorial.bonusBar = bonus;
            // The named states of the tutorial's first steps, in this order.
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

            // The pizza rush's controller prefab: level-up banner, skip button, the unlock box and the gift.
            PizzaRushController rush = Add<PizzaRushController>("PizzaRushController", prefabs);
            GameObject rushObj = rush.gameObject;
            ((RectTransform)rushObj.transform).sizeDelta = new Vector2(1080, 1920);
            // Loaded from Resources by name; if no such asset exists, the field is null.
            rush.RushConfiguration = Resources.Load<PizzaRushConfiguration>("PizzaRushConfiguration");
            rush.ForceTutorial = false;
            // Serialized lists, empty as the inspector keeps them.
            rush.AvailableRecipes = new List<Recipe>();
            rush.AvailableIngredientsName = new List<string>();
            rush.LevelUpText = Txt("LevelUp", rushObj);
            rush.SkipButton = Add<Button>("Skip", rushObj, typeof(Image));
            rush.IngredientsUnlock = Add<IngredientsUnlock>("IngredientsUnlock", rushObj, typeof(SoundEffect), typeof(AudioSource), typeof(CanvasGroup));
            rush.IngredientsUnlock.box = UI("Box", rush.IngredientsUnlock.gameObject, typeof(CanvasGroup));
            rush.IngredientsUnlock.ingredientPrefab = UI("Ingredient", prefabs, typeof(Image), typeof(CanvasGroup));
            Gift gift = Add<Gift>("Gift", prefabs, typeof(SoundEffect), typeof(AudioSource));
            gift.box = UI("Box", gift.gameObject);
            gift.icon = Add<Image>("Icon", gift.gameObject, typeof(Animator));
            rush.GiftPrefab = gift.gameObject;

            // The pause menu's help screen, put under the options popup.
            HelpScreenController helpScreen = Add<HelpScreenController>("HelpScreen", prefabs);
            // Two help pages that fade in over 0.5 seconds, after delays of 1 and 2 seconds.
            helpScreen.Fades = Enumerable.Range(0, 2).Select(i => new HelpScreenController.CanvasGroupFadeIn
            {
                CanvasGroup = Add<CanvasGroup>("Page" + i, helpScreen.gameObject),
                Duration = 0.5f,
                Delay = 1 + i,
            }).ToArray();

            // The gameplay controller starts after the scene's other scripts (the rush starts in its
            // Start and needs them ready), so it is added last.
            GamePlayController gp = gpObj.AddComponent<GamePlayController>();
            gp.canvas = canvas;
            // Empty lists for custom ingredients and gifts.
            gp.CustomIngredientsListAvaiable = new List<string>();
            gp.Gift = new List<PowerUp>();
            gp.WinSound = new AudioClip();
            gp.LooseSound = new AudioClip();
            gp.NivelText = Txt("Nivel", canvas);
            gp.GameOverMessageText = n.gameOverMessage;
            gp.OvenLinesOverlay = Add<Image>("OvenLines", canvas);
            gp.FeedBackMessage = feedback;
            gp.pizzaStreamController = streams;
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
            gp.HelpScreenPrefab = helpScreen.gameObject;

            // The canvas goes active before the gameplay root, so the controllers on the canvas
            // wake before GamePlayController does.
            canvas.SetActive(true);
            gpObj.SetActive(true);
            return n;
        }

        // ---- the scenes around the night --------------------------------------------------------

        void BuildEndNight()
        {
            // Built inactive like the night scene and activated once the screen's fields are set.
            GameObject canvas = Canvas();
            canvas.SetActive(false);
            EndNightScreenController screen = Add<EndNightScreenController>("EndNight", canvas);
            EndNight = screen;
            GameObject root = screen.gameObject;
            screen.canvas = canvas;
            screen.ShowVideoAlert = true;
            screen.lbl_money = CounterUI("Money", root);
            screen.lbl_title = Txt("TitleText", root);
            screen.title = UI("Title", root);
            screen.content = UI("Content", root, typeof(CanvasGroup));
            screen.btn = UI("Continue", root, typeof(Button), typeof(CanvasGroup));
            // The continue button starts out non-interactable.
            screen.btn.GetComponent<Button>().interactable = false;
            screen.btnGetFace = UI("GetFace", root);
            screen.hero = UI("Hero", root);
            screen.ratebutton = UI("Rate", root);
            screen.ProgressDisplay = UI("ProgressDisplay", root);
            screen.Progress = Add<Image>("Progress", screen.ProgressDisplay);

            MissionController mission = Add<MissionController>("Missions", root, typeof(CanvasGroup));
            mission.noMission = UI("NoMission", mission.gameObject);
            // Loaded from Resources; as GameObject yields null if the asset is missing or of
            // another type.
            mission.prefabObjectives = Resources.Load("Alerts/ObjectiveItem") as GameObject;
            mission.time = Txt("Time", mission.gameObject);
            mission.Money = Txt("Money", mission.gameObject);
            mission.MissionHeader = UI("Header", mission.gameObject);
            screen.missions = mission.gameObject;

            // The same level-bar layout as on the game-over screen, plus a coin sprite.
            screen.LevelBar = LevelBar(root);
            screen.LevelBar.CoinSprite = new Sprite();
            canvas.SetActive(true);
        }

        GameOverScreen BuildGameOver()
        {
            GameOverScreen s = new GameOverScreen();
            GameObject canvas = Canvas();
            canvas.SetActive(false);
            // The controller's object also gets an AudioSource.
            GameOverController c = Add<GameOverController>("GameOver", canvas, typeof(AudioSource));
            GameObject root = c.gameObject;
            s.controller = c;
            c.canvas = canvas;
            c.CharImage = Add<Animator>("Char", root);
            c.BtnYes = Add<Button>("BtnYes", root, typeof(Image));
            c.LevelBar = LevelBar(root);

            c.PowerUpVideo = UI("PowerUpVideo", root, typeof(CanvasGroup));
            c.PowerUpVideoLabel = Txt("Label", c.PowerUpVideo);
            c.PowerUpVideoIcone = Add<Image>("Icon", c.PowerUpVideo);
            c.PowerUpInfo = UI("PowerUpInfo", root, typeof(CanvasGroup));
            c.PowerUpInfoLabel = Txt("Label", c.PowerUpInfo);
            c.PowerUpInfoTitle = Txt("Title", c.PowerUpInfo);
            c.PowerUpInfoIcone = Add<Image>("Icon", c.PowerUpInfo);
            c.PowerUpAdvertise = UI("PowerUpAdvertise", root, typeof(CanvasGroup));
            c.PowerUpAdvertiseLabel = Txt("Label", c.PowerUpAdvertise);
            c.PowerUpAdvertiseTitle = Txt("Title", c.PowerUpAdvertise);
            c.PowerUpAdvertisePrice = Txt("Price", c.PowerUpAdvertise);
            c.PowerUpAdvertiseIcone = Add<Image>("Icon", c.PowerUpAdvertise);
            c.Money = CounterUI("Money", root);
            // The Text on the money counter is kept on GameOverScreen for tests to read.
            s.money = c.Money.GetComponent<Text>();

            canvas.SetActive(true);
            return s;
        }

        static LevelBarController LevelBar(GameObject parent)
        {
            // Shared by the end-night and game-over builders: a bar with a slider and level label,
            // plus level-up and cooking-point objects.
            LevelBarController bar = Add<LevelBarController>("LevelBar", parent, typeof(SoundEffect));
            bar.levelBar = UI("Bar", bar.gameObject, typeof(CanvasGroup));
            bar.progressToNextLevel = Add<Slider>("Slider", bar.levelBar);
            bar.lblNivel = Txt("Nivel", bar.levelBar);
            bar.lblBonusMultiplier = Txt("Multiplier", bar.gameObject);
            bar.levelup = UI("LevelUp", bar.gameObject, typeof(Text));
            bar.cplevelUp = UI("CookingPoint", bar.gameObject, typeof(Image), typeof(CanvasGroup));
            bar.cplevelUpTarget = UI("CookingPointTarget", bar.gameObject);
            return bar;
        }

        /// <summary>The rush lobby: best score, leaderboard and login.</summary>
        void BuildLobby()
        {
            GameObject canvas = Canvas();
            canvas.SetActive(false);
            // The controller's root is separate from the canvas and stays inactive until both are
            // wired.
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
            c.lbl_XP = CounterUI("XP", c.ScoreObject);
            // Unlike the other counters' "{0}", this mask groups digits, so 12345 shows as 12,345
            // in a culture that groups with commas.
            c.lbl_XP.Mask = "{0:N0}";
            c.lbl_Score = Txt("BestScore", c.CenterDisplay);
            c.lbl_Play = Txt("Play", c.BtnYes.gameObject);
            c.lbl_Baloon = Txt("Text", c.Baloon);
            c.blk_record = Add<BlinkText>("Record", c.CenterDisplay, typeof(Text));
            c.blk_recordBig = Add<BlinkText>("RecordBig", c.ScoreObject, typeof(Text));
            c.LoginButton = Add<Button>("Login", canvas, typeof(Image));
            // A prefab holder of the lobby's own, inactive, holding the ranking row and the
            // first-place row.
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            c.RankingPrefab = RankingNode("RankingNode", prefabs);
            c.RankingPrefab1st = RankingNode("RankingNode1st", prefabs);
            c.RankingDisplay = UI("Ranking", canvas, typeof(CanvasGroup));
            c.Loader = UI("Loader", c.RankingDisplay);
            c.RankingContent = UI("Content", c.RankingDisplay);
            c.Moon = UI("Moon", canvas);
            canvas.SetActive(true);
            // The canvas is activated first, then the controller's root; Lobby is only assigned
            // after both.
            root.SetActive(true);
            Lobby = c;
        }

        static GameObject RankingNode(string name, GameObject parent)
        {
            // A ranking row with name and score texts, returned as its GameObject for use as a
            // prefab.
            RankingNode node = Add<RankingNode>(name, parent);
            node.nameText = Txt("Name", node.gameObject);
            node.score = Txt("Score", node.gameObject);
            return node.gameObject;
        }

        // ---- pieces -----------------------------------------------------------------------------

        static GameObject Canvas()
        {
            // A root canvas sized 1080×1920; the touch positions used above are in this space. The
            // GraphicRaycaster lets UI elements receive hits.
            GameObject canvas = UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            return canvas;
        }

        static TutorialSlider Slider(string name, GameObject parent, int slides)
        {
            // The slider's own AudioSource doubles as its click sound, and each slide is a
            // CanvasGroup child.
            TutorialSlider slider = Add<TutorialSlider>(name, parent, typeof(AudioSource));
            slider.ClickSound = slider.GetComponent<AudioSource>();
            slider.slides = Enumerable.Range(0, slides).Select(i => Add<CanvasGroup>("Slide" + i, slider.gameObject)).ToList();
            return slider;
        }

        static IngredientSlot IngredientSlotUI(string name, GameObject parent, ItemControl item)
        {
            // Each slot shares the dragged item, has a Locked child and uses its own AudioSource.
            IngredientSlot slot = Add<IngredientSlot>(name, parent, typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
            slot.Item = item;
            slot.locked = UI("Locked", slot.gameObject);
            slot.AudioSourceRef = slot.GetComponent<AudioSource>();
            return slot;
        }

        static Counter CounterUI(string name, GameObject parent)
        {
            Counter counter = Add<Counter>(name, parent, typeof(Text));
            // The plain "{0}" mask, which the lobby's XP counter overrides.
            counter.Mask = "{0}";
            return counter;
        }

        static RandomSound Sound(GameObject go)
        {
            // One empty clip, played through the object's existing AudioSource or a newly added
            // one.
            return new RandomSound { Sounds = new[] { new AudioClip() }, Source = go.GetComponent<AudioSource>() ?? go.AddComponent<AudioSource>() };
        }

        static Text Txt(string name, GameObject parent)
        {
            return Add<Text>(name, parent);
        }

        static T Add<T>(string name, GameObject parent, params Type[] components) where T : Component
        {
            GameObject go = UI(name, parent, components);
            // Creates the object through UI with the listed component types. It returns the T
            // already there, as when T is among those types, and otherwise adds one.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
