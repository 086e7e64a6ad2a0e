using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 10, the improvements shop (scene ImprovementsMenu, ImprovementsController) and the pizzeria
/// of the main menu (PizzariaController, TimerProfit, TimerData): buy, use and remove improvements
/// and ovens; profit over time, offline too; collect it.
/// </summary>
public class ImprovementsTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly MenuScenes scenes = new MenuScenes();

    ImprovementsController shop { get { return scenes.ImprovementsShop; } }
    PizzariaController pizzaria { get { return scenes.MainMenu.Pizzaria; } }

    public void Dispose() { host.Dispose(); }

    void Launch()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
    }

    /// <summary>To the main menu, then its improvements button; returns when the shop is on screen.</summary>
    void EnterShop()
    {
        if (SceneManager.GetActiveScene().name != InterfaceControllerManager.scene_MainMenu)
        {
            InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_MainMenu);
            WaitFor(InterfaceControllerManager.scene_MainMenu);
        }
        scenes.MainMenu.buyImproviments();
        WaitFor(InterfaceControllerManager.scene_ImprovementsMenu);
    }

    static void WaitFor(string scene)
    {
        GameHost.WaitForScene(scene);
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
        Assert.Equal(LanguageManager.Get("MENU_MISSIONTIME_MINUTES", Mathf.CeilToInt(remain / 60f)), pizzaria.Timer.GetComponent<TimerProfit>().time.text);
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
        GameHost.AssertNoErrors();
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
        GameHost.AssertNoErrors();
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
        GameHost.AssertNoErrors();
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
        GameHost.EditSave("_TIMETONEXTPROFIT", DateTime.Now.AddSeconds(deadlineFromNow).ToFileTime().ToString());
        host.Quit();

        Launch();
        player = PlayerDataManager.Instance;
        Assert.Equal(profit, player.Profit);
        Assert.Equal(improvementProfit, Find("lvl1_display_1").Profit);
        Assert.True(player.Timer.isScheduledProfit);
        int expectedRemain = deadlineFromNow > 0 ? deadlineFromNow : GameController.Instance.Configuration.TimeToFixedProfit;
        Assert.InRange(player.Timer.GetRemainTimeToProfit(), expectedRemain - 5, expectedRemain);
        GameHost.AssertNoErrors();
    }
}
