/*
 * Builds in code the objects each menu scene holds, so the game's controllers find their inspector
 * fields already bound when a scene loads. Build picks a builder by scene name. Each builder makes
 * a canvas and child UI objects. It adds the controller to a root kept inactive, fills its fields
 * and only then activates the root, so the controller's Awake and OnEnable run with everything in
 * place. The built controllers stay in the public fields for the tests to reach. The static
 * helpers make pieces that can also be built alone: a canvas, the logo, the power-up window and a
 * bare controller for the menu's buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the menu scenes hold, built when the game loads them: the controller of each scene with
/// its inspector fields and the children they bind.
/// </summary>
public class MenuScenes
{
    /// <summary>
    /// Each of these holds the controller from the latest load of its scene; loading the scene
    /// again replaces it, and a scene not yet loaded leaves it null.
    /// </summary>
    public StartMenuController StartMenu;
    public CutSceneController Cutscene;
    /// <summary>
    /// The same list object as the talk stage's baloons, so tests see the balloons the cutscene
    /// drives, in key order.
    /// </summary>
    public List<Baloon> Balloons;
    public MainMenuController MainMenu;
    public GetItensController IngredientsShop;
    public ImprovementsController ImprovementsShop;
    public StoreMoneyController Store;

    /// <summary>
    /// Exact scene names are tried first, then any name starting with "CutsceneMission" builds a
    /// mission cutscene; a name matching none builds nothing, and that scene loads empty.
    /// </summary>
    public void Build(string scene)
    {
        if (scene == InterfaceControllerManager.scene_StartMenu) StartMenu = BuildStartMenu();
        else if (scene == InterfaceControllerManager.scene_CutScene1) BuildCutscene(true);
        else if (scene.StartsWith("CutsceneMission")) BuildCutscene(false);
        else if (scene == InterfaceControllerManager.scene_MainMenu) BuildMainMenu();
        else if (scene == InterfaceControllerManager.scene_UseMoneyMenu) BuildIngredientsShop();
        else if (scene == InterfaceControllerManager.scene_ImprovementsMenu) BuildImprovementsShop();
        else if (scene == InterfaceControllerManager.scene_StoreMoneyMenu) BuildStore();
    }

    /// <summary>
    /// Fixed at 1920 by 1080, and given a GraphicRaycaster so button clicks and pointer events can
    /// reach the UI under it.
    /// </summary>
    public static GameObject Canvas()
    {
        GameObject canvas = UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        return canvas;
    }

    /// <summary>What a menu scene's controller does in Awake: its canvas set up with the game.</summary>
    public static GameObject MenuCanvas()
    {
        GameObject canvas = Canvas();
        GameController.SetUp(canvas);
        return canvas;
    }

    /// <summary>The main menu's controller, only for its buttons (its scene setup does not run).</summary>
    public static MainMenuController MenuButtons()
    {
        // The object is deactivated before the controller is added, so Awake, Start and Update
        // never run and no setup touches its unset fields; the object stays inactive and is not
        // destroyed here.
        GameObject go = new GameObject("MainMenu");
        go.SetActive(false);
        return go.AddComponent<MainMenuController>();
    }

    /// <summary>The player presses the pizzeria's money bag: pointer down (its EventTrigger), then its button's click.</summary>
    public static void PressMoneyBag(PizzariaController pizzaria)
    {
        // Calls the trigger's handler directly, which fires whatever is registered for pointer
        // down, and then GetMoney, as the button's click would; the order matches a real press.
        pizzaria.MoneyBag.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData(EventSystem.current));
        pizzaria.GetMoney();
    }

    /// <summary>
    /// The RectTransform goes on first, so the UI components added next find a rect rather than a
    /// plain Transform; components are added in the given order, and SetParent with false keeps the
    /// local values rather than the world position.
    /// </summary>
    public static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        foreach (Type t in components) go.AddComponent(t);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Text Label(string name, GameObject parent) { return UI(name, parent, typeof(Text)).GetComponent<Text>(); }

    /// <summary>An inactive holder: prefabs under it do not run, only their copies.</summary>
    static GameObject Prefabs()
    {
        // Each builder makes its own holder; holders stay at the scene root, outside the canvas.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        return prefabs;
    }

    static Counter NewCounter(string name, GameObject parent)
    {
        // The Text and AudioSource are added before the Counter, and the object is inactive while
        // the Counter is added, so its Awake runs only on SetActive(true), after Mask is set.
        GameObject go = UI(name, parent, typeof(Text), typeof(AudioSource));
        go.SetActive(false);
        Counter c = go.AddComponent<Counter>();
        c.Mask = "{0}";
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Unlike the controllers, these are built active: AddComponent runs the panel's Awake at once
    /// without these values, and they are set before its Start.
    /// </summary>
    static ShowableRectTransform Showable(string name, GameObject parent, params Type[] components)
    {
        GameObject go = UI(name, parent, components);
        ShowableRectTransform s = go.AddComponent<ShowableRectTransform>();
        s.Duration = 0.5f;
        s.MoveOutOnHide = true;
        // An empty array rather than null: there is nothing to disable on hide.
        s.ToBeDisabledObjects = new GameObject[0];
        return s;
    }

    /// <summary>A button with its icon and its pulsing badge (child 1), as the menu animates it.</summary>
    static GameObject MenuButton(string name, GameObject parent)
    {
        // Icon is made before Badge so that the badge is child 1; swapping these two lines moves
        // the badge.
        GameObject go = UI(name, parent, typeof(Button), typeof(CanvasGroup), typeof(Image));
        UI("Icon", go, typeof(Image));
        UI("Badge", go, typeof(Image));
        return go;
    }

    /// <summary>A tutorial overlay prefab: its fade, its message and what it points at.</summary>
    static GameObject Overlay(string name, GameObject parent)
    {
        // With a null parent, as the main menu passes, the overlay is a live object at the scene
        // root; the shops pass their inactive prefab holder instead.
        GameObject go = UI(name, parent, typeof(Image), typeof(CanvasGroup), typeof(OverlayTutorial));
        GameObject text = UI("Message", go, typeof(Text), typeof(TextMultilanguage));
        go.GetComponent<OverlayTutorial>().textMessage = text.GetComponent<Text>();
        // An empty child standing for the object the tip points at.
        go.GetComponent<OverlayTutorial>().referenceToObject = UI("Reference", go);
        // The prefab is a live object here: its text gets a key of its own.
        text.GetComponent<TextMultilanguage>().key = "TUTORIAL_TIP";
        return go;
    }

    public static LogoAnimation Logo()
    {
        // Inactive while it is wired, so LogoAnimation wakes with all its fields; it is not
        // parented to any canvas.
        GameObject go = new GameObject("Logo");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        LogoAnimation logo = go.AddComponent<LogoAnimation>();
        logo.logo = UI("logo", go, typeof(Image));
        logo.label = Label("label", go);
        logo.LoadingCanvas = UI("loading", go, typeof(Canvas)).GetComponent<Canvas>();
        // The bar lives under the loading canvas, so showing or hiding that canvas carries the bar
        // with it.
        logo.LoadingBar = UI("bar", logo.LoadingCanvas.gameObject, typeof(Scrollbar)).GetComponent<Scrollbar>();
        logo.particle = UI("particle", go, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // The loading time is kept between 2 and 4 seconds.
        logo.LoadingTimeLimits = new FloatRange { Min = 2f, Max = 4f };
        go.SetActive(true);
        return logo;
    }

    /// <summary>The power-up picker, hidden in the scene: its node prefab, details and three slots.</summary>
    public static windowPowerUp PowerUpWindow(GameObject canvas, LogoAnimation logo)
    {
        GameObject root = UI("windowPowerUp", canvas, typeof(Image));
        // The root is never reactivated here: the window starts hidden, and its Awake waits until
        // something shows it.
        root.SetActive(false);
        windowPowerUp w = root.AddComponent<windowPowerUp>();
        w.window = UI("window", root);
        w.container = UI("container", w.window);
        w.details = UI("details", w.window);
        w.detailsTitle = Label("title", w.details);
        w.detailsAbout = Label("about", w.details);
        w.detailsIcon = UI("icon", w.details, typeof(Image)).GetComponent<Image>();
        w.slots = new DropItem[3];
        // Each slot points back to the window through _parent, and its clear button plays the
        // slot's own AudioSource.
        for (int i = 0; i < w.slots.Length; i++)
        {
            GameObject go = UI("slot" + i, w.window, typeof(AudioSource));
            DropItem slot = go.AddComponent<DropItem>();
            slot._parent = w;
            slot.image = UI("image", go, typeof(Image)).GetComponent<Image>();
            slot.AmountFactor = Label("factor", go);
            slot.button = UI("clear", go, typeof(Button));
            slot.buttonSound = go.GetComponent<AudioSource>();
            w.slots[i] = slot;
        }
        // The same logo object the main menu holds, so both share one loading display.
        w.logo = logo;

        // Built active at the scene root rather than under a prefab holder, so AddComponent runs
        // PowerUpNodeSelect's Awake before the fields below are set.
        GameObject node = UI("PowerUpNodeSelect", null, typeof(CanvasGroup));
        PowerUpNodeSelect n = node.AddComponent<PowerUpNodeSelect>();
        n.title = UI("title", node, typeof(Text));
        n.icon = UI("icon", node, typeof(Image));
        n.amountContainer = UI("amountContainer", node);
        n.amount = UI("amount", n.amountContainer, typeof(Text));
        n.amountFactor = Label("factor", node);
        w.prefabNode = node;
        return w;
    }

    /// <summary>The pizzeria: a floor slot per mission, the money bag, the profit timer, the display and bag prefabs.</summary>
    static PizzariaController Pizzaria(GameObject canvas)
    {
        // Display and bag prefabs go under this inactive holder; only their copies in the slots
        // run.
        GameObject prefabs = Prefabs();
        GameObject root = UI("Pizzaria", canvas);
        // Kept inactive until the end, so PizzariaController wakes with every field set.
        root.SetActive(false);
        PizzariaController pizzaria = root.AddComponent<PizzariaController>();
        pizzaria.IsMainMenu = true;
        pizzaria.slots = new List<SlotController>();
        // One slot per mission, read from the game configuration, so GameController.Instance must
        // exist before this scene is built; in the tests, two missions give Slot0 and Slot1, and a
        // bought improvement shows up in slots[0].
        for (int i = 0; i < GameController.Instance.Configuration.Missions.Count; i++)
        {
            GameObject slot = UI("Slot" + i, root);
            slot.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 600);
            pizzaria.slots.Add(slot.AddComponent<SlotController>());
        }
        pizzaria.RoofTransform = UI("Roof", root).transform;
        pizzaria.MoneyBag = UI("MoneyBag", root, typeof(Image), typeof(Button), typeof(EventTrigger));
        // The money target sits on the canvas rather than under the pizzeria root, so it stays in
        // place when the pizzeria moves or hides.
        pizzaria.MoneyTarget = UI("MoneyTarget", canvas, typeof(Image));
        pizzaria.DisableFloorMaterial = new Material();
        // The timer's CanvasGroup is the field the controller holds; TimerProfit lives on the same
        // object, and the tests read its Time label.
        pizzaria.Timer = UI("ProfitTimer", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        TimerProfit timer = pizzaria.Timer.gameObject.AddComponent<TimerProfit>();
        timer.Progress = UI("Progress", pizzaria.Timer.gameObject, typeof(Image)).GetComponent<Image>();
        timer.time = Label("Time", pizzaria.Timer.gameObject);

        // ImprovementDisplay shows either ProfitBtn or SpinProfit; the tests expect the spinner
        // while profit accrues and the button once it is due.
        GameObject display = UI("ImprovementDisplay", prefabs);
        ImprovementDisplay d = display.AddComponent<ImprovementDisplay>();
        d.ProfitBtn = UI("ProfitBtn", display, typeof(Image), typeof(Button));
        d.SpinProfit = UI("SpinProfit", display);
        d.SpinProfitProgres = UI("Progress", d.SpinProfit, typeof(Image)).GetComponent<Image>();
        pizzaria.DisplayItemPrefab = display;
        GameObject bag = UI("AnimateBag", prefabs, typeof(Image), typeof(CanvasGroup));
        UI("Text", bag, typeof(Text));
        pizzaria.AnimateBagPrefab = bag;
        root.SetActive(true);
        return pizzaria;
    }

    /// <summary>
    /// The main menu: counters and labels, the animated panels, the pizzeria, the power-up window,
    /// the tutorial overlays, and the menu controller last.
    /// </summary>
    void BuildMainMenu()
    {
        // The canvas, panels, logo and pizzeria exist before the menu controller is added, so all
        // of them are alive when its Awake runs.
        GameObject canvas = Canvas();
        GameObject top = UI("Top", canvas);
        GameObject center = UI("Center", canvas, typeof(CanvasGroup));
        LogoAnimation logo = Logo();
        PizzariaController pizzaria = Pizzaria(canvas);
        GameObject social = UI("BtnSocial", top, typeof(Image), typeof(Button));
        social.GetComponent<Image>().sprite = new Sprite { texture = new Texture2D(512, 512), textureRect = new Rect(128, 0, 128, 64) };

        // The panels start (and find their RectTransform) before the menu shows them.
        ShowableRectTransform progress = Showable("ProgressDisplay", center);
        ShowableRectTransform zoom = Showable("BtnZoom", canvas, typeof(CanvasGroup), typeof(Image), typeof(Button));
        ShowableRectTransform topInterface = Showable("TopInterface", top);
        ShowableRectTransform exit = Showable("BtnExit", top, typeof(Button));

        // The controller's root stays outside the canvas and inactive until every field is filled.
        GameObject root = new GameObject("MainMenuController");
        root.SetActive(false);
        MainMenuController menu = root.AddComponent<MainMenuController>();
        menu.canvas = canvas;
        menu.center = center;
        menu.Money = NewCounter("Money", top);
        menu.MoneyCenter = NewCounter("MoneyCenter", center);
        menu.lblNivel = Label("Nivel", center);
        menu.lblCookingPoints = Label("CookingPoints", top);
        menu.lblNight = Label("Night", center);
        menu.lblNextLevel = Label("NextLevel", center);
        menu.progressToNextLevel = UI("Progress", center, typeof(Slider)).GetComponent<Slider>();
        menu.progressDisplay = progress;
        menu.btnZoom = zoom;
        menu.TopInterface = topInterface;
        menu.btnExit = exit;
        menu.btnGetResources = MenuButton("BtnGetResources", center);
        // Both fields refer to the same button object.
        menu.GetResourcesButton = menu.btnGetResources;
        menu.btnBuyItem = MenuButton("BtnBuyItem", center);
        menu.btnSlide = UI("BtnSlide", canvas, typeof(Button));
        menu.btnStartContainer = UI("BtnStart", center, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        menu.MoreCoins = MenuButton("MoreCoins", top);
        menu.TopHorizontalLayoutTransform = UI("TopRow", top).GetComponent<RectTransform>();
        menu.StoreHorizontalLayoutTransform = UI("StoreRow", center).GetComponent<RectTransform>();
        // A null parent makes the overlays live objects at the scene root, each with its text key
        // set in Overlay.
        menu.OverlayLeft = Overlay("OverlayLeft", null);
        menu.OverlayRight = Overlay("OverlayRight", null);
        menu.OverlayUnlockPizzaRush = UI("OverlayUnlockPizzaRush", null, typeof(CanvasGroup));
        menu.Logo = logo;
        menu.Pizzaria = pizzaria;
        menu.PostSocialText = Label("PostSocial", social);
        menu.powerUpWindow = PowerUpWindow(canvas, logo);
        menu.Fireworks = UI("Fireworks", canvas, typeof(ParticleSystem));
        menu.NewFloor = UI("NewFloor", canvas, typeof(Text));
        // The audio source sits on the controller's own root.
        menu.YeahAudioSource = root.AddComponent<AudioSource>();
        root.SetActive(true);
        // Assigned only after activation, so the controller has already run its Awake by the time
        // tests can reach it.
        MainMenu = menu;
    }

    /// <summary>
    /// Returns the controller rather than storing it, so it can also be used alone; Build stores it
    /// in StartMenu.
    /// </summary>
    public static StartMenuController BuildStartMenu()
    {
        GameObject canvas = Canvas();
        GameObject root = new GameObject("StartMenuController");
        root.SetActive(false);
        StartMenuController menu = root.AddComponent<StartMenuController>();
        menu.canvas = canvas;
        menu.logo = UI("Logo", canvas);
        menu.menu = UI("Menu", canvas);
        menu.hero = UI("Hero", canvas);
        menu.btnRushLock = UI("RushLock", canvas);
        menu.bottom = UI("Bottom", canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        menu.evnenix = UI("Signature", canvas, typeof(Image)).GetComponent<Image>();
        menu.btnRush = UI("BtnRush", canvas, typeof(CanvasGroup), typeof(Button)).GetComponent<Button>();
        // The confirm sound is a component on the controller's root, added while the root is
        // inactive.
        menu.ConfirmSound = root.AddComponent<SoundEffect>();
        root.SetActive(true);
        return menu;
    }

    /// <summary>The cutscene: its controller starting on its own, the talking stage with two balloons.</summary>
    void BuildCutscene(bool opening)
    {
        GameObject canvas = Canvas();
        // Built active, as the scene holds them: the balloons and the stage hide themselves in Awake.
        GameObject stageRoot = UI("TalkingStage", canvas, typeof(AudioSource));
        GameObject intro = UI("Intro", stageRoot, typeof(CanvasGroup));
        GameObject stage = UI("Stage", stageRoot);
        Button skip = UI("Skip", stageRoot, typeof(Button), typeof(CanvasGroup)).GetComponent<Button>();
        List<Baloon> balloons = new List<Baloon>();
        // One balloon per key; each key is the language key the balloon shows.
        foreach (string key in new[] { "NOTIFICATION_NEWMISSION", "PIZZARUSH_LOCKED" })
        {
            GameObject go = UI("Baloon", stage);
            Text label = Label("Label", go);
            Animator mouth = UI("Mouth", go, typeof(Animator)).GetComponent<Animator>();
            // Inactive while the Baloon is added, so its Awake sees label, mouth, text and delay.
            go.SetActive(false);
            Baloon b = go.AddComponent<Baloon>();
            b.label = label;
            b.mouth = mouth;
            b.text = key;
            b.delay = 0.5f;
            go.SetActive(true);
            balloons.Add(b);
        }
        // Deactivating the stage calls OnDisable on the balloons already awake, and reactivating
        // it calls their OnEnable again; TalkStageController wakes only at that reactivation, with
        // its fields set.
        stageRoot.SetActive(false);
        TalkStageController talk = stageRoot.AddComponent<TalkStageController>();
        // True only for the opening cutscene, as Build passes it; mission cutscenes get false.
        talk.isFirstCutScene = opening;
        talk.intro = intro;
        talk.stage = stage;
        talk.skipButton = skip;
        talk.baloons = balloons;
        stageRoot.SetActive(true);
        Balloons = talk.baloons;

        GameObject root = new GameObject("CutSceneController");
        root.SetActive(false);
        CutSceneController cut = root.AddComponent<CutSceneController>();
        cut.Canvas = canvas;
        cut.TalkingStage = talk;
        // With autoStart set, the cutscene starts by itself once its root activates; no test call
        // is needed.
        cut.autoStart = true;
        root.SetActive(true);
        Cutscene = cut;
    }

    /// <summary>The ingredients shop (UseSkillPointsMenu): labels, the scroll planes, the recipe carousel, the node prefabs.</summary>
    void BuildIngredientsShop()
    {
        GameObject canvas = Canvas();
        GameObject prefabs = Prefabs();
        GameObject root = new GameObject("GetItensController");
        root.SetActive(false);
        GetItensController shop = root.AddComponent<GetItensController>();
        shop.canvas = canvas;
        shop.lblCookingPoints = Label("CookingPoints", canvas);
        shop.lblMoney = Label("Money", canvas);
        shop.lblLevel = Label("Level", canvas);
        shop.GetMoreCoins = UI("GetMoreCoins", canvas, typeof(Image), typeof(Button)).GetComponent<Button>();

        // The ingredient list's scroll view is 1168 wide; ScrollRectCenter goes on the object
        // holding the ScrollRect, as in the centring test.
        GameObject ingredients = UI("Ingredients", canvas, typeof(ScrollRect));
        ingredients.GetComponent<RectTransform>().sizeDelta = new Vector2(1168, 400);
        shop.IngredientsScrollPlane = UI("Content", ingredients);
        ingredients.GetComponent<ScrollRect>().content = shop.IngredientsScrollPlane.GetComponent<RectTransform>();
        shop.IngredientsScrollContainer = ingredients.AddComponent<ScrollRectCenter>();
        // The power-up list is a plain holder without a ScrollRect.
        shop.PowerUpsScrollPlane = UI("Content", UI("PowerUps", canvas));

        GameObject recipes = UI("Recipes", canvas, typeof(ScrollRect));
        recipes.GetComponent<RectTransform>().sizeDelta = new Vector2(1200, 500);
        shop.RecipesCoverFlowPlane = UI("Content", recipes);
        recipes.GetComponent<ScrollRect>().content = shop.RecipesCoverFlowPlane.GetComponent<RectTransform>();
        shop.recipesCarousel = recipes.AddComponent<ScrollRectCarousel>();
        // The carousel radius is set right after AddComponent, on the active recipes object.
        shop.recipesCarousel.Radius = 1000;

        // Both ingredient prefabs are built alike; the tutorial one is a separate object.
        shop.preFabIngredients = IngredientNode(prefabs);
        shop.preFabIngredientsTutorial = IngredientNode(prefabs);
        shop.preFabPowerUps = PowerUpNode(prefabs);
        // Loaded from Resources; "as" yields null rather than throwing if the asset is missing or
        // is not a GameObject.
        shop.preFabRecipes = Resources.Load("Alerts/RecipeNode") as GameObject;
        shop.Overlay = Overlay("Overlay", prefabs);
        root.SetActive(true);
        IngredientsShop = shop;
    }

    static GameObject IngredientNode(GameObject parent)
    {
        GameObject go = UI("IngredientNode", parent, typeof(Image), typeof(Button), typeof(CanvasGroup));
        IngredientsNode node = go.AddComponent<IngredientsNode>();
        node.title = Label("Title", go);
        node.price = Label("Price", go);
        node.icon = UI("Icon", go, typeof(Image)).GetComponent<Image>();
        node.locked = UI("Locked", go, typeof(Image));
        // The level label is a child of the lock, so hiding the lock hides the level with it.
        node.level = Label("Level", node.locked);
        return go;
    }

    static GameObject PowerUpNode(GameObject parent)
    {
        GameObject go = UI("PowerUpNode", parent, typeof(Image), typeof(Button));
        PowerUpNode node = go.AddComponent<PowerUpNode>();
        node.title = Label("Title", go);
        node.icon = UI("Icon", go, typeof(Image)).GetComponent<Image>();
        node.amountDisplay = UI("AmountDisplay", go, typeof(Image));
        node.amount = Label("Amount", node.amountDisplay);
        node.price = Label("Price", go);
        node.amountFactor = Label("Factor", go);
        return go;
    }

    /// <summary>The improvements shop (ImprovementsMenu): its tabs, the list, the oven overlays, the node prefab.</summary>
    void BuildImprovementsShop()
    {
        GameObject canvas = Canvas();
        GameObject prefabs = Prefabs();
        GameObject root = new GameObject("ImprovementsController");
        root.SetActive(false);
        ImprovementsController shop = root.AddComponent<ImprovementsController>();
        shop.canvas = canvas;
        GameObject scroll = UI("Scroll", canvas, typeof(ScrollRect));
        shop.ScrollPanel = scroll.GetComponent<ScrollRect>();
        shop.scrollPanelContent = UI("Content", scroll);
        shop.ScrollPanel.content = shop.scrollPanelContent.GetComponent<RectTransform>();
        shop.lblMoney = Label("Money", canvas);
        shop.Message = Label("Message", canvas);
        shop.btnBuy = UI("BtnBuy", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.btnItens = UI("BtnItens", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.btnOvens = UI("BtnOvens", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.btnStage = UI("BtnStage", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.GetMoreCoins = UI("GetMoreCoins", canvas, typeof(Image), typeof(Button)).GetComponent<Button>();
        // Two separate overlay objects with the same name, both under the inactive holder.
        shop.OverlayOven01 = Overlay("OverlayOven", prefabs);
        shop.OverlayOven02 = Overlay("OverlayOven", prefabs);

        GameObject go = UI("ImprovementNode", prefabs, typeof(Button));
        ImprovementNode node = go.AddComponent<ImprovementNode>();
        // The background Image is added directly to the node after the Button, not through UI.
        node.background = go.AddComponent<Image>();
        node.title = Label("Title", go);
        node.price = Label("Price", go);
        node.level = Label("Level", go);
        node.bestBuyIcon = UI("BestBuy", go, typeof(Image));
        node.icon = UI("Icon", go, typeof(Image)).GetComponent<Image>();
        node.levelLock = UI("Lock", go, typeof(Image));
        node.Bin = UI("Bin", go, typeof(Image), typeof(Button));
        node.Use = UI("Use", go, typeof(Image), typeof(Button));
        shop.nodeDefault = go;
        root.SetActive(true);
        ImprovementsShop = shop;
    }

    /// <summary>The coin store (StoreMoneyMenu): its list, the coin label, the purchaser's overlay, the node prefab.</summary>
    void BuildStore()
    {
        GameObject canvas = Canvas();
        GameObject root = new GameObject("StoreMoneyController");
        root.SetActive(false);
        StoreMoneyController store = root.AddComponent<StoreMoneyController>();
        // The Purchaser is read, not added: the lines below need one to be on the root once
        // StoreMoneyController is added.
        Purchaser purchaser = root.GetComponent<Purchaser>();
        store.canvas = canvas;
        store.scrollPanel = UI("ScrollPanel", canvas);
        store.lblMoney = Label("Money", canvas);
        store.orderMap = new[] { 2, 0, 1 };
        purchaser.storeController = store;
        purchaser.OverlayLoading = UI("OverlayLoading", canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();

        // The node prefab gets a holder of its own, made inline; it is inactive, so only copies of
        // the node run.
        GameObject go = UI("StoreMoneyNode", Prefabs());
        StoreMoneyNode node = go.AddComponent<StoreMoneyNode>();
        node.price = Label("Price", go);
        node.amount = Label("Amount", go);
        node.buttonBnt = UI("Button", go, typeof(Image), typeof(Button)).GetComponent<Button>();
        node.icon = UI("Icon", go, typeof(Image)).GetComponent<Image>();
        node.freeColor = new Color(0.2f, 0.8f, 0.2f, 1f);
        store.nodeDefault = go;
        root.SetActive(true);
        Store = store;
    }
}
