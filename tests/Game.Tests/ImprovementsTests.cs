using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 10, the improvements shop (scene ImprovementsMenu, ImprovementsController) and the pizzeria
/// of the main menu (PizzariaController, TimerProfit, TimerData): buy, use and remove improvements
/// and ovens; profit over time, offline too; collect it.
/// </summary>
public class ImprovementsTests : IDisposable
{
    readonly GameHost host = new GameHost();
    ImprovementsController shop;
    PizzariaController pizzaria;
    TimerProfit timer;

    public void Dispose() { host.Dispose(); }

    void Launch()
    {
        host.Launch(SystemLanguage.English, Build);
    }

    void Build(string scene)
    {
        if (scene == InterfaceControllerManager.scene_ImprovementsMenu) shop = PizzariaScene.BuildShop();
        else if (scene == InterfaceControllerManager.scene_MainMenu) PizzariaScene.BuildMainMenu(out pizzaria, out timer);
        else ShopScene.MenuCanvas();
    }

    /// <summary>
    /// To the main menu (where the story's start leads), then its improvements button; returns when
    /// the shop is on screen.
    /// </summary>
    void EnterShop()
    {
        if (SceneManager.GetActiveScene().name != InterfaceControllerManager.scene_MainMenu)
        {
            InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_MainMenu);
            WaitFor(InterfaceControllerManager.scene_MainMenu);
        }
        ShopScene.Menu().buyImproviments();
        WaitFor(InterfaceControllerManager.scene_ImprovementsMenu);
    }

    static void WaitFor(string scene)
    {
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == scene && !InterfaceControllerManager.Instance.isLoading, 10f),
            scene + " not loaded" + GameHost.Errors());
        FrameLoop.Run(1f);
    }

    ImprovementNode Node(string id)
    {
        return shop.scrollPanelContent.GetComponentsInChildren<ImprovementNode>(true).Single(n => n.id.ID == id);
    }

    string[] Shown()
    {
        return shop.scrollPanelContent.GetComponentsInChildren<ImprovementNode>().Select(n => n.id.ID).ToArray();
    }

    static T Window<T>() where T : Component
    {
        return InterfaceControllerManager.Instance.currentCanvas.GetComponentsInChildren<T>().SingleOrDefault();
    }

    static Improvement Find(string id)
    {
        return GameController.Instance.Configuration.Improvements.Find(i => i.ID == id);
    }

    /// <summary>The popup's buy button, then yes in the confirmation.</summary>
    static void Buy(ImprovementNode node)
    {
        node.DoClick();
        FrameLoop.Run(1f);
        Window<popupImprovement>().confirmForm();
        FrameLoop.Run(1f);
        windowAlertGuest confirm = Window<windowAlertGuest>();
        if (confirm != null) confirm.confirmForm();
        FrameLoop.Run(2f);
    }

    [Fact]
    public void BuyAndUseAnImprovement_ItsProfitAccrues_AndIsCollectedIntoMoney()
    {
        Launch();
        // The second mission's first night is played: the pizzeria shows its money from then on.
        GameConfiguration conf = GameController.Instance.Configuration;
        PlayerDataManager player = PlayerDataManager.Instance;
        player.GetNextMission(conf);
        FrameLoop.Run(conf.Missions[1].TimeToUnlock + 1, 0.5f);
        Assert.Equal(PlayerDataManager.MissionState.OnMission, player.StateOfMission);
        player.ContinueToNextLevel();

        EnterShop();
        Assert.Equal("1,000", shop.lblMoney.text);
        Assert.Equal(new[] { "lvl1_display_1", "lvl1_plant_1", "lvl2_balcony", "lvl2_display_1" }, Shown());
        Assert.True(Node("lvl1_display_1").bestBuyIcon.activeSelf);

        Buy(Node("lvl1_display_1"));

        Assert.Equal(500, player.Money);
        Assert.Contains("lvl1_display_1", player.AvailableImprovements);
        Assert.Contains("lvl1_display_1", player.DisplayImprovements);
        Assert.Equal(LanguageManager.Get("POPUP_UNLOCKIMPROOVEMENTS", LanguageManager.Get("IMPROVEMENT_lvl1_display_1")), Window<notificationAlert>().label.text);
        Assert.Equal("500", shop.lblMoney.text);
        Assert.DoesNotContain("lvl1_display_1", Shown());
        shop.OpenItensAba();
        Assert.Equal(new[] { "lvl1_display_1" }, Shown());
        Assert.True(Node("lvl1_display_1").Bin.activeSelf);
        Assert.False(Node("lvl1_display_1").Use.activeSelf);

        // Back in the main menu the pizzeria holds it; its profit comes with the next payout.
        shop.goBack();
        WaitFor(InterfaceControllerManager.scene_MainMenu);
        ImprovementDisplay display = pizzaria.slots[0].Improvements.Single().display;
        Assert.Same(Find("lvl1_display_1"), pizzaria.slots[0].Improvements[0].improvement);
        Assert.False(display.ProfitBtn.activeSelf);
        Assert.True(display.SpinProfit.activeSelf);
        // The start profit is in the bag already.
        Assert.True(pizzaria.MoneyBag.activeSelf);
        pizzaria.GetMoney();
        Assert.Equal(500 + conf.FixedProfit, player.Money);
        Assert.False(pizzaria.MoneyBag.activeSelf);

        int remain = player.Timer.GetRemainTimeToProfit();
        Assert.InRange(remain, 1, conf.TimeToFixedProfit);
        Assert.Equal(LanguageManager.Get("MENU_MISSIONTIME_MINUTES", Mathf.CeilToInt(remain / 60f)), timer.time.text);
        FrameLoop.Run(remain + 1, 0.5f);

        Assert.True(pizzaria.MoneyBag.activeSelf);
        Assert.True(display.ProfitBtn.activeSelf);
        Assert.False(display.SpinProfit.activeSelf);
        display.GetProfit();
        pizzaria.GetMoney();
        Assert.Equal(500 + 2 * conf.FixedProfit + 50, player.Money);
        Assert.Equal(0, player.Profit);
        Assert.Equal(0, Find("lvl1_display_1").Profit);
        Assert.False(display.ProfitBtn.activeSelf);
        Assert.Empty(LanguageManager.NotFoundedKeys);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    /// <summary>
    /// An oven bought takes the place of the one in use (the night's oven is the displayed one);
    /// removing it puts the default oven back, and Use brings it in again.
    /// </summary>
    [Fact]
    public void UseAndRemoveAnOven_OneOvenInUse_DefaultOvenWhenRemoved()
    {
        Launch();
        PlayerDataManager player = PlayerDataManager.Instance;
        player.EarnMoney(1000);
        EnterShop();
        shop.OpenOvensAba();
        Assert.Equal(new[] { "DefaultOvenLVL2", "TurboOven" }, Shown());

        Node("DefaultOvenLVL2").callBackAlert(true);
        FrameLoop.Run(2f);
        shop.OpenItensAba();

        Assert.Equal(new[] { "DefaultOvenLVL2" }, DisplayedOvens());
        Assert.Equal(new[] { "DefaultOven", "DefaultOvenLVL2" }, Shown());
        Assert.True(Node("DefaultOvenLVL2").Bin.activeSelf);
        Assert.True(Node("DefaultOven").Use.activeSelf);

        Node("DefaultOvenLVL2").Activate();
        FrameLoop.Run(1f);
        Assert.Equal(new[] { "DefaultOven" }, DisplayedOvens());
        Assert.True(Node("DefaultOvenLVL2").Use.activeSelf);

        Node("DefaultOvenLVL2").Activate();
        FrameLoop.Run(1f);
        Assert.Equal(new[] { "DefaultOvenLVL2" }, DisplayedOvens());
        Assert.Equal(500, player.Money);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    static string[] DisplayedOvens()
    {
        return GameController.Instance.Configuration.Improvements
            .Where(i => i.Type == Improvement.TypeOf.Oven && PlayerDataManager.Instance.DisplayImprovements.Contains(i.ID))
            .Select(i => i.ID).ToArray();
    }

    /// <summary>
    /// A floor the player has not reached is refused with its alert, before any confirmation:
    /// nothing spent or owned. (Too few coins: AlertTests.)
    /// </summary>
    [Fact]
    public void FloorNotReached_PurchaseRefused()
    {
        Launch();
        EnterShop();

        Node("lvl2_display_1").DoClick();
        FrameLoop.Run(1f);
        Assert.True(Window<popupImprovement>().locked.activeSelf);
        Window<popupImprovement>().confirmForm();
        FrameLoop.Run(1f);

        Assert.Equal(string.Format(LanguageManager.Get("NOTIFICATION_STAGEREQUEST"), 1), Window<windowAlert>().label.text);
        Assert.Null(Window<windowAlertGuest>());
        Assert.NotNull(Window<popupImprovement>());
        Assert.Equal(1000, PlayerDataManager.Instance.Money);
        Assert.DoesNotContain("lvl2_display_1", PlayerDataManager.Instance.AvailableImprovements);
        Assert.Contains("lvl2_display_1", Shown());
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    /// <summary>
    /// Time away pays at the next launch: the pizzeria's profit and each improvement's once, however
    /// long the player was away (an uncollected profit does not stack); a deadline still ahead pays
    /// nothing yet and the timer goes on from it.
    /// </summary>
    [Theory]
    [InlineData(-10 * 180, 200, 50)]
    [InlineData(60, 0, 0)]
    public void OfflineProfit_PaidOnceAtLaunch_WhenItsTimeHasPassed(int deadlineFromNow, int profit, int improvementProfit)
    {
        Launch();
        PlayerDataManager player = PlayerDataManager.Instance;
        Assert.True(GameController.Instance.unlockImprovement(Find("lvl1_display_1")));
        player.GetProfit();
        GameController.Instance.Save();

        // The same save as the player left it, with the next payout due at the given time.
        Dictionary<string, string> data = new JSONObject(SaveManager.GetJSONFromDictionary()).ToDictionary();
        data[GlobalConfiguration.SavePrefix + "_TIMETONEXTPROFIT"] = DateTime.Now.AddSeconds(deadlineFromNow).ToFileTime().ToString();
        PlayerPrefs.SetString(GlobalConfiguration.SavePrefix + "data", Convert.ToBase64String(Encoding.UTF8.GetBytes(new JSONObject(data).ToString())));
        host.Quit();

        Launch();
        player = PlayerDataManager.Instance;
        Assert.Equal(profit, player.Profit);
        Assert.Equal(improvementProfit, Find("lvl1_display_1").Profit);
        Assert.True(player.Timer.isScheduledProfit);
        int expectedRemain = deadlineFromNow > 0 ? deadlineFromNow : GameController.Instance.Configuration.TimeToFixedProfit;
        Assert.InRange(player.Timer.GetRemainTimeToProfit(), expectedRemain - 5, expectedRemain);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }
}

/// <summary>
/// The ImprovementsMenu scene's objects, and the main menu's pizzeria with its profit timer, as the
/// scenes hold them.
/// </summary>
static class PizzariaScene
{
    static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        return ShopScene.UI(name, parent, components);
    }

    public static ImprovementsController BuildShop()
    {
        GameObject canvas = ShopScene.Canvas();
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        GameObject root = new GameObject("ImprovementsController");
        root.SetActive(false);
        ImprovementsController shop = root.AddComponent<ImprovementsController>();
        shop.canvas = canvas;
        GameObject scroll = UI("Scroll", canvas, typeof(ScrollRect));
        shop.ScrollPanel = scroll.GetComponent<ScrollRect>();
        shop.scrollPanelContent = UI("Content", scroll);
        shop.ScrollPanel.content = shop.scrollPanelContent.GetComponent<RectTransform>();
        shop.lblMoney = UI("Money", canvas, typeof(Text)).GetComponent<Text>();
        shop.Message = UI("Message", canvas, typeof(Text)).GetComponent<Text>();
        shop.btnBuy = UI("BtnBuy", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.btnItens = UI("BtnItens", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.btnOvens = UI("BtnOvens", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.btnStage = UI("BtnStage", canvas, typeof(Image), typeof(Button), typeof(CanvasGroup));
        shop.GetMoreCoins = UI("GetMoreCoins", canvas, typeof(Image), typeof(Button)).GetComponent<Button>();
        shop.OverlayOven01 = Overlay(prefabs);
        shop.OverlayOven02 = Overlay(prefabs);
        shop.nodeDefault = Node(prefabs);
        root.SetActive(true);
        return shop;
    }

    static GameObject Node(GameObject parent)
    {
        GameObject go = UI("ImprovementNode", parent, typeof(Button));
        ImprovementNode node = go.AddComponent<ImprovementNode>();
        node.background = go.AddComponent<Image>();
        node.title = UI("Title", go, typeof(Text)).GetComponent<Text>();
        node.price = UI("Price", go, typeof(Text)).GetComponent<Text>();
        node.level = UI("Level", go, typeof(Text)).GetComponent<Text>();
        node.bestBuyIcon = UI("BestBuy", go, typeof(Image));
        node.icon = UI("Icon", go, typeof(Image)).GetComponent<Image>();
        node.levelLock = UI("Lock", go, typeof(Image));
        node.Bin = UI("Bin", go, typeof(Image), typeof(Button));
        node.Use = UI("Use", go, typeof(Image), typeof(Button));
        return go;
    }

    static GameObject Overlay(GameObject parent)
    {
        GameObject go = UI("OverlayOven", parent, typeof(Image), typeof(CanvasGroup));
        OverlayTutorial overlay = go.AddComponent<OverlayTutorial>();
        overlay.textMessage = UI("Message", go, typeof(Text)).GetComponent<Text>();
        overlay.referenceToObject = UI("Reference", go);
        return go;
    }

    /// <summary>The main menu's canvas with the pizzeria: a floor slot per mission, the money bag and the profit timer.</summary>
    public static void BuildMainMenu(out PizzariaController pizzaria, out TimerProfit timer)
    {
        GameObject canvas = ShopScene.MenuCanvas();
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        GameObject root = UI("Pizzaria", canvas);
        root.SetActive(false);
        pizzaria = root.AddComponent<PizzariaController>();
        pizzaria.IsMainMenu = true;
        pizzaria.slots = new List<SlotController>();
        for (int i = 0; i < GameController.Instance.Configuration.Missions.Count; i++)
            pizzaria.slots.Add(UI("Slot" + i, root).AddComponent<SlotController>());
        pizzaria.RoofTransform = UI("Roof", root).transform;
        pizzaria.MoneyBag = UI("MoneyBag", root, typeof(Image), typeof(Button));
        pizzaria.MoneyTarget = UI("MoneyTarget", canvas, typeof(Image));
        pizzaria.DisableFloorMaterial = new Material();
        pizzaria.Timer = UI("Timer", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        timer = pizzaria.Timer.gameObject.AddComponent<TimerProfit>();
        timer.Progress = UI("Progress", pizzaria.Timer.gameObject, typeof(Image)).GetComponent<Image>();
        timer.time = UI("Time", pizzaria.Timer.gameObject, typeof(Text)).GetComponent<Text>();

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
    }
}
