/*
 * Builds the money store screen. In Awake it creates one StoreMoneyNode per configured package
 * under the scroll panel, in the order orderMap gives, and Start shows the player's balance. Nodes
 * call back through the purchaser property and UpdateMoneyValue, and SetProductValue passes a
 * localized price to the node with the matching consumable id.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(Purchaser))]
public class StoreMoneyController : MonoBehaviour {

    public GameObject nodeDefault;

    public GameObject scrollPanel;
    public GameObject canvas;

    public Text lblMoney;
    private StoreMoneyNode[] storeMoneyNodes;

    public int[] orderMap;

    public Purchaser purchaser { get;  private set; }

    void Awake () {
        GameController.SetUp(this.canvas);
        this.purchaser = GetComponent<Purchaser>();
        // Built in Awake after the purchaser is fetched, so every node can reach it before any
        // Start runs.
        this.buildNodes();
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            this.goBack();
        }
    }

    // Use this for initialization
    void Start () {
        this.UpdateMoneyValue();

    }

    private void buildNodes() {
        List<ItemStore> items = GameController.Instance.Configuration.StoreMoneyPackages;

        this.storeMoneyNodes = new StoreMoneyNode[items.Count];

        for (int i = 0; i < items.Count; i++)
        {
            // orderMap maps display slot to package index and needs at least as many entries as
            // there are packages. With orderMap {2, 0, 1}, package 2 is shown first.
            int index = orderMap[i];
            ItemStore item = items[index];
            StoreMoneyNode node = Instantiate(nodeDefault).GetComponent<StoreMoneyNode>();
            node.transform.SetParent(scrollPanel.transform, false);
            node.buildNode(item, this);
            this.storeMoneyNodes[i] = node;
        }
    }

    public void UpdateMoneyValue()
    {
        lblMoney.text = (LanguageManager.Format("{0:N0}", PlayerDataManager.Instance.Money));
    }

    public void goBack () {
        InterfaceControllerManager.Instance.goBack("StoreMoneyMenu");
    }

    /// <summary>
    /// Only the first node with a matching IDConsumable gets the price and is shown; false means no
    /// node uses that id.
    /// </summary>
    public bool SetProductValue(string id, string localizedPriceString)
    {
        foreach (StoreMoneyNode node in this.storeMoneyNodes)
        {
            if (node.id.IDConsumable == id)
            {
                node.SetPriceAndActivate(localizedPriceString);
                return true;
            }
        }
        return false;
    }
}
