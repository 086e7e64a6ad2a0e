/*
 * Spawns cockroaches into its own RectTransform one at a time and forwards steal and run requests
 * to the live one. InitCockRoachSettings picks a count and a spacing, then starts
 * GenerateCockRoach, which waits a random delay and spawns whenever CockRoach is null, otherwise
 * polling each second. CallBackCockRoachKills clears CockRoach so the next can appear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CockRoachController : MonoBehaviour {

	public GameObject CockRoachPrefab;

    private int amount;
    private float maxtime;

    public float minCockRoachSpeed;
    public float maxCockRoachSpeed;

    private RectTransform rectTransform;

    public RectTransform ColliderTransform;

    public int LimitCockRoachGift;

	public GameObject CockRoach { get; private set; }

	// Use this for initialization
	void Awake () {
		this.CockRoach = null;
        rectTransform = GetComponent<RectTransform>();
	}


    public void InitCockRoachSettings(int minCockroaches, int maxCockroaches, float duration)
    {
        // Random.Range with ints excludes the maximum: 2 and 5 yield 2, 3 or 4.
        amount = Random.Range(minCockroaches, maxCockroaches);
        // Spacing leaves room for one gap more than the roach count, capped at 20 s. Example: 120
        // s and 3 roaches give 30, capped to 20, so each spawn waits 10 to 20 s.
        maxtime = Mathf.Min(duration/(amount + 1), 20f);
        StartCoroutine(GenerateCockRoach());
    }


	public bool CockRoachGetIngredient(Ingredient ingredient)
	{
		// False when no roach is live or it declines the ingredient.
		if (this.CockRoach != null && this.CockRoach.GetComponent <CockRoach> () && this.CockRoach.GetComponent <CockRoach> ().GetIngredient (ingredient))
		{
			return true;
		}

		return false;

	}

    public void RunCockRoach()
	{
	   if (this.CockRoach != null && this.CockRoach.GetComponent <CockRoach> ())
		{
	    	this.CockRoach.GetComponent <CockRoach> ().GoToInitPosition();
		}

	}

    public void CallBackCockRoachGotGift(PowerUp gift)
    {
        // Gifts are only added outside pizza rush.
        if(!GamePlayController.Instance.isPizzaRush)
        GamePlayController.Instance.Gift.Add(gift);
    }

    public void CallBackCockRoachKills()
    {
        this.CockRoach = null;
    }

	public IEnumerator GenerateCockRoach()
	{
		// Waits one frame before the loop.
		yield return 0;
        while (amount > 0)
        {
                if (this.CockRoach == null)
                {
                    yield return new WaitForSeconds(Random.Range(maxtime/2f, maxtime));
                    amount--;
                    this.CockRoach = Instantiate(CockRoachPrefab);
                    this.CockRoach.transform.SetParent(this.transform, false);
                    var spawnLimitRect = rectTransform.rect;
                    // The spawner's width and height become the roach's random-target limits.
                    var size = new Vector2(spawnLimitRect.width, rectTransform.rect.height);
                    this.CockRoach.GetComponent<CockRoach>().Init(Random.Range(minCockRoachSpeed, maxCockRoachSpeed), size, this, false);
                }
                else
                {
                    yield return new WaitForSeconds(1f);
                }

        }

	}
}
