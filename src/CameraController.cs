/*
 * Stretches the x position, x scale and main-texture x tiling of listed objects so a layout built
 * for originalAspect fills the camera's real aspect. Refresh multiplies by aspect/currentAspect
 * and then stores the aspect, so each call applies only the change since the last; Start seeds
 * currentAspect with the design aspect and calls it once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {

  public List<Transform> affectedPositions;
  public List<Transform> affectedScales;
  public List<Renderer> affectedRenderers;
  private float currentAspect;

  public float originalAspect = 1.5f;


  // Use this for initialization
  void Start () {
    currentAspect = originalAspect;
    Refresh();
  }

  void Refresh () {
    foreach (Transform transform in affectedPositions)
    {
      Vector3 localPosition = transform.localPosition;
      // Example: design 1.5 on a 16:9 camera (about 1.778) gives a factor of about 1.185, moving x
      // = 100 to about 118.5.
      localPosition.x = localPosition.x * GetComponent<Camera>().aspect/currentAspect;
      transform.localPosition = localPosition;
    }

   foreach (Transform transform in affectedScales)
    {
      Vector3 localScale = transform.localScale;
      localScale.x = localScale.x * GetComponent<Camera>().aspect/currentAspect;
      transform.localScale = localScale;
    }

   foreach (Renderer renderer in affectedRenderers)
    {
      Vector2 textureScale = renderer.material.GetTextureScale("_MainTex");
      textureScale.x = textureScale.x * GetComponent<Camera>().aspect/currentAspect;
      renderer.material.SetTextureScale("_MainTex", textureScale);
    }

    currentAspect = GetComponent<Camera>().aspect;

  }	


  void Update () {
  }

  void OnDrawGizmos () {
    // The gizmos sit midway between the near and far clip planes; red marks the design width,
    // green two-thirds of it, both 2 × orthographicSize tall.
    Vector3 center = GetComponent<Camera>().transform.position + GetComponent<Camera>().transform.forward*((GetComponent<Camera>().farClipPlane - GetComponent<Camera>().nearClipPlane)/2 + GetComponent<Camera>().nearClipPlane);

    Gizmos.color = Color.red;
    Gizmos.DrawWireCube(center, new Vector3(originalAspect, 1, 1)*GetComponent<Camera>().orthographicSize*2);
    
    Gizmos.color = Color.green;
    Gizmos.DrawWireCube(center, new Vector3(originalAspect*2/3, 1, 1)*GetComponent<Camera>().orthographicSize*2);
  }

}
