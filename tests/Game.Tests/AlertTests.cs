using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The scene of the alert and promo tests: a menu scene's canvas with GameController set up on
/// it, after a fresh start (GameHost: the engine loop, a private PlayerPrefs folder, the game's
/// statics), with ads ready.
/// </summary>
internal static class AlertScene
{
    public static GameObject Canvas;

    /// <summary>Runs after the GameHost of the test has started a new process.</summary>
    public static GameObject Launch()
    {
        FrameLoop.Exceptions.Clear();
        Advertisement.Reset();
        Advertisement.Initialize("test");
        UnityEngine.Random.InitState(7);

        Canvas = MakeCanvas();
        GameController.SetUp(Canvas);
        FrameLoop.Step();
        return Canvas;
    }

    public static GameObject MakeCanvas()
    {
        GameObject canvas = new GameObject("Canvas");
        RectTransform rect = canvas.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(1080, 1920);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        return canvas;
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
    public void CompletedMissionOpensItsWindowAndClosingItPlaysTheCutsceneThenTheNextMission()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Mission first = Config.Missions[0];
        int moneyBefore = pdm.Money;
        CompleteFirstMission(pdm);

        // What the main menu does on arrival.
        Assert.True(pdm.CheckCompletedMission(Config));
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

        // The cutscene scene, as the host builds it.
        CutSceneController cutscene = null;
        SceneManager.sceneBuilder = name =>
        {
            if (name != first.Cutscene) return;
            GameObject go = new GameObject("CutScene");
            go.SetActive(false);
            cutscene = go.AddComponent<CutSceneController>();
            cutscene.Canvas = AlertScene.MakeCanvas();
            go.SetActive(true);
        };

        window.confirmForm();
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == first.Cutscene, 10f));
        Assert.NotNull(cutscene);
        Assert.True(FrameLoop.RunUntil(() => !InterfaceControllerManager.Instance.isLoading, 10f));

        // The cutscene's play button: the next mission is requested and the player is told so.
        cutscene.PlayLevel();
        windowAlert alert = Assert.Single(AlertScene.Open<windowAlert>(cutscene.Canvas));
        Assert.Equal(LanguageManager.Get("ALERT_NEXTMISSION"), alert.label.text);
        Assert.Equal(1, pdm.missionID);
        Assert.Equal(PlayerDataManager.MissionState.WaitingForTimer, pdm.StateOfMission);

        alert.confirmForm();
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_MainMenu, 10f));
        Assert.Empty(FrameLoop.Exceptions);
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
        Assert.Empty(FrameLoop.Exceptions);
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

    [Fact]
    public void NotificationsQueuedBehindTheMissionWaitForTheNextScene()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        CompleteFirstMission(pdm);
        Assert.True(pdm.CheckCompletedMission(Config));
        NotificationController.Instance.AddNotification("LATER", "later message", Notification.TypeOf.alert);

        NotificationController.Instance.RequestAllQueueNotification();
        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowMission>().Length == 1, 15f));
        Assert.Single(AlertScene.Open<windowMission>()).confirmForm();
        Assert.True(FrameLoop.RunUntil(() => InterfaceControllerManager.Instance.isLoading, 5f));
        FrameLoop.Run(0.5f);

        Assert.Empty(AlertScene.Open<notificationAlert>());
        Assert.Equal("LATER", Assert.Single(pdm.Notifications).ID);
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == Config.Missions[0].Cutscene, 10f));
    }

    [Fact]
    public void BuyingAnImprovementWithoutCoinsShowsTheNoMoneyAlert()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Improvement improvement = Config.Improvements.First(i => !i.IsActive && i.Price > 0 && i.StageRequired <= 0 && i.Type != Improvement.TypeOf.Oven);
        pdm.SpendMoney(pdm.Money);

        // The improvements shop row the player taps.
        GameObject row = new GameObject("ImprovementNode");
        ImprovementNode node = row.AddComponent<ImprovementNode>();
        node.id = improvement;
        node.DoClick();

        popupImprovement popup = Assert.Single(AlertScene.Open<popupImprovement>());
        Assert.Equal(LanguageManager.Get("IMPROVEMENT_" + improvement.ID), popup.Name.text);

        // Buy asks for confirmation first; the "yes" goes back through the popup to the row.
        popup.confirmForm();
        windowAlertGuest prompt = Assert.Single(AlertScene.Open<windowAlertGuest>());
        Assert.Equal(LanguageManager.Get("GUEST_BILLINGCONFIRM"), prompt.label.text);
        Assert.Equal(LanguageManager.Get("GUEST_BUY"), prompt.buttonYES.text);
        prompt.confirmForm();

        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowAlert>().Length == 1, 3f));
        windowAlert alert = AlertScene.Open<windowAlert>()[0];
        Assert.Equal(LanguageManager.Get("ERROR_NOTENOUGHTMONEY"), alert.label.text);
        Assert.Equal(LanguageManager.Get("GUEST_CONFIRMATION"), alert.button.text);
        Assert.Empty(AlertScene.Open<popupImprovement>());
        Assert.Empty(AlertScene.Open<windowAlertGuest>());
        Assert.Equal(0, pdm.Money);
        Assert.False(improvement.IsActive);
        Assert.DoesNotContain(improvement.ID, pdm.AvailableImprovements);

        // The OK button closes it: it slides out, fades and is gone after about 0.8 s.
        FrameLoop.Run(1f);
        alert.confirmForm();
        FrameLoop.Run(0.5f);
        Assert.Single(AlertScene.Open<windowAlert>());
        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<windowAlert>().Length == 0, 2f));
        Assert.Empty(FrameLoop.Exceptions);
    }

    [Fact]
    public void CancellingTheBuyPromptBuysNothingAndShowsNoAlert()
    {
        AlertScene.Launch();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Improvement improvement = Config.Improvements.First(i => !i.IsActive && i.Price > 0 && i.Price <= pdm.Money && i.StageRequired <= 0 && i.Type != Improvement.TypeOf.Oven);
        int money = pdm.Money;

        GameObject row = new GameObject("ImprovementNode");
        ImprovementNode node = row.AddComponent<ImprovementNode>();
        node.id = improvement;
        node.DoClick();
        Assert.Single(AlertScene.Open<popupImprovement>()).confirmForm();
        Assert.Single(AlertScene.Open<windowAlertGuest>()).rejectForm();

        Assert.True(FrameLoop.RunUntil(() => AlertScene.Open<popupImprovement>().Length == 0, 3f));
        FrameLoop.Run(0.5f);
        Assert.Equal(money, pdm.Money);
        Assert.False(improvement.IsActive);
        Assert.Empty(AlertScene.Open<windowAlert>());
        Assert.Empty(FrameLoop.Exceptions);
    }

    [Fact]
    public void OptionsPopupTurnsMusicAndEffectsOffSavesThemAndCallsBackOnClose()
    {
        AlertScene.Launch();
        GameObject opener = new GameObject("GamePlay");
        CloseListener listener = opener.AddComponent<CloseListener>();
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Assert.True(pdm.Music);

        GameObject popupObject = InterfaceControllerManager.Instance.alertController.initOptionPopup(opener, "OnClosePopUpOptions");
        popupOptions popup = popupObject.GetComponent<popupOptions>();
        Assert.Same(AlertScene.Canvas.transform, popupObject.transform.parent);
        Assert.False(popup.MusicOff.activeSelf);

        popup.ToggleMusic();
        popup.ToggleSoundFx();

        float volume;
        Assert.True(GameController.Instance.Mixer.MasterMixer.GetFloat("MusicVol", out volume));
        Assert.Equal(-80f, volume);
        Assert.True(GameController.Instance.Mixer.MasterMixer.GetFloat("SoundFXVol", out volume));
        Assert.Equal(-80f, volume);
        Assert.True(popup.MusicOff.activeSelf);
        Assert.True(popup.SoundFxOff.activeSelf);

        // The choice is in the save: a fresh load reads music off.
        SaveManager.Clear();
        SaveManager.InitializeFromPlayerPrefs(GlobalConfiguration.SavePrefix);
        Assert.False(SaveManager.GetBool(GlobalConfiguration.SavePrefix + "_MUSIC"));

        popup.ToggleMusic();
        Assert.True(pdm.Music);
        Assert.True(GameController.Instance.Mixer.MasterMixer.GetFloat("MusicVol", out volume));
        Assert.Equal(0f, volume);

        popup.confirmForm();
        Assert.True(FrameLoop.RunUntil(() => listener.closed == 1, 2f));
        FrameLoop.Step();
        Assert.Empty(AlertScene.Open<popupOptions>());
    }
}
