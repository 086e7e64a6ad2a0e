/*
 * Drives the coin store scene through the main menu's coin button and checks money, labels and
 * alerts after package purchases and reward videos. The constructor resets the test billing store
 * and the advertisement state before launching the host with the menu scenes, and Dispose resets
 * them again, so purchases, prices and shown zones from one test do not carry into the next. Open
 * gives each paid package a price in the billing store before the store opens, and the node's
 * price label is checked against it; NodeOf and Shown then find nodes and alerts under the store's
 * scroll panel and canvas.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Job 11, the coin store (StoreMoneyMenu): coin packages through the billing stand-in, which
/// answers unpaid unless the test pays, and the reward video for coins.
/// </summary>
public class StoreTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly MenuScenes scenes = new MenuScenes();

    public StoreTests()
    {
        // Both resets come before the launch, so the store scene built by the launch never sees
        // state left by an earlier test.
        UnityPurchasing.TestStore.Reset();
        Advertisement.Reset();
        host.Launch(SystemLanguage.English, scenes.Build);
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
        // The store opened a second time: its purchase listener must still credit once.
        Open();
        scenes.Store.goBack();
        // goBack only starts the scene change; waiting for the start menu lets the second Open
        // press the coin button from the menu again.
        GameHost.WaitForScene(InterfaceControllerManager.scene_StartMenu);
        Open();
        ItemStore small = GameController.Instance.Configuration.StoreMoneyPackages.Find(i => i.ID == "coins_small");
        int money = PlayerDataManager.Instance.Money;
        StoreMoneyNode node = NodeOf(small);
        Assert.True(node.gameObject.activeSelf);
        // This text comes from Open, which formats Price with the invariant culture: a Price of
        // 0.99 becomes "$0.99" on any machine culture.
        Assert.Equal("$0.99", node.price.text);
        // The expected text goes through the same LanguageManager format call as the label, so it
        // matches the digit grouping of the launched language.
        Assert.Equal(LanguageManager.Format("{0:N0}", money), scenes.Store.lblMoney.text);

        // Unpaid: the store declines, the player is told and keeps his coins.
        node.DoClick();
        // Two seconds of frames let the declined purchase return and its alert open before the
        // money is read.
        FrameLoop.Run(2f);
        Assert.Equal(money, PlayerDataManager.Instance.Money);
        windowAlert alert = Assert.Single(Shown<windowAlert>());
        Assert.Equal(LanguageManager.Get("PAYMENT_ERROR"), alert.label.text);
        // The alert is confirmed and frames run so that it is gone before the paid attempt; the
        // later Assert.Empty on alerts depends on this.
        alert.confirmForm();
        FrameLoop.Run(2f);

        // The test pays the next purchase: its coins are credited once and shown.
        UnityPurchasing.TestStore.PayNextPurchase = true;
        node.DoClick();
        FrameLoop.Run(2f);
        // Purchases holds just one entry, the paid one by its consumable ID, so the declined
        // attempt did not record a purchase.
        Assert.Equal(new[] { small.IDConsumable }, UnityPurchasing.TestStore.Purchases.ToArray());
        Assert.Equal(money + small.Amount, PlayerDataManager.Instance.Money);
        Assert.Equal(LanguageManager.Format("{0:N0}", money + small.Amount), scenes.Store.lblMoney.text);
        Assert.Empty(Shown<windowAlert>());
        Assert.Equal(LanguageManager.Get("NOTIFICATION_PURCHASECOIN", small.Amount),
            Assert.Single(Shown<notificationAlert>()).label.text);
        // The Purchaser's loading overlay must be hidden again once the paid purchase has
        // finished.
        Assert.False(scenes.Store.GetComponent<Purchaser>().OverlayLoading.gameObject.activeSelf);
        GameHost.AssertNoErrors();
    }

    [Theory]
    [InlineData(ShowResult.Finished, true, "NOTIFICATION_RECEIVEGOLD")]
    [InlineData(ShowResult.Skipped, false, "NOTIFICATION_VIDEO_NOT_WATCHED")]
    [InlineData(ShowResult.Failed, false, "NOTIFICATION_FAIL_VIDEO")]
    public void RewardVideo_OnlyAFinishedVideoPays(ShowResult result, bool pays, string message)
    {
        Open();
        // Open sets prices only where Price is above zero; this package's node shows the MENU_FREE
        // text instead.
        ItemStore video = GameController.Instance.Configuration.StoreMoneyPackages.Find(i => i.Type == ItemStore.TypeOf.Video);
        StoreMoneyNode node = NodeOf(video);
        Assert.True(node.gameObject.activeSelf);
        Assert.Equal(LanguageManager.Get("MENU_FREE"), node.price.text);
        int money = PlayerDataManager.Instance.Money;
        // The watched count is read so it can be checked to rise by one for a finished video and
        // stay put otherwise.
        int watched = PlayerDataManager.Instance.WatchedVideos;

        Advertisement.NextResult = result;
        node.DoClick();
        FrameLoop.Run(0.5f);

        // The video is shown once, in the configuration's reward zone, for every row; the result
        // alone decides the money, the count and the notice.
        Assert.Equal(new[] { GameController.Instance.Configuration.RewardPromoVideoZone }, Advertisement.Shown.ToArray());
        Assert.Equal(pays ? money + video.Amount : money, PlayerDataManager.Instance.Money);
        Assert.Equal(pays ? watched + 1 : watched, PlayerDataManager.Instance.WatchedVideos);
        Assert.Equal(LanguageManager.Format("{0:N0}", PlayerDataManager.Instance.Money), scenes.Store.lblMoney.text);
        // Each row has its own notice key, formatted with the package Amount; for example the
        // Skipped row expects NOTIFICATION_VIDEO_NOT_WATCHED and no change in coins.
        Assert.Equal(LanguageManager.Get(message, video.Amount),
            Assert.Single(Shown<notificationAlert>()).label.text);
        GameHost.AssertNoErrors();
    }

    /// <summary>The main menu's coin button, then frames until the store is shown.</summary>
    void Open()
    {
        foreach (ItemStore item in GameController.Instance.Configuration.StoreMoneyPackages)
            if (item.Price > 0) UnityPurchasing.TestStore.SetPrice(item.IDConsumable, "$" + item.Price.ToString(System.Globalization.CultureInfo.InvariantCulture));
        MenuScenes.MenuButtons().buyMoney();
        GameHost.WaitForScene(InterfaceControllerManager.scene_StoreMoneyMenu);
        FrameLoop.Run(1f);
    }

    StoreMoneyNode NodeOf(ItemStore item)
    {
        // Passing true includes inactive children, so a hidden node is still found and the
        // activeSelf assert reports it; Single throws if no node or more than one node holds this
        // item.
        return scenes.Store.scrollPanel.GetComponentsInChildren<StoreMoneyNode>(true).Single(n => n.id == item);
    }

    /// <summary>
    /// Without the includeInactive argument Unity skips inactive objects, so a closed alert or
    /// notice is not counted.
    /// </summary>
    T[] Shown<T>() where T : Component { return scenes.Store.canvas.GetComponentsInChildren<T>(); }
}
