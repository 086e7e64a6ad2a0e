/*
 * Shows an integer in the attached Text, formatted through LanguageManager with Mask, and starts
 * from InitialValue in Awake. TweenTo animates the value to a new number with DOTween, calling
 * setScore on every step, and plays the attached sound while it counts.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class Counter : MonoBehaviour {
	
	public string Mask;
	public int InitialValue = 0;
	private int score = 0;
    private int target = 0;
	
	private Text textComp;
    
    private AudioSource audiosource;
    private float soundStopTime = 0;
    
	void Awake(){
		
		textComp = GetComponent<Text>();
        audiosource = GetComponent<AudioSource>();
		setScore(InitialValue);
	
	}
	
	
	public void setScore (int newScore) {
		
		score = newScore;
        
        textComp.text = LanguageManager.Format(Mask, score);
		
	}
    
    public Tweener TweenTo(int value, float time) {
        
        // Sound plays only when the value will change and the object is active.
        if( audiosource!=null && value != score && gameObject.activeSelf ){
            soundStopTime = Time.time + time;
            audiosource.volume = 1.0f;
            audiosource.Play();
        }
        
        return DOTween.To(() => score, setScore, value, time ).OnComplete( CompleteTween );
    }
    
    void CompleteTween() {
        // Fades the sound only if this tween ends within 0.1 s of the latest sound-starting
        // TweenTo's stop time, so an older tween finishing does not cut off a newer one's sound.
        if( audiosource != null && (soundStopTime - Time.time) <= 0.1f )
            audiosource.DOFade(0, 0.05f);
    }
}
