/*
 * Fills one pizzeria slot with a mission's expansion prefab and layers improvement prefabs on top
 * of it. loadStage must run first. It clears the previous children and lists, stores the
 * PizzariaController that loadImprovement later passes to each improvement, and styles the
 * expansion by whether its mission has been reached. Improvements and Prefabs are parallel lists,
 * appended together, so an index in one matches the same object in the other.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotController : MonoBehaviour 
{
    private PizzariaController main;

	public List<GameObject> Prefabs = new List<GameObject>();
    public List<ImprovementController> Improvements = new List<ImprovementController>();
	
    public GameObject loadStage(Mission mission, int index, int currentMission, bool forceShow, PizzariaController main)
    {
        this.main = main;
        foreach (Transform child in gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        Prefabs.Clear();
        Improvements.Clear();

        GameObject pizzariaExpansion = Instantiate(mission.PizzariaExpansion);
        GameObject roof = null;
        pizzariaExpansion.transform.SetParent(gameObject.transform, false);
        var roofTransform = pizzariaExpansion.transform.FindChild("Roof");
        // Reached or forced stages are shown. The roof stays active only on the current mission,
        // or on index 9 when forced, and an active roof is returned; otherwise the method returns
        // null.
        if (forceShow || index <= currentMission)
        {
            if (roofTransform != null)
            {
                roof = pizzariaExpansion.transform.FindChild("Roof").gameObject;
                roof.SetActive(!forceShow && index == currentMission || forceShow && index == 9);
            }
        }
        else {
            // A locked stage is hidden entirely in the main menu. Elsewhere it gets the disabled
            // floor material and color, with its lights switched off.
            if (this.main.IsMainMenu)
            {
                pizzariaExpansion.gameObject.SetActive(false);
            }else
            {
                var image = pizzariaExpansion.GetComponent<Image>();
                image.material = this.main.DisableFloorMaterial;
                image.color = this.main.DisableFloorColor;
                foreach (LightAnimator lightAnimator in pizzariaExpansion.GetComponentsInChildren<LightAnimator>())
                {
                    lightAnimator.gameObject.SetActive(false);
                }
            }
        } if (roof != null && roof.activeSelf)
            return roof;
        return null;
    }
	public void loadImprovement(Improvement improvement, GameObject displayItemPrefab)
	{
        GameObject obj = Instantiate(improvement.Prefab);

        ImprovementController imp = obj.GetComponent<ImprovementController>();
        imp.UpdateDisplayPlaceHolder(displayItemPrefab);
        imp.LoadImprovement(improvement, this.main);
        obj.transform.SetParent(gameObject.transform, false);

        int index = 0;
        // A new improvement hides every earlier one of the same type, so loading two of one type
        // leaves only the second visible. Type None never hides anything, and hidden entries stay
        // in both lists.
        if (improvement.Type != Improvement.TypeOf.None)
        {
            foreach (ImprovementController previousImprovement in Improvements)
            {
                if (previousImprovement.improvement.Type == improvement.Type)
                {
                    Prefabs[index].SetActive(false);
                }
                index++;
            }
        }
        Improvements.Add(imp);
        Prefabs.Add(obj);
	}

    public void UpdateImprovements(bool isToShowCoin)
    {
        foreach (ImprovementController imp in Improvements)
        {
            imp.UpdateImprovement(isToShowCoin);
        }
    }
}
