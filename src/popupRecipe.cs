/*
 * Shows a read-only pop-up for one Recipe: its icon, which the Recipe builds, the localized names
 * of its ingredients, and the names of those the player does not have. Both buttons only close it.
 * After the fade, DestroyAlert calls the caller's method by name with no argument and destroys the
 * pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class popupRecipe : MonoBehaviour {

    public UnityEngine.UI.Text Name;
    public UnityEngine.UI.Text Ingredients;
    public UnityEngine.UI.Text MissIngredients;
    public GameObject Icon;
    public GameObject window;
    public GameObject loocked;
    public GameObject YouNeed;

    public Recipe id;
    public string currentCallBack;
    public GameObject currentTarget;

    Image _image;

    #region LifeCycle ########################################################
    void Awake()
    {
        gameObject.SetActive(false);
        _image = GetComponent<Image>();
    }
    #endregion

    #region Public Methods ###################################################
    public void initAlert(Recipe reference, GameObject target = null, string callBack = null)
    {
        this.id = reference;
        gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        // The icon is a new RectTransform, placed under the Icon container and stretched to fill
        // it.
        RectTransform recipeIcon = reference.CreateIcon();
        recipeIcon.SetParent(Icon.transform);
        UIUtils.AutoStretch(recipeIcon);
        this.Name.text = LanguageManager.Get("RECIPE_" + this.id.ID);
        

        // Each name is added with ", " and the trailing separator is then cut off: ingredients A
        // and B give "A, B, " and then "A, B".
        string ingredientsText = string.Empty;
        string missingIngredientsText = string.Empty;
        foreach (string item in id.IngredientsName)
        {
            ingredientsText += LanguageManager.Get("INGREDIENT_" + item) + ", ";
            if (!PlayerDataManager.Instance.AvailableIngredientsName.Contains(item))
            {
                missingIngredientsText += LanguageManager.Get("INGREDIENT_" + item) + ", ";
            }
        }
        // A length above 2 means some text was added. When the missing list has nothing, the "you
        // need" label is hidden.
        if (ingredientsText.Length > 2)
            ingredientsText = ingredientsText.Remove(ingredientsText.Length - 2);
        if(missingIngredientsText.Length > 2){
            missingIngredientsText = missingIngredientsText.Remove(missingIngredientsText.Length - 2);
        }else{
            YouNeed.SetActive(false);
        }

        this.Ingredients.text = ingredientsText;
        this.MissIngredients.text = missingIngredientsText;
        this.currentTarget = target;
        this.currentCallBack = callBack;
        
        // The lock overlay is hidden only when the player already owns the recipe.
        if (PlayerDataManager.Instance.AvailableRecipes.Contains(id)) { 
           loocked.SetActive(false);
        }
        
        AnimationIn();
        window.transform.DOScale(Vector3.zero, 0.5F).From().SetEase(Ease.OutBack);
    }

    public void confirmForm()
    {
        AnimationOut();
    }

    public void rejectForm()
    {
        AnimationOut();
    }
    #endregion

    #region Private Methods ##################################################
    void DestroyAlert()
    {
        if (currentTarget)
            currentTarget.SendMessage(currentCallBack);

        if (gameObject)
            Destroy(gameObject);
    }

    void AnimationIn()
    {
        _image.DOFade(0F, 0.3F).From();
    }

    void AnimationOut()
    {
        window.transform.DOScale(Vector3.zero, 0.3F);
        _image.DOFade(0F, 0.5F).OnComplete(DestroyAlert);
    }
    #endregion
}
