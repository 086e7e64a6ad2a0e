/*
 * Sends the player back to the main menu scene, with the loading screen flag set.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameController : MonoBehaviour {
	 
	// Use this for initialization
	void Awake () {
	}

	public void GotoMain(){
	
		InterfaceControllerManager.Instance.loadScene ("MainMenu", true);
	}
}
