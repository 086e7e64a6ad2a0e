/*
 * Fades the attached Image to opaque with FadeOut and back to transparent with FadeIn, through a
 * four-state machine that starts idle, and raises OnFadeOut or OnFadeIn as each tween ends. A
 * FadeIn requested during the fade-out is queued: the state becomes fadingIn, and CallOnFadeOut
 * starts the fade-in once the image is opaque.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Fading : MonoBehaviour {
    public enum FadeState{idle, fadingOut, onScreen, fadingIn};
    
    public System.Action OnFadeIn;
    public System.Action OnFadeOut;
	
	public float FadeInDuration = 0.8f;
	public float FadeOutDuration = 2.0f;
    
    private FadeState State;
	private Image image;
	
    
	void Awake () {
		
		image = GetComponent<Image>();
        State = FadeState.idle;
			
	}
	
	void FadeOutImage() {
        
        image.DOFade(1, FadeOutDuration).OnComplete( CallOnFadeOut );
		
	}

	void FadeInImage () {
		
	    image.DOFade(0, FadeInDuration).OnComplete( CallOnFadeIn );
		
	}
	
	public void FadeOut() {
		
        // A FadeOut is ignored unless idle, so calls made mid-fade or while covered do nothing.
        if(State == FadeState.idle) {
            State = FadeState.fadingOut;
		    FadeOutImage();
        }
        
	}
	
    void CallOnFadeOut() {
        if(State == FadeState.fadingIn) {
            FadeInImage();
        } else { 
            State = FadeState.onScreen;
        }
        
        if(OnFadeOut != null) {
            OnFadeOut();
        }
    }
    
    
	public void FadeIn () {
	    if(State == FadeState.onScreen)
        {
            State = FadeState.fadingIn;
            FadeInImage();
            
        }else if(State == FadeState.fadingOut) {
            State = FadeState.fadingIn;
        }
	}
    
    
    void CallOnFadeIn() {
        State = FadeState.idle;
		
        if(OnFadeIn != null) {
            OnFadeIn();
        }
    }
    
}
