/*
 * Flashes one feedback message from a list: AnimateMessage shows only the chosen entry, scales the
 * group up from zero and fades it in and out, and EndAnimateMessage stops both tweens and hides
 * it. Game pause and end pause a running fade and hide the group; resume plays it on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class FeedBackMessageController : MonoBehaviour {

	public List<GameObject> MessageTexts;
	public CanvasGroup canvas;
	public bool IsActive = true;
	private Tweener tween;
	private Tweener tweenScale;

	void Awake() {
		this.canvas = this.GetComponent<CanvasGroup>();
	}

	void Start(){
		GamePlayController.Instance.onGameEnd += this.SelfDeactivate;
		GamePlayController.Instance.onGamePause += this.SelfDeactivate;
		GamePlayController.Instance.onGameResume += this.SelfActivate;
		this.canvas.alpha = 0f;
	}

	private void SelfDeactivate(){
		this.IsActive = false;
		if (this.tween != null){
			if (this.tween.IsPlaying()) {
				this.tween.Pause();
				this.canvas.alpha = 0f;
			}
		}
	}

	private void SelfHide(){
		this.canvas.DOFade(0f,1f).SetDelay(.4f).OnComplete(this.SelfDeactivate);
	}

	private void SelfActivate(){
		this.IsActive = true;
		if (this.tween != null){
			this.tween.Play();
		}
	}

	public void AnimateMessage(int index){
		foreach (var message in this.MessageTexts){
			message.SetActive(false);
		}

		// A negative index just hides every message.
		if (index < 0){
			return;
		}
			
		this.MessageTexts[index].SetActive(true);

		this.canvas.alpha = 0f;
		this.canvas.transform.localScale = Vector3.zero;

		// Killing the earlier tweens lets a new message restart cleanly instead of running against
		// the old ones.
		if (this.tweenScale != null){
			this.tweenScale.Kill(false);
			this.tweenScale = null;
		}
		this.tweenScale = this.canvas.transform.DOScale(Vector3.one, 0.5f);

		if (this.tween != null){
			this.tween.Kill(false);
			this.tween = null;
		} 

		// Four 0.5 s yoyo loops go from 0 to 1, back to 0, up to 1 and back to 0, so the message
		// blinks twice over 2 s and ends invisible.
		this.tween = this.canvas.DOFade(1,0.5f).SetLoops(4, LoopType.Yoyo).OnComplete(this.EndAnimateMessage);
	}

	public void EndAnimateMessage (){
		if(this.tween != null){
			this.tween.Kill(false);
			this.tween = null;
			this.canvas.alpha = 0f;
		}
		if (this.tweenScale != null){
			this.tweenScale.Kill(false);
			this.tweenScale = null;
		}
	}
}
