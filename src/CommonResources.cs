/*
 * Serializable container grouping shared assets; it holds one material reference.
 */
using UnityEngine;

[System.Serializable]
public class CommonResources 
{
    public Material SpriteLightMaterial;
}
