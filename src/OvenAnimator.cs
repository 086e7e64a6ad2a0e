/*
 * Plays oven animations on every listed Animator and switches a LightAnimator between its starting
 * intensity range and a higher one.
 */
using UnityEngine;

public class OvenAnimator : MonoBehaviour {

    public bool AnimateBurn;
    public Animator[] Animators;

    public LightAnimator light;
    private float LowLightMinVal;
    private float LowLightMaxVal;
    public float HighLightMinVal = 0.8f;
    public float HighLightMaxVal = 1.0f;

	
    void Start()
    {
        // The light's range at startup becomes the low setting that SetLowLighting restores later.
        LowLightMinVal = light.MinVal;
        LowLightMaxVal = light.MaxVal;
    }

	public void PlayNormalState() {
        PlayInAnimators("OvenAnimation");
	}

    private void PlayInAnimators(string animationName) {
        foreach (Animator anim in Animators) {
            anim.Play(animationName);
        }
    }

    public void SetHighLighting() {
        light.MinVal = HighLightMinVal;
        light.MaxVal = HighLightMaxVal;
        light.UpdateLightValues();
    }

    public void SetLowLighting() {
        light.MinVal = LowLightMinVal;
        light.MaxVal = LowLightMaxVal;
    }

    public void PlayBurnState() {
        // The burn animation plays only when AnimateBurn is set; otherwise the call does nothing.
        if (AnimateBurn) {
            PlayInAnimators("OvenAnimationBurn");
        }
    }
}
