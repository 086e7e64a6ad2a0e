/*
 * Fills one recipe entry in a list with its name, icon, skill point reward and coin profit, and
 * opens the recipe popup on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeNode : MonoBehaviour {

    public GameObject icon;
    public Text title;
    public Recipe id;
    public GameObject locked;
    public Text xp, money;
  

    public void buildNode(Recipe reference)
    {
        id = reference;

        title.text = LanguageManager.Get("RECIPE_" + id.ID);
        // The created icon is parented to the icon holder and stretched to fill it.
        RectTransform recipeIcon = reference.CreateIcon();
        recipeIcon.SetParent(icon.transform);
        UIUtils.AutoStretch(recipeIcon);

        xp.text = LanguageManager.Get("GAME_WINSKILLPOINTS_PREFIX", id.ScoreXp);
        int profit =  id.GetProfit(GameController.Instance.Configuration);
        money.text = LanguageManager.Get("GAME_WINCOINS_PREFIX", profit);
        

        // The locked overlay stays visible unless the recipe is among the player's available
        // recipes.
        if (PlayerDataManager.Instance.AvailableRecipes.Contains(id))
        {
            locked.SetActive(false);
        }
    }

    public void DoClick()
    {
        InterfaceControllerManager.Instance.alertController.initRecipePopUp(id);
    }
}
