/*
 * A menu button for one ingredient: SetIngredient fills it and decides from the level or player
 * lists whether it can be used, and SelectIngredient hands a usable ingredient to the shared
 * ItemControl to be dragged. Game pause and end block taps through isEnabled; resume allows them
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class IngredientSlot : MonoBehaviour {

	public bool IsActive = true;

	public ItemControl Item;
	private Image image;
	private CanvasGroup canvas;
	public GameObject locked;
	public AudioSource AudioSourceRef;

	public string InitialIngredientName = string.Empty;

	/// <summary>
	/// False until SetIngredient or a game resume, so a slot filled only through
	/// InitialIngredientName ignores taps before then.
	/// </summary>
	private bool isEnabled = false;

	private Ingredient currentIngredient;

	public Ingredient CurrentIngredient {
		get {
			// Prepara o ingrediente corrente com o nome do ingrediente setado no iniciador
			if (this.currentIngredient == null && this.InitialIngredientName != string.Empty) {
				// Looked up lazily on first read; after ClearIngredient the next read looks it up
				// again.
				this.currentIngredient = GameController.Instance.Configuration.Pizzas.FindIngredient(InitialIngredientName);
			}
			return this.currentIngredient;
		}
	}

	void Awake() {
		this.image = this.GetComponent<Image>();
		this.canvas = this.GetComponent<CanvasGroup>();
	}

	private void Start(){
		GamePlayController.Instance.onGameEnd += this.SelfDeactivate;
		GamePlayController.Instance.onGamePause += this.SelfDeactivate;
		GamePlayController.Instance.onGameResume += this.SelfActivate;
	}

	private void SelfDeactivate(){
		this.isEnabled = false;
	}

	private void SelfActivate(){
		this.isEnabled = true;
	}

	public void SetIngredient(Ingredient ingredient){
		this.isEnabled = true;
		this.currentIngredient = ingredient;
		image.sprite = currentIngredient.MenuIcon;
		gameObject.SetActive(true);

		// Se definimos uma lista de ingredientes (usado no level 4) e esse ingrediente está na lista, é usável
		if (GamePlayController.Instance.CustomIngredientsListAvaiable.Count > 0) {
			if (GamePlayController.Instance.CustomIngredientsListAvaiable.Contains(ingredient.Name)) {
				IsActive = true;
				canvas.alpha = 1f;
				if (locked != null) locked.SetActive(false);
			}
			else {
				IsActive = false;
				canvas.alpha = .4f;
				if (locked != null) locked.SetActive(true);
			}
		}
		else {
		
			if (PlayerDataManager.Instance.AvailableIngredientsName.Contains(ingredient.Name)){
				IsActive = true;
				canvas.alpha = 1f;
				if (locked != null) locked.SetActive(false);
			}
			else {
				IsActive = false;
				canvas.alpha = .4f;
				if (locked != null) locked.SetActive(true);
			}
		}
	}

	public void SetLight(Material m){
		Image image = GetComponent<Image>();
		image.material = m;
		Sprite sprite = image.sprite;
		// Normalises the sprite's rect within its texture for the material's _Rect; a 64 to 128 by
		// 0 to 64 rect in a 256 by 256 texture gives (0.25, 0, 0.5, 0.25).
		Vector4 vector = new Vector4(
			sprite.textureRect.min.x / sprite.texture.width,
			sprite.textureRect.min.y / sprite.texture.height,
			sprite.textureRect.max.x / sprite.texture.width,
			sprite.textureRect.max.y / sprite.texture.height
		);
		image.material.SetVector ("_Rect",vector);
	}

	public void UnSetLight(){
		if(GetComponent<Image>().material!=null)
			GetComponent<Image>().material = null;
	}

	public void ClearIngredient(){
		currentIngredient = null;
		gameObject.SetActive(false);
	}

	public void SelectIngredient(){
		// Locked, paused or empty slots do nothing.
		if (!this.IsActive || !isEnabled || this.CurrentIngredient == null){
			return;
		}
		AudioSourceRef.Play();
		this.Item.SetIngredient(CurrentIngredient);
	}

}
