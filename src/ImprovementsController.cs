/*
 * Builds and drives the upgrades screen, where each configured improvement gets one instantiated
 * node under the scroll content. buildNodes creates every node, pulses the ones the player can
 * afford, and pins the cheapest unowned item from each best-buy list to the top. Two flags choose
 * which nodes BuildAba shows: isBuyAba chooses between items for sale and items already owned, and
 * isOvenAba chooses between ovens and everything else. refreshNodes rebuilds the whole list. An
 * oven tutorial runs in two overlay steps: step 01's tween callback opens step 02.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

//controla a interface de upgrades
public class ImprovementsController : MonoBehaviour {

    /// <summary>
    /// Prefab that is instantiated once per improvement; it must carry an ImprovementNode
    /// component.
    /// </summary>
    public GameObject nodeDefault;
    public GameObject scrollPanelContent;
    public ScrollRect ScrollPanel;
    public GameObject canvas;
    public Text lblMoney;
    public GameObject btnBuy;
    public GameObject btnItens;
    public GameObject btnOvens;
    public Text Message;
    /// <summary>
    /// Attention pulse on the ovens tab button. It is kept so it can be killed before a new one
    /// starts on rebuild, and when the tab is opened.
    /// </summary>
    private Tweener btnOvensTween;
    public GameObject btnStage;

    /// <summary>
    /// True shows improvements not yet bought; false shows owned ones (IsActive).
    /// </summary>
    private bool isBuyAba = true;
    /// <summary>
    /// True lists only Oven improvements; false lists all other types.
    /// </summary>
    private bool isOvenAba = false;

    /// <summary>
    /// Every node built by the last buildNodes call, whether or not it is visible. refreshNodes
    /// destroys them all before rebuilding.
    /// </summary>
    private List<GameObject> improvements;

    public GameObject OverlayOven01;
    public GameObject OverlayOven02;
    /// <summary>
    /// Tutorial overlay currently on screen, or null; step 02 and refreshNodes destroy it.
    /// </summary>
    private OverlayTutorial overlay;

    public Button GetMoreCoins;

    #region Mono Behavior methods

    private void Awake()
    {
        // Runs in Awake so it happens before Start, where buildNodes reads
        // GameController.Instance.Configuration.
        GameController.SetUp(canvas);
    }

    // Use this for initialization
    void Start() {
        buildNodes();

        // The coins button is hidden for mission 1 or lower. Otherwise it only pulses when a
        // network is reachable, since getMorePoints refuses to open the store offline.
        if (PlayerDataManager.Instance.missionID <= 1)
            GetMoreCoins.gameObject.SetActive(false);
        else if (Application.internetReachability != NetworkReachability.NotReachable)
            GetMoreCoins.transform.DOScale(Vector3.one * 1.1F, 0.5F).SetLoops(-1, LoopType.Yoyo);
    }

    // Update is called once per frame
    void Update() {
        // Escape is also what Unity reports for the Android back button.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            goBack();
        }
    }
	#endregion

    private void buildNodes() {

        // A fresh list on every build, so callers must destroy the old nodes first, as
        // RefreshNodesCoroutine does.
        improvements = new List<GameObject>();
		// Money is read once. The affordability checks and the money label all use this snapshot.
		int money = PlayerDataManager.Instance.Money;
		int missionID = PlayerDataManager.Instance.missionID;

		GameObject bestBuyPizaInPizzaria = null;
		Improvement bestBuyPizzaOrdem = null;

		GameObject bestBuyOvenInPizzaria = null;
		Improvement bestBuyOvenOrdem = null;


		GameConfiguration gameConfiguration = GameController.Instance.Configuration;


		bool tweenNode = false;

		foreach (Improvement im in gameConfiguration.Improvements) {
			GameObject improvementNode = Instantiate (nodeDefault);
			improvementNode.transform.SetParent (scrollPanelContent.transform, false);
			improvementNode.GetComponent<ImprovementNode> ().buildNode (im, this);

			// Each affordable node gets an endless 1.04x yoyo pulse; From() makes it start
			// enlarged and settle to normal size.
			tweenNode = im.CanPlayerBuyIt (money, missionID);

			if (tweenNode) {
				improvementNode.transform.DOScale (Vector3.one * 1.04F, 0.5F).From ().SetLoops (-1, LoopType.Yoyo);
			}

			// Only unowned items compete for best buy. Within each list the lowest price wins, and
			// on a tie the first one seen is kept because the comparison is strict. Example:
			// prices 300, 200, 200 keep the first 200.
			if (!im.IsActive) {
				if (gameConfiguration.BestBuyPizzeriaImprovements.Contains (im.ID)) {
					if(bestBuyPizaInPizzaria == null || bestBuyPizzaOrdem.Price > im.Price)
					{
						bestBuyPizaInPizzaria = improvementNode;
						bestBuyPizzaOrdem = im;
					}
				} else if (gameConfiguration.BestBuyOvenImprovements.Contains (im.ID)) {
					if (bestBuyOvenInPizzaria == null || bestBuyOvenOrdem.Price > im.Price) {
						bestBuyOvenInPizzaria = improvementNode;
						bestBuyOvenOrdem = im;
					}
				}
			}

			improvements.Add (improvementNode);
		}

		if (bestBuyPizaInPizzaria != null) {
			bestBuyPizaInPizzaria.transform.SetAsFirstSibling ();
			bestBuyPizaInPizzaria.GetComponent<ImprovementNode> ().SetAsBestBuy ();
		}

		// The oven winner is moved to first sibling after the pizzeria winner, so when both exist
		// the oven node ends up on top.
		if (bestBuyOvenInPizzaria != null) {
			bestBuyOvenInPizzaria.transform.SetAsFirstSibling ();
			bestBuyOvenInPizzaria.GetComponent<ImprovementNode> ().SetAsBestBuy ();
		}


        Message.gameObject.SetActive(false);

        // Visibility must be applied after all nodes exist; the two button-state calls then match
        // the visuals to the current flags.
        BuildAba();
        SetButtonsAbaState();
        SetButtonsTypeState();

        CheckBuyOvenTutorial();

        lblMoney.text = LanguageManager.Format("{0:N0}", money);

        if (GameController.Instance.HasRecommendedImprovementThatPlayerCanBuy(true, Improvement.TypeOf.Oven))
        {
            // Kill any earlier pulse so repeated rebuilds do not stack scale tweens on the same
            // button.
            if (btnOvensTween != null)
                btnOvensTween.Kill();
            btnOvensTween = btnOvens.transform.DOScale(Vector3.one * 1.1F, 0.5F).From().SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Starts the oven tutorial only when three things hold: the configured first oven is not yet
    /// in AvailableImprovements, the level has reached LevelRequestOven, and money is strictly
    /// greater than that oven's price. Equal money does not trigger it.
    /// </summary>
    void CheckBuyOvenTutorial()
    {
        //Pegar o valor do level do Oven configurado no Bakery Config 
        if(!PlayerDataManager.Instance.AvailableImprovements.Contains(GameController.Instance.Configuration.FirstOvenToBuy))
        {
            if (PlayerDataManager.Instance.levelID >= GameController.Instance.Configuration.LevelRequestOven)
            {
                Improvement BuyOven = GameController.Instance.Configuration.Improvements.Find(x => x.ID == GameController.Instance.Configuration.FirstOvenToBuy);
                if (PlayerDataManager.Instance.Money > BuyOven.Price)
                {
                    ShowOverlayTutorialOvenStep01();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilding is deferred to a coroutine. Any tutorial overlay is destroyed right away, so a
    /// purchase also closes the tutorial.
    /// </summary>
    public void refreshNodes() {
        StartCoroutine(RefreshNodesCoroutine());

        if (overlay != null)
        {
            Destroy(overlay.gameObject);
            overlay = null;
        }
    }

    private IEnumerator RefreshNodesCoroutine()
    {
        RectTransform rect = scrollPanelContent.GetComponent<RectTransform>();
        // Saves the content's world Y so the scroll position can be put back after the list is
        // rebuilt.
        float lastYPos = rect.position.y;

        foreach (GameObject node in improvements)
        {
            node.SetActive(false);
        }

        Message.text = LanguageManager.Get("LOADING");
        Message.gameObject.SetActive(true);

        // Yields one frame so the hidden nodes and the loading text render before the heavier
        // destroy and rebuild.
        yield return 0;

        foreach (GameObject node in improvements)
        {
            Destroy(node);
        }

        // buildNodes already sets lblMoney; the next line sets it again from the current money.
        buildNodes();
        lblMoney.text = LanguageManager.Format("{0:N0}",PlayerDataManager.Instance.Money);

        Vector3 rectPos = rect.position;
        rectPos.y = lastYPos;
        rect.position = rectPos;
    }

    /// <summary>
    /// Passes this screen's scene name so the manager can avoid returning to this same menu.
    /// </summary>
    public void goBack() {
        InterfaceControllerManager.Instance.goBack("ImprovementsMenu");
    }

    public void getMorePoints() {
        
        // Offline, the player gets a localized alert and stays on this screen.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"));
            return;
        }
        
        InterfaceControllerManager.Instance.loadScene("StoreMoneyMenu", false);
    }

	/// <summary>
	/// Switches tabs only on a real change, because SwitchAba toggles rather than sets.
	/// </summary>
	public void OpenBuyAba()
	{
		if (!isBuyAba) {
			SwitchAba ();
		}
	}

	public void OpenItensAba()
	{
		if (isBuyAba) {
			SwitchAba ();
		}
	}

    /// <summary>
    /// Opening the ovens tab ends the attention pulse. The scale is reset by hand because killing a
    /// From() tween mid-loop leaves the button partly scaled.
    /// </summary>
    public void OpenOvensAba()
    {
		if (btnOvensTween!=null) {
			btnOvensTween.Kill ();
			btnOvens.transform.localScale = Vector3.one;
		}

		if (!isOvenAba) {
			SwitchAbaType ();
		}
    }

    public void OpenBuildingAba()
    {
        if (isOvenAba)
        {
            SwitchAbaType();
        }
    }

    /// <summary>
    /// Toggles the type flag, then refreshes both the visible nodes and the type-button visuals.
    /// </summary>
    void SwitchAbaType()
    {
        isOvenAba = !isOvenAba;
        BuildAba();
        SetButtonsTypeState();
    }

    void SetButtonsTypeState()
    {
        // Jumps the scroll view to the top, since (0, 1) is the top-left normalized position.
        ScrollPanel.normalizedPosition = new Vector2(0, 1);
        // The selected type button slides to x = -37 at full alpha; the other goes to -45 at 0.6
        // alpha. Both take 0.5 s.
        if (isOvenAba)
        {
            btnOvens.GetComponent<CanvasGroup>().DOFade(1f, 0.5F);
            btnOvens.transform.DOLocalMoveX(-37, 0.5F);

            btnStage.GetComponent<CanvasGroup>().DOFade(0.6f, 0.5F);
            btnStage.transform.DOLocalMoveX(-45, 0.5F);
        }
        else
        {
            btnOvens.GetComponent<CanvasGroup>().DOFade(0.6f, 0.5F);
            btnOvens.transform.DOLocalMoveX(-45, 0.5F);
            btnStage.GetComponent<CanvasGroup>().DOFade(1f, 0.5F);
            btnStage.transform.DOLocalMoveX(-37, 0.5F);
        }
    }

	/// <summary>
	/// Toggles buy/owned and reapplies visibility and tab-button visuals.
	/// </summary>
	void SwitchAba()
	{
		isBuyAba = !isBuyAba;
		BuildAba ();
		SetButtonsAbaState ();
	}

	void SetButtonsAbaState()
	{
		Color selectedAbaColor;


		// The selected tab fades to alpha 1 at scale 1, and the other to 0.7 at scale 0.8.
		if (isBuyAba) {
			btnItens.GetComponent<CanvasGroup> ().DOFade (0.7f, 0.5F);
			btnItens.transform.DOScale (new Vector3(0.8F,0.8F), 0.5F);

			btnBuy.GetComponent<CanvasGroup> ().DOFade (1f, 0.5F);
			btnBuy.transform.DOScale (new Vector3(1F,1F), 0.5F);

			selectedAbaColor = btnBuy.GetComponent<Image> ().color;
		} else {
			btnBuy.GetComponent<CanvasGroup> ().DOFade (0.7f, 0.5F);
			btnBuy.transform.DOScale (new Vector3(0.8F,0.8F), 0.5F);

			btnItens.GetComponent<CanvasGroup> ().DOFade (1f, 0.5F);
			btnItens.transform.DOScale (new Vector3(1F,1F), 0.5F);

			selectedAbaColor = btnItens.GetComponent<Image> ().color;
		}

		// Both type buttons are tinted with the selected tab's own Image color, so they match the
		// active tab.
		btnOvens.GetComponent<Image> ().DOColor (selectedAbaColor, 0.5f);
        btnStage.GetComponent<Image>().DOColor(selectedAbaColor, 0.5f);
	}

    /// <summary>
    /// Hides or shows each node from two checks: whether the item is owned and whether it is an
    /// oven. It counts the visible ones, and when none are visible it shows a localized message in
    /// place of an empty list.
    /// </summary>
    void BuildAba()
    {
        int totalFilled = 0;

        if (isBuyAba)
        {
            foreach (GameObject node in improvements)
            {
                Improvement improvement = node.GetComponent<ImprovementNode>().id;

                // Buy tab: owned items are always hidden. Unowned items are shown only when their
                // type matches the oven flag.
                if (improvement.IsActive)
                {
                    node.SetActive(false);
                }
                else if (this.isOvenAba && improvement.Type == Improvement.TypeOf.Oven)
                {
                    node.SetActive(true);
                    totalFilled++;
                }
                else if (!this.isOvenAba && improvement.Type != Improvement.TypeOf.Oven)
                {
                    node.SetActive(true);
                    totalFilled++;
                }
                else
                {
                    node.SetActive(false);
                }
            }

            if (totalFilled == 0)
            {
                //no nodes for display, boughts it all!
                Message.text = LanguageManager.Get("BOUGHT_IT_ALL");
                Message.gameObject.SetActive(true);
            }
            else
            {
                Message.gameObject.SetActive(false);
            }
        }
        else
        {
            // Owned tab: the same type filter, but unowned items are hidden instead.
            foreach (GameObject node in improvements)
            {
                Improvement improvement = node.GetComponent<ImprovementNode>().id;

                if (!improvement.IsActive)
                {
                    node.SetActive(false);
                }
                else if (this.isOvenAba && improvement.Type == Improvement.TypeOf.Oven)
                {
                    node.SetActive(true);
                    totalFilled++;
                }
                else if (!this.isOvenAba && improvement.Type != Improvement.TypeOf.Oven)
                {
                    node.SetActive(true);
                    totalFilled++;
                }
                else
                {
                    node.SetActive(false);
                }

            }

            if (totalFilled == 0)
            {
                //no nodes for display again...
                Message.text = LanguageManager.Get("HAS_NO_ITENS");
                Message.gameObject.SetActive(true);
            }
            else
            {
                Message.gameObject.SetActive(false);
            }
        }
    }

    //Overlay tutorial
    public void ShowOverlayTutorialOvenStep01()
    {
        // The overlay's tweenEndCallback chains straight to step 02. Its reference object pulses
        // so the player can see it.
        overlay = Instantiate(OverlayOven01).GetComponent<OverlayTutorial>();
        overlay.tweenEndCallback = ShowOverlayTutorialOvenStep02;
        overlay.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);

        overlay.referenceToObject.transform.DOScale(Vector3.one * 1.1F, 0.5F).From().SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Destroys the step 01 overlay, shows the oven list, then opens step 02 with its own copy of
    /// the first-oven node. That copy is built with this controller and marked as best buy.
    /// </summary>
    private void ShowOverlayTutorialOvenStep02()
    {
        if (overlay != null)
        {
            Destroy(overlay.gameObject);
            overlay = null;
        }

        // SwitchAbaType toggles rather than sets, so it runs only when the building tab is showing.
        if (!isOvenAba)
            SwitchAbaType();

        overlay = Instantiate(OverlayOven02).GetComponent<OverlayTutorial>();
        overlay.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);

        GameObject improvementNode = Instantiate(nodeDefault);
        improvementNode.transform.SetParent(overlay.referenceToObject.transform, false);
        Improvement nextUpgrade = GameController.Instance.Configuration.Improvements.Find(x => x.ID == GameController.Instance.Configuration.FirstOvenToBuy);
        ImprovementNode node = improvementNode.GetComponent<ImprovementNode>();
        node.buildNode(nextUpgrade, this);
        node.SetAsBestBuy();
        // The copy lives under the overlay and not in improvements, so refreshNodes does not
        // destroy it; it goes when the overlay is destroyed.
        improvementNode.transform.DOScale(Vector3.one * 1.04F, 0.5F).From().SetLoops(-1, LoopType.Yoyo);
    }
}
