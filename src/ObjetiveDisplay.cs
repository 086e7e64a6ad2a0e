/*
 * Fills one objective row from an Objective and its completed flag, as built by MissionController
 * for each mission objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjetiveDisplay : MonoBehaviour {

    public Text label;
    public GameObject check;

    //Load Objetive called from Mission controller
    public void loadObjective(Objective obj, bool completed, bool scale = true)
    {
        // Completed rows keep the prefab's check mark and label colour; only incomplete rows hide
        // the check and fade the label.
        if (!completed)
        {
            check.SetActive(false);
            label.color = new Color(1f, 1f, 1f, .8f);
        }

        // The multiplier is applied to the current preferred height, so each freshly instantiated
        // row is scaled once.
        if (scale)
            GetComponent<LayoutElement>().preferredHeight *= obj.GetLayoutMultiplier(completed);
       
        label.text = obj.GetLabelText(PlayerDataManager.Instance.CheckObjectiveCompleted(obj, GameController.Instance.Configuration));
    }
}
