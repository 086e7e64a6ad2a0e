using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Binds one improvement to its display and pays out its profit.
/// </summary>
public class ImprovementController : MonoBehaviour{
    public GameObject DisplayItemPlaceHolder;
    public ImprovementDisplay display;

    	// propriedades da construções e melhorias
	    public Improvement improvement { get; private set; } 	// melhoria ou construção associada a esse node
    	public PizzariaController main { get; private set; }		// referência ao controlador da pizzaria

	

	    /// <summary>
	    /// The display reads improvement through this controller, so both properties are set before
	    /// SetController.
	    /// </summary>
	    public void LoadImprovement (Improvement improvement, PizzariaController main )
	    {
		    /* Atribui as propriedades da construção a esse node e chama o
		     * método para construir a parte visual do mesmo
		     */

	
	        this.improvement = improvement;
	        this.main = main;
	        display.SetController(this);
		    
       
	}

    public void GetProfit()
    {
        // Money is credited before the improvement updates its own state, so the analytics event
        // and payout share the same ID.
        PlayerDataManager.Instance.EarnMoney(improvement.Profit, false);

        UnityEngine.Analytics.Analytics.CustomEvent("getProfit", new Dictionary<string, object>
            {
                { "ID", improvement.ID },
            });

        improvement.GetProfit();
    }

    public void UpdateImprovement(bool isToShowCoin)
    {
        display.UpdateImprovement(isToShowCoin);
    }

    /// <summary>
    /// Replaces the placeholder with the prefab at the same local position; does nothing once the
    /// placeholder is gone.
    /// </summary>
    public void UpdateDisplayPlaceHolder(GameObject prefab)
    {
        if (DisplayItemPlaceHolder == null)
        {
            return;
        }

        GameObject newDisplay = Instantiate(prefab);
        display = newDisplay.GetComponent<ImprovementDisplay>();

        newDisplay.transform.SetParent(transform);
        newDisplay.transform.localPosition = DisplayItemPlaceHolder.transform.localPosition;
        Destroy(DisplayItemPlaceHolder);
    }
}
