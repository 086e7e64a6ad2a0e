/*
 * Mirrors selection state onto a GameObject: shown when selected, hidden otherwise.
 */
using UnityEngine;

public class EnableObjectOnSelection : MonoBehaviour {

    public GameObject ObjectToBeEnabled;

    private void OnSelectionEvent(bool selected)
    {
        ObjectToBeEnabled.SetActive(selected);
    }
}
