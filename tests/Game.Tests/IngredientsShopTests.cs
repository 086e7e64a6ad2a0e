using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 9, the ingredients shop (scene UseSkillPointsMenu, GetItensController): unlock an
/// ingredient with cooking points, its recipes become available, recipe cards; buy power-ups
/// with coins.
/// </summary>
public class IngredientsShopTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly MenuScenes scenes = new MenuScenes();

    GetItensController shop { get { return scenes.IngredientsShop; } }

    public void Dispose() { host.Dispose(); }

    /// <summary>Launch, then the main menu's shop button; returns when the shop is on screen.</summary>
    void OpenShop()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        EnterShop();
    }

    void EnterShop()
    {
        MenuScenes.MenuButtons().buyStore();
        GameHost.WaitForScene(InterfaceControllerManager.scene_UseMoneyMenu);
        FrameLoop.Run(1f);
    }

    IngredientsNode Node(string name)
    {
        return shop.IngredientsScrollPlane.GetComponentsInChildren<IngredientsNode>().Single(n => n.id.Name == name);
    }

    static T Window<T>() where T : Component
    {
        return InterfaceControllerManager.Instance.currentCanvas.GetComponentsInChildren<T>().SingleOrDefault();
    }

    /// <summary>The tutorial's scroll to an ingredient puts it in the middle of the list's view, as far as the list goes.</summary>
    [Fact]
    public void ScrollToAnIngredient_CentresItInTheView()
    {
        GameObject list = MenuScenes.UI("Ingredients", null, typeof(ScrollRect));
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
        ScrollRect scroll = list.GetComponent<ScrollRect>();
        scroll.content = MenuScenes.UI("Content", list).GetComponent<RectTransform>();
        scroll.content.sizeDelta = new Vector2(1500, 400);
        ScrollRectCenter center = list.AddComponent<ScrollRectCenter>();
        // Five nodes 300 wide, placed from the content's left edge as a horizontal layout does.
        for (int i = 0; i < 5; i++)
            MenuScenes.UI("Node", scroll.content.gameObject).GetComponent<RectTransform>().anchoredPosition = new Vector2(150 + 300 * i, -200);

        float[] expected = { 0f, 1f / 6, 0.5f, 5f / 6, 1f };
        for (int i = 0; i < 5; i++)
        {
            center.CenterToItem((RectTransform)scroll.content.GetChild(i));
            Assert.Equal(expected[i], scroll.horizontalNormalizedPosition, 3);
        }
    }

    [Fact]
    public void UnlockAnIngredient_SpendsCookingPoints_AndItsRecipesAreOwned()
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        PlayerDataManager.Instance.EarnCoockingPoints(1);
        EnterShop();

        GameConfiguration conf = GameController.Instance.Configuration;
        Assert.Equal(conf.Pizzas.Ingredients.Count, shop.IngredientsScrollPlane.transform.childCount);
        Assert.Equal(conf.PowerUps.Count, shop.PowerUpsScrollPlane.transform.childCount);
        Assert.Equal(conf.Pizzas.Recipes.Count, shop.RecipesCoverFlowPlane.transform.childCount);
        Assert.Equal("1", shop.lblCookingPoints.text);
        Assert.Equal("1,000", shop.lblMoney.text);
        IngredientsNode bacon = Node("Bacon");
        Assert.Equal("Bacon", bacon.title.text);
        Assert.False(bacon.isAvaiable);
        Assert.False(bacon.locked.activeSelf);
        Assert.Equal("1", bacon.price.text);
        Assert.True(Node("Tomate").isAvaiable);

        // The card opens with the recipes that use it; buying closes it and reloads the shop.
        bacon.DoClick();
        FrameLoop.Run(1f);
        popupIngredient popup = Window<popupIngredient>();
        Assert.Equal(new[] { "Bacon", "Portuguesa" }, popup.contentRecipes.GetComponentsInChildren<RecipeNode>().Select(r => r.id.ID).ToArray());
        Assert.Equal(LanguageManager.Get("POPUP_INGREDIENT_DESC_CANBUY"), popup.Desc.text);
        popup.confirmForm();
        // The reloaded shop shows the queued "new recipe" notification.
        Assert.True(FrameLoop.RunUntil(() => Window<notificationAlert>() != null, 10f), "shop not reloaded" + GameHost.Errors());
        Assert.Equal(LanguageManager.Get("NOTIFICATION_UNLOCKRECIPES"), Window<notificationAlert>().label.text);
        Assert.True(FrameLoop.RunUntil(() => !InterfaceControllerManager.Instance.isLoading, 10f));
        FrameLoop.Run(1f);

        PlayerDataManager player = PlayerDataManager.Instance;
        Assert.Equal(0, player.CoockingPoints);
        Assert.Equal("0", shop.lblCookingPoints.text);
        Assert.Contains("Bacon", player.AvailableIngredientsName);
        Assert.Contains(player.AvailableRecipes, r => r.ID == "Bacon");
        Assert.True(Node("Bacon").isAvaiable);
        Assert.False(Node("Bacon").price.gameObject.activeSelf);
        RecipeNode card = shop.RecipesCoverFlowPlane.GetComponentsInChildren<RecipeNode>(true).Single(r => r.id.ID == "Bacon");
        Assert.False(card.locked.activeSelf);
        Assert.Empty(LanguageManager.NotFoundedKeys);

        GameHost.AssertNoErrors();
    }

    [Fact]
    public void BuyAPowerUpWithCoins_CoinsSpent_AndItIsOwned()
    {
        OpenShop();
        PowerUp doubleMoney = GameController.Instance.Configuration.PowerUps.Find(p => p.ID == "DoubleMoney");
        PowerUpNode node = shop.PowerUpsScrollPlane.GetComponentsInChildren<PowerUpNode>().Single(n => n.id == doubleMoney);
        Assert.False(node.amountDisplay.activeSelf);
        Assert.Equal("400", node.price.text);

        node.DoClick();
        FrameLoop.Run(1f);
        popupPowerUp popup = Window<popupPowerUp>();
        Assert.Equal(LanguageManager.Get("POWERUP_DoubleMoney"), popup.Name.text);
        popup.confirmForm();
        // A second tap during the flash buys nothing; after it, it buys again.
        popup.confirmForm();
        FrameLoop.Run(1f);
        popup.confirmForm();
        FrameLoop.Run(1f);

        PlayerDataManager player = PlayerDataManager.Instance;
        Assert.Equal(1000 - 2 * 400, player.Money);
        Assert.Equal(2, player.AvailablePowerUpsIds.Count(id => id == "DoubleMoney"));
        Assert.True(node.amountDisplay.activeSelf);
        Assert.Equal("2", node.amount.text);
        Assert.Equal(LanguageManager.Get("POPUP_POWERUP_DESC", 2), popup.Desc.text);
        Assert.Equal("200", shop.lblMoney.text);

        // Not enough coins: the no-money alert, nothing spent, the popup closes.
        popup.confirmForm();
        FrameLoop.Run(2f);
        Assert.Equal(200, player.Money);
        Assert.Equal(2, player.AvailablePowerUpsIds.Count(id => id == "DoubleMoney"));
        Assert.Equal(LanguageManager.Get("ERROR_NOTENOUGHTMONEYPOWERUP"), Window<windowAlert>().label.text);
        Assert.Null(Window<popupPowerUp>());
        GameHost.AssertNoErrors();
    }

    /// <summary>
    /// A recipe card opens the recipe's popup: its ingredients, and those the player still needs
    /// (the part is hidden when none is missing); the lock shows only on a recipe not owned.
    /// </summary>
    [Theory]
    [InlineData("Portuguesa", "Sauce, Cheese, Bacon, Onion, Olives", "Bacon, Onion, Olives")]
    [InlineData("Tomate", "Sauce, Cheese, Tomato", "")]
    public void RecipeCard_ShowsItsIngredients_AndTheMissingOnes(string recipe, string ingredients, string missing)
    {
        OpenShop();
        RecipeNode card = shop.RecipesCoverFlowPlane.GetComponentsInChildren<RecipeNode>(true).Single(r => r.id.ID == recipe);
        Assert.Equal(missing != "", card.locked.activeSelf);

        card.DoClick();
        FrameLoop.Run(1f);

        popupRecipe popup = Window<popupRecipe>();
        Assert.Equal(LanguageManager.Get("RECIPE_" + recipe), popup.Name.text);
        Assert.Equal(ingredients, popup.Ingredients.text);
        Assert.Equal(missing, popup.MissIngredients.text);
        Assert.Equal(missing != "", popup.YouNeed.activeSelf);
        Assert.Equal(missing != "", popup.loocked.activeSelf);
        Assert.Equal(card.id.IngredientsName.Count, popup.Icon.transform.GetChild(0).childCount);
        popup.confirmForm();
        FrameLoop.Run(1f);
        Assert.Null(Window<popupRecipe>());
        GameHost.AssertNoErrors();
    }

    /// <summary>
    /// Without the level the popup stays open behind a level alert; with the level but without the
    /// points the unlock fails with its alert. Nothing is spent or owned either way.
    /// </summary>
    [Theory]
    [InlineData("Cebola", 5, "ERROR_LEVEL")]
    [InlineData("Bacon", 0, "ERROR_NOTENOUGHTCOOCKINGPOINTS")]
    public void UnlockRefused_NothingSpentNorOwned(string ingredient, int points, string alertKey)
    {
        host.Launch(SystemLanguage.English, scenes.Build);
        PlayerDataManager.Instance.EarnCoockingPoints(points);
        EnterShop();
        IngredientsNode node = Node(ingredient);

        node.DoClick();
        FrameLoop.Run(1f);
        Window<popupIngredient>().confirmForm();
        FrameLoop.Run(2f);

        Ingredient ing = node.id;
        Assert.Equal(LanguageManager.Get(alertKey, ing.RequestNivel), Window<windowAlert>().label.text);
        Assert.Equal(points, PlayerDataManager.Instance.CoockingPoints);
        Assert.DoesNotContain(ingredient, PlayerDataManager.Instance.AvailableIngredientsName);
        Assert.Same(node, Node(ingredient));
        Assert.Equal(alertKey == "ERROR_LEVEL", Window<popupIngredient>() != null);
        GameHost.AssertNoErrors();
    }
}
