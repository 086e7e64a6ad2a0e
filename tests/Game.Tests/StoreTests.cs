using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 11, the coin store (StoreMoneyMenu): coin packages through the billing stand-in, which
/// answers unpaid unless the test pays, and the reward video for coins.
/// </summary>
public class StoreTests : IDisposable
{
    readonly GameHost host = new GameHost();

    public StoreTests()
    {
        UnityPurchasing.TestStore.Reset();
        Advertisement.Reset();
        host.Launch(SystemLanguage.English, StoreScene.Build);
    }

    public void Dispose()
    {
        UnityPurchasing.TestStore.Reset();
        Advertisement.Reset();
        host.Dispose();
    }

    [Fact]
    public void CoinPackage_UnpaidShowsThePaymentError_PaidCreditsItsCoinsOnce()
    {
        StoreScene.Open();
        ItemStore small = GameController.Instance.Configuration.StoreMoneyPackages.Find(i => i.ID == "coins_small");
        int money = PlayerDataManager.Instance.Money;
        StoreMoneyNode node = StoreScene.NodeOf(small);
        Assert.True(node.gameObject.activeSelf);
        Assert.Equal("$0.99", node.price.text);
        Assert.Equal(LanguageManager.Format("{0:N0}", money), StoreScene.Store.lblMoney.text);

        // Unpaid: the store declines, the player is told and keeps his coins.
        node.DoClick();
        FrameLoop.Run(2f);
        Assert.Equal(money, PlayerDataManager.Instance.Money);
        windowAlert alert = Assert.Single(StoreScene.Canvas.GetComponentsInChildren<windowAlert>());
        Assert.Equal(LanguageManager.Get("PAYMENT_ERROR"), alert.label.text);
        alert.confirmForm();
        FrameLoop.Run(2f);

        // The test pays the next purchase: its coins are credited once and shown.
        UnityPurchasing.TestStore.PayNextPurchase = true;
        node.DoClick();
        FrameLoop.Run(2f);
        Assert.Equal(new[] { small.IDConsumable }, UnityPurchasing.TestStore.Purchases.ToArray());
        Assert.Equal(money + small.Amount, PlayerDataManager.Instance.Money);
        Assert.Equal(LanguageManager.Format("{0:N0}", money + small.Amount), StoreScene.Store.lblMoney.text);
        Assert.Empty(StoreScene.Canvas.GetComponentsInChildren<windowAlert>());
        Assert.Equal(LanguageManager.Get("NOTIFICATION_PURCHASECOIN", small.Amount),
            Assert.Single(StoreScene.Canvas.GetComponentsInChildren<notificationAlert>()).label.text);
        Assert.False(StoreScene.Purchaser.OverlayLoading.gameObject.activeSelf);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    /// <summary>Leaving the store and coming back: one paid purchase still credits once.</summary>
    [Fact]
    public void StoreOpenedTwice_PaidPurchaseCreditsOnce()
    {
        StoreScene.Open();
        StoreScene.Store.goBack();
        Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "StartMenu" && !InterfaceControllerManager.Instance.isLoading, 10f));
        StoreScene.Open();
        ItemStore big = GameController.Instance.Configuration.StoreMoneyPackages.Find(i => i.ID == "coins_big");
        int money = PlayerDataManager.Instance.Money;

        UnityPurchasing.TestStore.PayNextPurchase = true;
        StoreScene.NodeOf(big).DoClick();
        FrameLoop.Run(2f);

        Assert.Equal(money + big.Amount, PlayerDataManager.Instance.Money);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    [Theory]
    [InlineData(ShowResult.Finished, true, "NOTIFICATION_RECEIVEGOLD")]
    [InlineData(ShowResult.Skipped, false, "NOTIFICATION_VIDEO_NOT_WATCHED")]
    [InlineData(ShowResult.Failed, false, "NOTIFICATION_FAIL_VIDEO")]
    public void RewardVideo_OnlyAFinishedVideoPays(ShowResult result, bool pays, string message)
    {
        StoreScene.Open();
        ItemStore video = GameController.Instance.Configuration.StoreMoneyPackages.Find(i => i.Type == ItemStore.TypeOf.Video);
        StoreMoneyNode node = StoreScene.NodeOf(video);
        Assert.True(node.gameObject.activeSelf);
        Assert.Equal(LanguageManager.Get("MENU_FREE"), node.price.text);
        int money = PlayerDataManager.Instance.Money;
        int watched = PlayerDataManager.Instance.WatchedVideos;

        Advertisement.NextResult = result;
        node.DoClick();
        FrameLoop.Run(0.5f);

        Assert.Equal(new[] { GameController.Instance.Configuration.RewardPromoVideoZone }, Advertisement.Shown.ToArray());
        Assert.Equal(pays ? money + video.Amount : money, PlayerDataManager.Instance.Money);
        Assert.Equal(pays ? watched + 1 : watched, PlayerDataManager.Instance.WatchedVideos);
        Assert.Equal(LanguageManager.Format("{0:N0}", PlayerDataManager.Instance.Money), StoreScene.Store.lblMoney.text);
        Assert.Equal(LanguageManager.Get(message, video.Amount),
            Assert.Single(StoreScene.Canvas.GetComponentsInChildren<notificationAlert>()).label.text);
        Assert.True(FrameLoop.Exceptions.Count == 0, GameHost.Errors());
    }

    /// <summary>
    /// The scenes this job passes through, as they would hold the objects: a bare start menu (the
    /// launch's scene, whose controller sets the canvas up) and the coin store.
    /// </summary>
    static class StoreScene
    {
        public static GameObject Canvas;
        public static StoreMoneyController Store;
        public static Purchaser Purchaser;

        public static void Build(string scene)
        {
            if (scene == "StartMenu") BuildStartMenu();
            else if (scene == InterfaceControllerManager.scene_StoreMoneyMenu) BuildStore();
        }

        /// <summary>The main menu's coin button, then frames until the store is shown.</summary>
        public static void Open()
        {
            foreach (ItemStore item in GameController.Instance.Configuration.StoreMoneyPackages)
                if (item.Price > 0) UnityPurchasing.TestStore.SetPrice(item.IDConsumable, "$" + item.Price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            GameObject go = new GameObject("MainMenu");
            go.SetActive(false);
            go.AddComponent<MainMenuController>().buyMoney();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_StoreMoneyMenu
                && !InterfaceControllerManager.Instance.isLoading, 10f), "store not loaded" + GameHost.Errors());
            FrameLoop.Run(1f);
        }

        public static StoreMoneyNode NodeOf(ItemStore item)
        {
            return Store.scrollPanel.GetComponentsInChildren<StoreMoneyNode>(true).Single(n => n.id == item);
        }

        static void BuildStartMenu()
        {
            Canvas = NewCanvas();
            GameObject root = new GameObject("StartMenuController");
            root.SetActive(false);
            StartMenuController menu = root.AddComponent<StartMenuController>();
            menu.canvas = Canvas;
            menu.logo = UI("Logo", Canvas);
            menu.menu = UI("Menu", Canvas);
            menu.hero = UI("Hero", Canvas);
            menu.btnRushLock = UI("RushLock", Canvas);
            menu.bottom = UI("Bottom", Canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            menu.evnenix = UI("Signature", Canvas, typeof(Image)).GetComponent<Image>();
            menu.btnRush = UI("BtnRush", Canvas, typeof(CanvasGroup), typeof(Button)).GetComponent<Button>();
            menu.ConfirmSound = root.AddComponent<SoundEffect>();
            root.SetActive(true);
        }

        static void BuildStore()
        {
            Canvas = NewCanvas();
            GameObject root = new GameObject("StoreMoneyController");
            root.SetActive(false);
            Store = root.AddComponent<StoreMoneyController>();
            Purchaser = root.GetComponent<Purchaser>();
            Store.canvas = Canvas;
            Store.scrollPanel = UI("ScrollPanel", Canvas);
            Store.lblMoney = UI("Money", Canvas, typeof(Text)).GetComponent<Text>();
            Store.orderMap = new[] { 2, 0, 1 };
            Store.nodeDefault = NodeTemplate();
            Purchaser.storeController = Store;
            Purchaser.OverlayLoading = UI("OverlayLoading", Canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            root.SetActive(true);
        }

        /// <summary>The node prefab: kept under an inactive holder, so only its copies run.</summary>
        static GameObject NodeTemplate()
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            GameObject go = UI("StoreMoneyNode", holder);
            StoreMoneyNode node = go.AddComponent<StoreMoneyNode>();
            node.price = UI("Price", go, typeof(Text)).GetComponent<Text>();
            node.amount = UI("Amount", go, typeof(Text)).GetComponent<Text>();
            node.buttonBnt = UI("Button", go, typeof(Image), typeof(Button)).GetComponent<Button>();
            node.icon = UI("Icon", go, typeof(Image)).GetComponent<Image>();
            node.freeColor = new Color(0.2f, 0.8f, 0.2f, 1f);
            return go;
        }

        static GameObject NewCanvas()
        {
            return UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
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
