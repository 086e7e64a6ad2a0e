/*
 * A UI image that trails the mouse during a power-up drag: Show places it, gives it the item's
 * icon and activates it, and Update then follows the pointer until Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragCursor : MonoBehaviour {

	public windowPowerUp window;
	public void Start(){
		this.Hide();
	}
	
	public void Update () {
		if (gameObject.activeSelf) {
			SetPosition(Input.mousePosition);
		}
	}

	public void Show(PowerUp item,Vector2 Position){
		SetPosition(Position);	
		GetComponent<Image>().sprite = item.Icon;
		gameObject.SetActive(true);	
	}

	public void Hide(){
		gameObject.SetActive(false);	
	}

	public void SetPosition(Vector2 position){
		transform.position = position;
	}


	public void OnDisable(){
		Hide();
	}

}
