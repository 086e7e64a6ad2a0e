/*
 * Drives the pizza being assembled and the upward swipe that sends it into the oven. AddIngredient
 * shows sauce, cheese and chocolate on their own objects and puts every other ingredient on the
 * next numbered slot. Update turns a mouse press on a 2D collider into a drag, Drag moves and
 * shrinks the pizza support by the swipe fraction, and Release asks the oven to check the pizza.
 * ResetDough then clears the pizza, and ReleaseDought brings back new dough and unblocks input.
 * IsBusy blocks new ingredients and dragging while the dough is being replaced. In instant mode
 * the support stays still and an accepted pizza is scored at once, behind a burn animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PizzaController : MonoBehaviour {

    #region Involved Objetcts

    public GameObject Dough;

    public GameObject Queijo;
    public GameObject Molho;
    public GameObject Chocolate;

    public OvenController Oven;

    public List<GameObject> Slots;

    public GameObject WrongPizza;

    #endregion
    public RectTransform PizzaSupport;

    public QueueController queue;
    public float YOffsetToDrag = 10;
    public float PercentageToEnterOven = 0.5f;
    public float PercentageToStopScale = 0.5f;
    public float ComebackSpeed = 10f;

    public float InitialScale = 1f;
    public float ScreenHeightPortionToSwipe = 16;
    public float FinalScale = 0.3f;

    public Action<Ingredient> OnReceiveIngredient;
    public Action<bool> OnClear;
    public Action OnBurn;

    bool IsDraging;

    int slotIndex = 0;

    string cheeseIngredientName;
    string sauceIngredientName;
    string chocolateIngredientName;

    public bool IsBusy { get; private set; }

    public bool IsActive = true;

    Vector2 initialPos;
    Vector2 InitialSlotAnchoredPosition = Vector2.zero;
    Vector2 InitialSlotSizeDelta = Vector2.zero;

    float swipePizzaMaxDiff;
    float initialTouchY;

    bool _instant;
    bool isToCreatePizza;

    public CockRoachController cockroachcontroller;

    float diff;
    public RandomSound[] OnBurnVoices;
    public RandomSound WrongPizzaSound;
    private List<Ingredient> listOfIngredients;

    /// <summary>
    /// Returns a copy, so callers cannot change the pizza's own list.
    /// </summary>
    public List<Ingredient> ListOfIngredients {
        get {
            return new List<Ingredient>(this.listOfIngredients);
        }
    }

    public GameObject DoughAnimations;

    void Awake() {
        listOfIngredients = new List<Ingredient>();
        isToCreatePizza = true;
    }

    // Use this for initialization
    void Start() {
        // Slot 0's starting rect is the baseline every slot is restored to in ClearPizza, so Slots
        // must not be empty; it is taken before ResetDough clears the slots to it.
        InitialSlotAnchoredPosition = Slots[0].GetComponent<RectTransform>().anchoredPosition;
        InitialSlotSizeDelta = Slots[0].GetComponent<RectTransform>().sizeDelta;
        ResetDough(false, false, true);
        GamePlayController.Instance.onGameEndQueue += OnEndQueue;
        GamePlayController.Instance.onGameEnd += OnEndQueue;
        GamePlayController.Instance.onGamePause += SelfDeactivate;
        GamePlayController.Instance.onGameResume += SelfActivate;

        cheeseIngredientName = GameController.Instance.Configuration.CheeseIngredientName;
        sauceIngredientName = GameController.Instance.Configuration.SauceIngredientName;
        chocolateIngredientName = GameController.Instance.Configuration.ChocolateIngredientName;

        initialPos = PizzaSupport.anchoredPosition;
        // Full swipe distance is the collider's path height in world units divided by
        // ScreenHeightPortionToSwipe; e.g. a height of 2 at scale 1 with a portion of 16 gives
        // 0.125.
        swipePizzaMaxDiff = GetMaxDiffPolygonCollider2D(GetComponent<PolygonCollider2D>()) * transform.lossyScale.y / ScreenHeightPortionToSwipe;

        IsBusy = false;

        // Screen points are projected this far along the camera ray so they land on the canvas
        // plane.
        canvasPlaneDistance = InterfaceControllerManager.Instance.currentCanvas.GetComponent<Canvas>().planeDistance;
    }

    void SelfDeactivate() {
        IsActive = false;
    }

    void SelfActivate() {
        IsActive = true;
    }

    /// <summary>
    /// Converts the collider's path height to pixels: an orthographic camera spans orthographicSize
    /// world units over half the screen height.
    /// </summary>
    float GetBoxColliderHeightInPixels() {
        PolygonCollider2D collider = this.gameObject.GetComponent<PolygonCollider2D>();
        float increment = Camera.main.orthographicSize / (Screen.height / 2f);
        return GetMaxDiffPolygonCollider2D(collider) / increment;
    }

    /// <summary>
    /// Only the first path of the collider is measured; the result is its vertical extent.
    /// </summary>
    float GetMaxDiffPolygonCollider2D(PolygonCollider2D polygonCollider2D) {
        Vector2[] path = polygonCollider2D.GetPath(0);
        Vector2 point;
        float max = float.MinValue, min = float.MaxValue;

        for (int i = 0; i < path.Length; i++) {
            point = path[i];

            if (point.y < min)
                min = point.y;

            if (point.y > max)
                max = point.y;
        }

        return max - min;
    }

    float canvasPlaneDistance;
    Ray ray;
    Vector3 pos;
    Collider2D touchCollider2D;

    // Update is called once per frame
    void Update() {
        // A drag starts only when no UI element is selected and any 2D collider lies under the
        // pointer, not only this object's.
        if (Input.GetMouseButtonDown(0) && EventSystem.current.currentSelectedGameObject == null) {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            pos = ray.GetPoint(canvasPlaneDistance);


            touchCollider2D = Physics2D.OverlapPoint(pos);
            if (touchCollider2D != null) {
                BeginDrag(pos.y);
            }
        } else if (Input.GetMouseButton(0)) {
            if (IsDraging) {
                Drag();
            }
        } else {
            if (IsDraging) {
                EndDrag();
            }
        }
    }

    void BeginDrag(float y) {
        initialTouchY = y;
        diff = 0;
        IsDraging = true;
    }

    void Drag() {
        if (IsActive && !IsBusy) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 pos = ray.GetPoint(canvasPlaneDistance); //debe ser a distancia do Plane do che caso seja a camera ortografica o metodo retorna um ponto em 0,0,0
            // Fraction of the full swipe moved upward, clamped to 0..1; e.g. 0.1 up with a full
            // swipe of 0.125 gives 0.8, and moving down gives 0.
            diff = Mathf.Clamp01((pos.y - initialTouchY) / swipePizzaMaxDiff);

            // The cockroach is sent running once the swipe passes 20 percent.
            if (diff >= 0.2f) {
                cockroachcontroller.RunCockRoach();
            }

            // In instant mode the pizza stays still, but diff is still kept for the instant check
            // in Release.
            if (_instant == false)
                SetPositionAndScaleBy(diff);
        }
    }

    void EndDrag() {
        IsDraging = false;
        Release();
    }

    void OnEndQueue() {
        isToCreatePizza = false;
    }

    void Release() {
        if (IsBusy)
            return;

        if (_instant == false) {
            // The normal path measures the support's actual position, while the instant path uses
            // the raw swipe fraction.
            if (GetYPercentage() >= PercentageToEnterOven) {
                switch (Oven.CheckForPizza()) {
                    case OvenController.PizzaCheck.ValidPizza:
                        Oven.PlayBurnState();
                        // Voice index is the bonus value minus 2, kept within the array; e.g. a
                        // bonus of 0 to 2 picks voice 0.
                        OnBurnVoices[Mathf.Clamp(GamePlayController.Instance.bonusBar.Value - 2, 0, OnBurnVoices.Length - 1)].PlaySound();
                        if (OnBurn!=null){
                            OnBurn();
                        }
                        // The pizza stays blocked without new dough here; MovePizzaBack brings the
                        // dough back once the support has slid home.
                        ResetDough(true, true, false);
                        break;
                    case OvenController.PizzaCheck.FullOven:
                        break;
                    case OvenController.PizzaCheck.WrongPizza:
                        // The oven's check has already called AnimateWrongPizza for this pizza
                        // before this reset runs.
                        ResetDough(false, true, false);
                        break;
                    case OvenController.PizzaCheck.EmptyPizza:
                        break;
                }
            }
            // After a normal release the support always slides back, whatever the oven answered.
            StartCoroutine(MovePizzaBack());
        } else {
            // Instant mode needs at least 30 percent of the swipe before the oven is asked.
            if (diff >= 0.3f)
                if (Oven.CheckForPizza(true) == OvenController.PizzaCheck.ValidPizza) {
                    Oven.PlayBurnState();
                    DoughAnimations.SetActive(true);
                    DoughAnimations.GetComponent<Animator>().Play("AnimaInstantBurn");
                    // Blocks input until the delayed reset has run.
                    IsBusy = true;
					StartCoroutine(CallBackImediateBurn());
                }
        }
    }

    /// <summary>
    /// Waits out the burn animation; new dough comes back only if the queue has not ended.
    /// </summary>
    IEnumerator CallBackImediateBurn() {
        yield return new WaitForSeconds(0.6f);
        DoughAnimations.SetActive(false);
        DoughAnimations.GetComponent<Animator>().Play("Default");
        if (OnBurn!=null){
            OnBurn();
        }
        ResetDough(true, true, isToCreatePizza);
    }

    /// <summary>
    /// Refused while the pizza is busy. Otherwise the pizza is cleared as valid, and after the
    /// animation it is filled with the current recipe's ingredients, so a current recipe must
    /// exist.
    /// </summary>
    public bool AnimateFrozenPizza() {
        if (IsBusy)
            return false;

        GamePlayController.Instance.cockroachController.RunCockRoach();
        ClearPizza(true);
        Dough.GetComponent<CanvasGroup>().alpha = 0.0f;
        DoughAnimations.SetActive(true);
        DoughAnimations.GetComponent<Animator>().Play("FrozenPizza");
        StartCoroutine(CallBackAnimateFrozenPizza());
        return true;
    }

    public IEnumerator CallBackAnimateFrozenPizza() {
        yield return new WaitForSeconds(0.6f);
        Dough.GetComponent<CanvasGroup>().alpha = 1.0f;
        // Each ingredient goes through AddIngredient, so the cockroach can still take one and
        // duplicates are skipped.
        List<Ingredient> listOfIngredients = queue.CurrentRecipe.Ingredients(GameController.Instance.Configuration);
        foreach (Ingredient i in listOfIngredients) {
            AddIngredient(i);
        }
        DoughAnimations.GetComponent<Animator>().Play("FrozenPizzaOut");
        StartCoroutine(CallBackAnimateFrozenPizzaOut());
    }

    public IEnumerator CallBackAnimateFrozenPizzaOut() {
        yield return new WaitForSeconds(0.35f);
        DoughAnimations.SetActive(false);
    }

    public void AnimateWrongPizza() {
        ResetDough(false, true, true);
        WrongPizza.SetActive(true);
        WrongPizza.GetComponent<Animator>().Play("AnimaWrongPizza");
        WrongPizzaSound.PlaySound();
    }

	/// <summary>
	/// Returns the wrong-pizza animator to Default and hides the overlay.
	/// </summary>
	public void callBackAnimateWrongPizza() {
		WrongPizza.GetComponent<Animator>().Play("Default");
        WrongPizza.SetActive(false);
    }

    /// <summary>
    /// Position follows the fraction directly, while scale reaches FinalScale once the fraction
    /// hits PercentageToStopScale; e.g. 0.25 with a stop of 0.5 gives a scale of 0.65 when scaling
    /// from 1 to 0.3.
    /// </summary>
    void SetPositionAndScaleBy(float lerp) {
        PizzaSupport.anchoredPosition = new Vector2(initialPos.x, Mathf.Lerp(initialPos.y, initialPos.y + YOffsetToDrag, lerp));
        scale = Mathf.Lerp(InitialScale, FinalScale, lerp / PercentageToStopScale);
        PizzaSupport.transform.localScale = new Vector3(scale, scale, 1f);
    }

    float scale;

    /// <summary>
    /// Each frame the fraction drops by deltaTime times ComebackSpeed; at 60 fps with a speed of 10
    /// the support returns from the top in about 6 frames, then snaps exactly to rest.
    /// </summary>
    IEnumerator MovePizzaBack() {
        while (PizzaSupport.anchoredPosition.y > initialPos.y) {
            SetPositionAndScaleBy(Mathf.Clamp01(GetYPercentage() - Time.deltaTime * ComebackSpeed));
            yield return 0;
        }
        SetPositionAndScaleBy(0f);

        if (IsBusy && isToCreatePizza) {
            yield return StartCoroutine(ReleaseDought());
        }
    }

    /// <summary>
    /// The dough is shown at once, but input stays blocked for the 0.35 s of its animation.
    /// </summary>
    IEnumerator ReleaseDought() {
        Dough.SetActive(true);
        Dough.GetComponent<Animator>().Play("AnimaDough");
        yield return new WaitForSeconds(0.35f);
        IsBusy = false;
    }

    float GetYPercentage() {
        return (PizzaSupport.anchoredPosition.y - initialPos.y) / YOffsetToDrag;
    }

    /// <summary>
    /// The busy flag is set before clearing, so ingredients arriving during the reset are refused.
    /// </summary>
    void ResetDough(bool valid, bool blockPizza, bool createPizza) {
        if (blockPizza) {
            IsBusy = true;
        }
        ClearPizza(valid);
        Dough.SetActive(false);

        if (createPizza) {
            StartCoroutine(ReleaseDought());
        }
    }

    public void ReleaseBusy() {
        IsBusy = false;
    }

    /// <summary>
    /// The cockroach check comes first, so it can take an ingredient even while the pizza is busy.
    /// A duplicate is then skipped by list equality.
    /// </summary>
    public void AddIngredient(Ingredient ingredient) {

        if (GamePlayController.Instance.cockroachController.CockRoachGetIngredient(ingredient))
            return;

        if (IsBusy)
            return;

        if (listOfIngredients.Contains(ingredient))
            return;

        listOfIngredients.Add(ingredient);
        if (ingredient.Name == sauceIngredientName)
            activateIngredient(Molho, ingredient);
        else if (ingredient.Name == cheeseIngredientName)
            activateIngredient(Queijo, ingredient);
        else if (ingredient.Name == chocolateIngredientName)
            activateIngredient(Chocolate, ingredient);
        else PutIngredientOnNextSlot(ingredient);

        if (OnReceiveIngredient!=null){
            OnReceiveIngredient(ingredient);
        }
    }

    void PutIngredientOnNextSlot(Ingredient ingredient) {
        activateIngredient(Slots[slotIndex], ingredient);
        slotIndex++;
    }

    /// <summary>
    /// Animated ingredients play the animator state named after the ingredient; others show their
    /// pizza sprite fully filled.
    /// </summary>
    void activateIngredient(GameObject ingredientObject, Ingredient ingredient) {
        ingredientObject.SetActive(true);

        Image ingredientImage = ingredientObject.GetComponent<Image>();
        Animator ingredientAnimator = ingredientObject.GetComponent<Animator>();

        if (ingredient.isAnimated) {
            ingredientAnimator.enabled = true;
            ingredientAnimator.Play(ingredient.Name);
        } else {
            ingredientAnimator.enabled = false;
            ingredientImage.sprite = ingredient.PizzaImage;
            ingredientImage.fillAmount = 1;
        }
    }

    public int GetCost() {
        int cost = 0;

        foreach (Ingredient i in listOfIngredients) {
            cost += i.CostPerUse;
        }

        return cost;
    }

    /// <summary>
    /// OnClear fires before anything is cleared, so listeners still see the old ingredients. Every
    /// slot is then put back to slot 0's starting rect.
    /// </summary>
    void ClearPizza(bool ValidPizza) {
        if (OnClear!=null){
            OnClear(ValidPizza);
        }
        
        Molho.SetActive(false);
        Queijo.SetActive(false);
        Chocolate.SetActive(false);
        RectTransform rect;
        foreach (GameObject slot in Slots) {
            rect = slot.GetComponent<RectTransform>();
            rect.anchoredPosition = InitialSlotAnchoredPosition;
            rect.sizeDelta = InitialSlotSizeDelta;

            slot.SetActive(false);
        }
        slotIndex = 0;

        listOfIngredients.Clear();
    }

    public void EnableInstantBurn() {
        _instant = true;
    }

    public void DisableInstantBurn() {
        _instant = false;
    }

}
