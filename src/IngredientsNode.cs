/*
 * Fills one ingredient entry from an Ingredient and, on click, opens a purchase pop-up. A
 * confirmed purchase that unlocks the ingredient reloads the current scene to show the new state.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngredientsNode : MonoBehaviour {
    public Text title;
    public Text price;
    public Image icon;
    public GameObject locked;
    public Text level;
    public Ingredient id;
    public bool isAvaiable;
    public bool isTutorial;
    
	public void buildNode(Ingredient reference) {

		id = reference;
		title.text = LanguageManager.Get("INGREDIENT_"+id.Name);
		price.text = id.Price.ToString();
		icon.sprite = id.MenuIcon;
		level.text = LanguageManager.Get ("GAME_INGREDIENTLEVEL", id.RequestNivel);
		// Available ingredients drop the lock and price and get a 93-unit-tall title. Unavailable
		// ones get a greyscale icon, and their lock is hidden once the player's Nivel reaches
		// RequestNivel.
		isAvaiable = id.IsAvaiable;

		//is unlocked?
		if (id.IsAvaiable) {
			locked.SetActive(false);
			price.gameObject.SetActive(false);
			Vector2 titleSize = title.rectTransform.sizeDelta;
			title.rectTransform.sizeDelta = new Vector2(titleSize.x,93);
		} else {
			icon.gameObject.AddComponent<BlackAndWhiteFilter>();
			
			if(id.RequestNivel <= PlayerDataManager.Instance.Nivel ) 
			{
				locked.SetActive(false);
			}
		}
	}

    public void DoClick() {
			// The pop-up receives this GameObject and the callback name as a string, so renaming
			// callBackAlert would break the purchase flow.
			InterfaceControllerManager.Instance.alertController.initIngredientPopUp(id,gameObject,"callBackAlert");
    }

    public void reload() {
        InterfaceControllerManager.Instance.updateScene(true);
    }

    /// <summary>
    /// The scene reloads only when unlockIngredient returns true; a cancel or a failed unlock
    /// leaves the screen as it is.
    /// </summary>
    public void callBackAlert(bool isBuying) {
        if (isBuying) {
            if(GameController.Instance.unlockIngredient(id))
				reload();
        }
    }
}
