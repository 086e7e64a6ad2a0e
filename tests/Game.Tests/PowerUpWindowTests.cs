/*
 * Exercises the power-up picker of the main menu, which the constructor builds with its canvas and
 * logo after resetting the frame loop to the main menu scene. Each test first sets the owned
 * power-ups through Own, then opens the window through the menu's start button or directly with
 * AnimationIn. It then selects nodes and checks the slots, node amounts, details panel and what
 * confirmForm allocates to the player. Nodes reads the entries from the window's container on each
 * call, so counts reflect what the window holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 5: choosing power-ups before a night (windowPowerUp, a scene object of the main menu,
/// built here as the scene would hold it) and starting the night with them.
/// </summary>
public class PowerUpWindowTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly windowPowerUp window;
    readonly DropItem[] slots;

    public PowerUpWindowTests()
    {
        FrameLoop.Reset(InterfaceControllerManager.scene_MainMenu);
        window = MenuScenes.PowerUpWindow(MenuScenes.MenuCanvas(), MenuScenes.Logo());
        slots = window.slots;
    }

    public void Dispose()
    {
        host.Dispose();
    }

    [Fact]
    public void TwoOwnedPowerUps_ChooseOne_NightStartsWithTheChosenOne()
    {
        List<PowerUp> configured = GameController.Instance.Configuration.PowerUps;
        PowerUp first = configured[0], second = configured[1];
        // Own clears the stock first, so the window lists exactly these two, with one unit each.
        Own(first, second);

        // The menu's start button: from the third night on, startNight opens the window.
        MainMenuController menu = Menu();
        // Raises levelID to 2, which the comment above ties to the third night.
        AdvanceToNight(2);
        menu.startNight();
        FrameLoop.Run(1f);

        Assert.True(window.gameObject.activeInHierarchy);
        Assert.True(InterfaceControllerManager.Instance.isWindowPowerUpActive);
        PowerUpNodeSelect[] nodes = Nodes();
        Assert.Equal(new[] { first.ID, second.ID }, nodes.Select(n => n.id.ID).ToArray());
        Assert.Equal(new[] { "1", "1" }, nodes.Select(n => n.amount.GetComponent<Text>().text).ToArray());
        Assert.Equal(LanguageManager.Get("POWERUP_" + second.ID), nodes[1].title.GetComponent<Text>().text);
        Assert.All(slots, s => Assert.False(s.image.gameObject.activeSelf));
        Assert.False(window.details.activeSelf);

        // Selecting takes one unit: node 1 drops from 1 to 0, and the first empty slot shows its
        // icon.
        nodes[1].Select();

        Assert.True(slots[0].image.gameObject.activeSelf);
        Assert.Same(second.Icon, slots[0].image.sprite);
        Assert.Equal("0", nodes[1].amount.GetComponent<Text>().text);
        Assert.True(window.details.activeSelf);
        Assert.Equal(LanguageManager.Get("POWERUP_" + second.ID), window.detailsTitle.text);

        window.confirmForm();
        GameHost.WaitForScene(InterfaceControllerManager.scene_GamePlay);

        Assert.Equal(new[] { second }, PlayerDataManager.Instance.AllocatedPowerUps.ToArray());
        // Nothing is spent before the night; the window flag stays set so the next menu visit
        // reopens the picker.
        Assert.Equal(2, PlayerDataManager.Instance.AvailablePowerUpsIds.Count);
        Assert.True(InterfaceControllerManager.Instance.isWindowPowerUpActive);
        GameHost.AssertNoErrors();
    }

    /// <summary>With every slot full a pick takes no unit; clearing a slot gives its unit back, and the night gets what is left.</summary>
    [Fact]
    public void FullSlotsTakeNoMore_ClearingASlotReturnsItsUnit()
    {
        List<PowerUp> configured = GameController.Instance.Configuration.PowerUps;
        PowerUp first = configured[0], second = configured[1];
        // first is won three times and second once, so node 0 shows 3 and node 1 shows 1.
        Own(first, first, first, second);
        window.AnimationIn();
        FrameLoop.Run(1f);
        PowerUpNodeSelect[] nodes = Nodes();
        Assert.Equal("3", nodes[0].amount.GetComponent<Text>().text);

        // After three picks of first every slot holds first. The fourth pick, of second, finds no
        // free slot, so its amount stays at 1.
        for (int i = 0; i < 3; i++) nodes[0].Select();
        nodes[1].Select();
        Assert.Null(window.getAvaiableSlot());
        Assert.All(slots, s => Assert.Same(first, s._powerup));
        Assert.Equal("1", nodes[1].amount.GetComponent<Text>().text);

        // Clearing slot 0 gives its unit back: node 0 goes from 0 to 1, the slot becomes the free
        // one again and the details panel hides.
        slots[0].clearPowerUp();
        Assert.Same(slots[0], window.getAvaiableSlot());
        Assert.Equal("1", nodes[0].amount.GetComponent<Text>().text);
        Assert.False(window.details.activeSelf);

        // Slots 1 and 2 still hold first, so the allocation is exactly [first, first].
        window.confirmForm();
        Assert.Equal(new[] { first, first }, PlayerDataManager.Instance.AllocatedPowerUps.ToArray());
    }

    [Fact]
    public void CloseAndReopen_SlotsEmpty_NodesNotDoubled()
    {
        List<PowerUp> configured = GameController.Instance.Configuration.PowerUps;
        PowerUp first = configured[0], second = configured[1];
        Own(first, second);
        window.AnimationIn();
        FrameLoop.Run(1f);
        Nodes()[0].Select();

        window.rejectForm();
        FrameLoop.Run(1f);
        Assert.False(window.gameObject.activeSelf);
        Assert.False(InterfaceControllerManager.Instance.isWindowPowerUpActive);

        window.AnimationIn();
        FrameLoop.Run(1f);

        Assert.True(window.gameObject.activeSelf);
        // Compared to three decimal places: after the in-animation the window's scale is back to
        // 1.
        Assert.Equal(Vector3.one.x, window.window.transform.localScale.x, 3);
        PowerUpNodeSelect[] nodes = Nodes();
        // Two nodes, not four: reopening must not add a second set of entries beside the first.
        Assert.Equal(2, nodes.Length);
        Assert.Equal("1", nodes[0].amount.GetComponent<Text>().text);
        Assert.All(slots, s => Assert.Null(s._powerup));
        GameHost.AssertNoErrors();
    }

    PowerUpNodeSelect[] Nodes()
    {
        return window.container.GetComponentsInChildren<PowerUpNodeSelect>();
    }

    static void Own(params PowerUp[] powerUps)
    {
        PlayerDataManager.Instance.AvailablePowerUpsIds.Clear();
        foreach (PowerUp p in powerUps)
            GameController.Instance.winPowerUp(p);
    }

    static void AdvanceToNight(int levelID)
    {
        // Loops until levelID reaches the target; a player already there is left unchanged.
        while (PlayerDataManager.Instance.levelID < levelID)
            PlayerDataManager.Instance.ContinueToNextLevel();
    }

    MainMenuController Menu()
    {
        // The window and logo are wired by hand, as the scene would hold them, so startNight opens
        // this same window.
        MainMenuController menu = MenuScenes.MenuButtons();
        menu.powerUpWindow = window;
        menu.Logo = window.logo;
        return menu;
    }
}
