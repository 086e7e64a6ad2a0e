/*
 * Colours a mesh with a two-colour gradient, reapplied whenever the component wakes or is enabled.
 */
using UnityEngine;

public class GradientShader : MonoBehaviour
{
	public Color startColor;
	public Color endColor;

	void Awake ()
	{
		UpdateColors ();
	}

	void OnEnable ()
	{
		UpdateColors ();
	}

	public void UpdateColors ()
	{
		Mesh mesh = GetComponent<MeshFilter> ().mesh;
		Color[] colors = new Color[mesh.vertices.Length];

		// Expects at least four vertices, alternating start and end colours; any extra vertices
		// keep the default colour.
		colors[0] = startColor;
		colors[1] = endColor;
		colors[2] = startColor;
		colors[3] = endColor;

		mesh.colors = colors;
	}
}
