/*
 * Two button handlers for this pop-up: one loads the StartMenu scene and the other destroys the
 * pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class popupUnlockPizzaRush : MonoBehaviour {

	public popupUnlockPizzaRush ()
	{
	}

	public void BackToMainMenu ()
	{
		InterfaceControllerManager.Instance.loadScene ("StartMenu", true);
	}

	public void Close ()
	{
		Destroy(this.gameObject);
	}
}
