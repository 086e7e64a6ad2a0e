/*
 * Drags the chosen ingredient under the first touch and drops it on release: SetIngredient arms
 * it, Update keeps it on the camera ray at distanceFromTheCamera, and Release adds the ingredient
 * to the pizza on a fast flick or on a slow drop over a collider tagged Pizza, then sends it off
 * screen and disarms.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemControl : MonoBehaviour {

	public PizzaController pizzaController;
	public Vector3 OffScreenPosition;
	public Ingredient ingredient { get; private set; }
	private Image image;

	private Ray ray;
	private Vector3 touchPosition;
	private bool isTouchDown = false;
	private bool isActive;
	private bool isInitialPositionSet = false;
	private Vector3 initialPosition;
	private float dragTime = 0f;
	private Vector2 touchWorldPosition;
	private Collider2D touchCollider2D;

	private float speed;
	private const float speedTheshold = 50f;
	public float distanceFromTheCamera = 1f;

	private void Start () {
		transform.position = OffScreenPosition;
		image = GetComponent<Image>();
		this.isActive = false;
		this.isInitialPositionSet = false;
	}

	private void Update () {
		if (!this.isActive){
			return;
		}

		this.isTouchDown = Input.touchCount > 0;
		if (this.isTouchDown){
			touchPosition = Input.GetTouch(0).position;
		}

		if (!this.isTouchDown) {
			this.Release();
		}
		else {
		
			ray = Camera.main.ScreenPointToRay(this.touchPosition);
			transform.position = ray.GetPoint(this.distanceFromTheCamera);

			this.dragTime += Time.deltaTime;

			// The first touched frame records the start point and restarts dragTime for the speed
			// check.
			if (!this.isInitialPositionSet){
				this.isInitialPositionSet = true;
				this.initialPosition = transform.position;
				this.dragTime = 0f;
			}
		}
	}

	private void Release(){

		// Zero elapsed time means no drag happened, and dividing by it would give an infinite
		// speed; such a release counts as a slow drop.
		speed = 0f;
		if (this.dragTime > 0f){
			// Average speed in world units per second; 5 units in 0.08 s gives 62.5, which reaches
			// the 50 threshold.
			speed = Vector3.Distance(transform.position, this.initialPosition)/this.dragTime;
		}
		Debug.Log("Speed:" + speed);
		if (speed >= speedTheshold) {
			pizzaController.AddIngredient(ingredient);
		}
		else {
			// touchPosition still holds the last touched point; its z sets the depth for
			// ScreenToWorldPoint.
			this.touchPosition.z = distanceFromTheCamera + 10f;
			this.touchWorldPosition = Camera.main.ScreenToWorldPoint(touchPosition);
			touchCollider2D = Physics2D.OverlapPoint(this.touchWorldPosition);
			if (touchCollider2D != null) {
				if (touchCollider2D.tag == "Pizza"){
					pizzaController.AddIngredient(ingredient);
				}
			}
		}

		transform.position = OffScreenPosition;
		this.isInitialPositionSet = false;
		this.isActive = false;
	}

	public void SetIngredient(Ingredient currentIngredient){
		this.ingredient = currentIngredient;
		image.sprite = currentIngredient.MenuIcon;
		this.isActive = true;
	}
}
