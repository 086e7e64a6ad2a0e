using UnityEngine;
using System;

[System.Serializable]
public class ItemStore
{
    public enum TypeOf{
		Coin,
		Video
	}

    public string ID;
    public int Amount;
    /// <summary>
    /// Price is a float here, unlike the int prices of Ingredient and Improvement.
    /// </summary>
    public float Price;
    public Sprite Icon;
    public TypeOf Type;
    public string IDConsumable; // salvar na hora da compra, o ID do ITEM que será gerado.    
}
