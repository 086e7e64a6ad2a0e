using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The scene of the alert and promo tests: a menu canvas with the game set up on it, ads ready.</summary>
internal static class AlertScene
{
    public static GameObject Canvas;

    /// <summary>Runs after the GameHost of the test has started a new process.</summary>
    public static GameObject Launch()
    {
        FrameLoop.Failures.Clear();
        Advertisement.Reset();
        Advertisement.Initialize("test");
        UnityEngine.Random.InitState(7);

        Canvas = MenuScenes.MenuCanvas();
        FrameLoop.Step();
        return Canvas;
    }

    public static T[] Open<T>(GameObject canvas = null) where T : Component
    {
        return (canvas ?? Canvas).GetComponentsInChildren<T>();
    }
}

/// <summary>Stands for an opener that wants to hear when a window closes.</summary>
public class CloseListener : MonoBehaviour
{
    public int closed;
    void OnClosePopUpOptions() { closed++; }
}

/// <summary>Jobs 8 and 14: the mission window, the in-game notifications queue, the alerts and prompts.</summary>
public class AlertTests : IDisposable
{
    readonly GameHost host = new GameHost();

    public void Dispose() { host.Dispose(); }

    static GameConfiguration Config { get { return GameController.Instance.Configuration; } }

    /// <summary>Meets the first mission's objectives (mission money, level 2, Bacon bought).</summary>
    static void CompleteFirstMission(PlayerDataManager pdm)
    {
        pdm.EarnMoney(300, true);
        pdm._SetNivel(2);
        pdm.EnableIngredients(Config.Pizzas.Ingredients.First(i => i.Name == "Bacon"), Config);
    }

    [Fact]
    public void CompletedMissionOpensItsWindowPaysOnceAndClosingItPlaysTheCutscene()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Mission first = Config.Missions[0];
        int moneyBefore = pdm.Money;
        CompleteFirstMission(pdm);

        // What the main menu does on arrival.
        Assert.True(pdm.CheckCompletedMission(Config));
        NotificationController.Instance.AddNotification("LATER", "later message", Notification.TypeOf.alert);
        // Notifications queued before it (new recipes from Bacon) show first, one after another.
        NotificationController.Instance.RequestAllQueueNotification();
        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowMission>().Length == 1, 15f));

        windowMission window = Assert.Single(AlertScene.Open<windowMission>());
        Assert.Equal(first.Money.ToString(), window.price.GetComponent<Text>().text);
        Assert.Equal(first.Objectives.Count, window.window.GetComponentsInChildren<ObjetiveDisplay>().Length);
        Assert.Equal(moneyBefore + 300 + first.Money, pdm.Money);
        Assert.Equal(PlayerDataManager.MissionState.PlayingCutscene, pdm.StateOfMission);

        // A later visit neither completes the mission again nor pays again.
        Assert.False(pdm.CheckCompletedMission(Config));
        Assert.Equal(moneyBefore + 300 + first.Money, pdm.Money);

        // Closing it loads the mission's cutscene (its end: MenuTests); the notice queued behind it waits.
        window.confirmForm();
        Assert.True(FrameLoop.RunUntil(() => InterfaceControllerManager.Instance.isLoading, 5f));
        FrameLoop.Run(0.5f);
        Assert.Empty(AlertScene.Open<notificationAlert>());
        Assert.Equal("LATER", Assert.Single(pdm.Notifications).ID);
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == first.Cutscene, 10f));
        GameHost.AssertNoErrors();
    }

    [Fact]
    public void TwoQueuedNotificationsShowOneAfterTheOther()
    {
        GameObject canvas = AlertScene.Launch();
        NotificationController.Instance.AddNotification("FIRST", "first message", Notification.TypeOf.alert);
        NotificationController.Instance.AddNotification("SECOND", "second message", Notification.TypeOf.alert);

        NotificationController.Instance.RequestAllQueueNotification();
        notificationAlert shown = Assert.Single(AlertScene.Open<notificationAlert>());
        Assert.Equal("first message", shown.label.text);
        Assert.Single(PlayerDataManager.Instance.Notifications);

        FrameLoop.Run(1.5f);
        Assert.Equal("first message", Assert.Single(AlertScene.Open<notificationAlert>()).label.text);

        // The first one fades out after about 3 s, and the second one takes its place.
        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<notificationAlert>().Any(n => n.label.text == "second message"), 5f));
        Assert.Single(AlertScene.Open<notificationAlert>());
        Assert.Empty(PlayerDataManager.Instance.Notifications);

        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<notificationAlert>().Length == 0, 5f));
        Assert.Equal(0, canvas.transform.childCount);
        GameHost.AssertNoErrors();
    }

    [Fact]
    public void LatestNotificationShowsAloneAndLeavesTheRestQueued()
    {
        AlertScene.Launch();
        NotificationController.Instance.AddNotification("OLD", "old message", Notification.TypeOf.alert);
        NotificationController.Instance.AddNotification("NEW", "new message", Notification.TypeOf.alert, true);

        Assert.Equal("new message", Assert.Single(AlertScene.Open<notificationAlert>()).label.text);
        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<notificationAlert>().Length == 0, 5f));
        FrameLoop.Run(1f);

        Assert.Empty(AlertScene.Open<notificationAlert>());
        Assert.Equal("OLD", Assert.Single(PlayerDataManager.Instance.Notifications).ID);
    }

    [Fact]
    public void UnknownMissionInTheQueueIsSkippedAndTheQueueGoesOn()
    {
        AlertScene.Launch();
        NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKMISSION_GONE", "NO_SUCH_MISSION", Notification.TypeOf.missionCompleted);
        NotificationController.Instance.AddNotification("NEXT", "next message", Notification.TypeOf.alert);

        NotificationController.Instance.RequestAllQueueNotification();
        FrameLoop.Step();

        Assert.Empty(AlertScene.Open<windowMission>());
        Assert.Equal("next message", Assert.Single(AlertScene.Open<notificationAlert>()).label.text);
        Assert.False(InterfaceControllerManager.Instance.isLoading);
    }

    /// <summary>Buy asks first: no buys nothing and shows nothing; yes without the coins shows the no-money alert.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ImprovementBuyPrompt_NoBuysNothing_YesWithoutCoinsShowsTheNoMoneyAlert(bool yes)
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Improvement improvement = Config.Improvements.First(i => !i.IsActive && i.Price > 0 && i.Price <= pdm.Money && i.StageRequired <= 0 && i.Type != Improvement.TypeOf.Oven);
        if (yes) pdm.SpendMoney(pdm.Money);
        int money = pdm.Money;

        // The improvements shop row the player taps.
        GameObject row = new GameObject("ImprovementNode");
        ImprovementNode node = row.AddComponent<ImprovementNode>();
        node.id = improvement;
        node.DoClick();
        popupImprovement popup = Assert.Single(AlertScene.Open<popupImprovement>());
        Assert.Equal(LanguageManager.Get("IMPROVEMENT_" + improvement.ID), popup.Name.text);
        // The answer goes back through the popup to the row.
        popup.confirmForm();
        windowAlertGuest prompt = Assert.Single(AlertScene.Open<windowAlertGuest>());
        Assert.Equal(LanguageManager.Get("GUEST_BILLINGCONFIRM"), prompt.label.text);
        Assert.Equal(LanguageManager.Get("GUEST_BUY"), prompt.buttonYES.text);
        if (yes) prompt.confirmForm();
        else prompt.rejectForm();

        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<popupImprovement>().Length == 0, 3f));
        FrameLoop.Run(0.5f);
        Assert.Empty(AlertScene.Open<windowAlertGuest>());
        Assert.Equal(money, pdm.Money);
        Assert.False(improvement.IsActive);
        Assert.DoesNotContain(improvement.ID, pdm.AvailableImprovements);
        Assert.Equal(yes ? 1 : 0, AlertScene.Open<windowAlert>().Length);
        if (yes)
        {
            windowAlert alert = AlertScene.Open<windowAlert>()[0];
            Assert.Equal(LanguageManager.Get("ERROR_NOTENOUGHTMONEY"), alert.label.text);
            Assert.Equal(LanguageManager.Get("GUEST_CONFIRMATION"), alert.button.text);
            // OK closes it: it slides out, fades and is gone.
            alert.confirmForm();
            Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowAlert>().Length == 0, 2f));
        }
        GameHost.AssertNoErrors();
    }

    /// <summary>The options popup opened from play calls its opener back when it closes.</summary>
    [Fact]
    public void OptionsPopupCallsItsOpenerBackOnClose()
    {
        AlertScene.Launch();
        GameObject opener = new GameObject("GamePlay");
        CloseListener listener = opener.AddComponent<CloseListener>();

        GameObject popup = InterfaceControllerManager.Instance.alertController.initOptionPopup(opener, "OnClosePopUpOptions");
        Assert.Same(AlertScene.Canvas.transform, popup.transform.parent);
        popup.GetComponent<popupOptions>().confirmForm();
        Assert.True(FrameLoop.RunUntil(() => listener.closed == 1, 2f));
        FrameLoop.Step();
        Assert.Empty(AlertScene.Open<popupOptions>());
    }
}
