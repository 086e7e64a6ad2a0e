/*
 * Per-oven component settings: how many pizzas cook at once, and cooking duration.
 */
using UnityEngine;

public class OvenConfiguration : MonoBehaviour
{
	public int PizzasSimultaneously = 1;
	public float DurationToCook = 3.0f;
}
