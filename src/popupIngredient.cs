/*
 * Shows a detail pop-up for one Ingredient and lists the recipes that use it: up to limitRecipes
 * RecipeNode children, plus one "+N" node for the rest. initAlert fills the texts from the
 * Ingredient and the player's level, and loops a pulse on the buy button while the player can
 * afford the ingredient and has the level for it. confirmForm answers true only when the level is
 * high enough; otherwise a level error alert opens and the pop-up stays. After the closing fade,
 * DestroyAlert stops the pulse, sends response to the caller's target method and destroys the
 * pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class popupIngredient : MonoBehaviour {

    public UnityEngine.UI.Text Name;
    public UnityEngine.UI.Text Price;
    public UnityEngine.UI.Text Desc;
    public UnityEngine.UI.Image Icon;
    public GameObject window;
    public GameObject loocked;

    public Ingredient id;
    public string currentCallBack;
    public GameObject currentTarget;
    public GameObject Btn;

    public GameObject contentRecipes;
    public GameObject preFabRecipes;
    public GameObject preFabPlus;

    /// <summary>
    /// The largest number of recipe nodes that are built; any extra recipes are summed up in a
    /// single preFabPlus node.
    /// </summary>
    public int limitRecipes = 15;

    bool response;
    Image _image;
    /// <summary>
    /// Kept so the pulse can be killed on close, because a loop count of -1 never ends by itself.
    /// </summary>
    Tween btnTween;

    #region LifeCycle ########################################################
    void Awake()
    {
        gameObject.SetActive(false);
        _image = GetComponent<Image>();
    }
    #endregion

    #region Public Methods ###################################################
    public void initAlert(Ingredient reference, GameObject target = null, string callBack = null)
    {
        this.id = reference;
        gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        this.Icon.sprite = this.id.MenuIcon;
        this.Name.text = LanguageManager.Get("INGREDIENT_" + this.id.Name);

        buildRecipes();
        this.Price.text = this.id.Price.ToString();
        this.currentTarget = target;
        this.currentCallBack = callBack;
        
        if(id.RequestNivel<= PlayerDataManager.Instance.Nivel) {
            loocked.SetActive(false);
            Desc.text = LanguageManager.Get("POPUP_INGREDIENT_DESC_CANBUY");
        } else
        {
            Desc.text = LanguageManager.Get("POPUP_INGREDIENT_DESC",id.RequestNivel);
        }

        // The buy button pulses until the pop-up closes, only when the player can afford the
        // ingredient and has the level for it.
        if (PlayerDataManager.Instance.CoockingPoints >= id.Price && PlayerDataManager.Instance.Nivel >= id.RequestNivel) {
            btnTween = Btn.transform.DOScale(Vector3.one*1.1F, 0.5F).SetLoops(-1, LoopType.Yoyo);
        }

        // An ingredient that is already available hides the buy button and the price, and its
        // description replaces the one set above.
        if (id.IsAvaiable) {
            Btn.SetActive(false);
            Price.gameObject.SetActive(false);
            Desc.text = LanguageManager.Get("POPUP_INGREDIENT_DESC_ACTIVE");
        }

        // Resets the recipe strip's horizontal offset to x = -200 every time the pop-up opens.
        RectTransform contentRect = contentRecipes.GetComponent<RectTransform>();
        Vector2 pos = contentRect.anchoredPosition;
        pos.x = -200;
        contentRect.anchoredPosition = pos;

        AnimationIn();
    }
    
    /// <summary>
    /// Creates nodes under contentRecipes in the order FindRecipesOfIngredient returns them. With
    /// 20 recipes and a limit of 15, it builds 15 nodes and a plus node that reads "+5". With 15
    /// recipes or fewer, there is no plus node.
    /// </summary>
    public void buildRecipes()
    {
        List<Recipe> listRecipe = GameController.Instance.FindRecipesOfIngredient(id);
        int count = 0;

        foreach (Recipe item in listRecipe) {
            if (count < limitRecipes)
            {
                GameObject instance = Instantiate(preFabRecipes);
                RecipeNode node = instance.GetComponent<RecipeNode>();
                node.transform.SetParent(contentRecipes.transform, false);
                node.buildNode(item);
                count++;
            }
        }

        if (listRecipe.Count > limitRecipes)
        {
            GameObject instance = Instantiate(preFabPlus);
            instance.transform.SetParent(contentRecipes.transform, false);
            // The plus prefab needs a child named "Text" that has a Text component.
            Text count_text = instance.transform.Find("Text").gameObject.GetComponent<Text>();
            int over = listRecipe.Count - limitRecipes;
            count_text.text = string.Format("+{0}",over);
        }
    }

    public void confirmForm()
    {
        if (id.RequestNivel <= PlayerDataManager.Instance.Nivel)
        {
            // The caller receives true only after the closing fade completes.
            response = true;
            AnimationOut();
        }else
        {
            InterfaceControllerManager.Instance.alertController.initAlertWindow(LanguageManager.Get("ERROR_LEVEL", id.RequestNivel), LanguageManager.Get("GUEST_CONFIRMATION"));
        }
    }

    public void rejectForm()
    {
        response = false;
        AnimationOut();
    }
    #endregion

    #region Private Methods ##################################################
    void DestroyAlert()
    {
        // btnTween is null when the pulse never started.
        if (btnTween != null)
            btnTween.Kill();

        if (currentTarget)
            currentTarget.SendMessage(currentCallBack, response);

        if (gameObject)
            Destroy(gameObject);
    }

    void AnimationIn()
    {
        _image.DOFade(0F, 0.3F).From();
        window.transform.DOScale(Vector3.zero, 0.5F).From().SetEase(Ease.OutBack);
    }

    void AnimationOut()
    {
        window.transform.DOScale(Vector3.zero, 0.3F);
        _image.DOFade(0F, 0.5F).OnComplete(DestroyAlert);
    }
    #endregion
}
