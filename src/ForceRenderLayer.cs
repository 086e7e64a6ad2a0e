/*
 * Component exposing a public Layer name and a private ParticleSystem field.
 */
using UnityEngine;

public class ForceRenderLayer : MonoBehaviour {
  public string Layer;
  private ParticleSystem particle;

  private void Start() {
  }

  private void Update() {
  }
}
