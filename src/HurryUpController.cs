/*
 * Shows a looping hurry-up animation with its music when either a timer or a queue asks for it.
 * Each source has its own flag so repeated requests are ignored, and the isPlaying guard keeps
 * Play and Stop from running twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class HurryUpController : MonoBehaviour {

	private Animator animator;
	public AudioClip HurryUpMusic;
	private Image image;
	private bool isPlaying;
	private bool queueCall;
	private bool timeCall;

	void Awake () {
		animator = GetComponent<Animator> ();
		image = GetComponent<Image> ();

		image.enabled = false;
		isPlaying = false;
	}

	public void NotifyPlayByTimer() {
		if (!timeCall) {
			timeCall = true;
			Play ();
		}
	}

	/// <summary>
	/// A timer stop ends the alert even while the queue still wants it.
	/// </summary>
	public void NotifyStopByTimer() {
		timeCall = false;
		Stop ();
	}

	public void NotifyPlayByQueue() {
		if (!queueCall) {
			queueCall = true;
			Play ();
		}
	}

	public void NotifyStopByQueue() {
		if (queueCall) {
			queueCall = false;
			// A queue stop leaves the alert running while the timer request is still set.
			if (!timeCall) {
				Stop ();
			}
		}
	}

	private void Stop() {
		if (isPlaying) {
			animator.StopPlayback ();
			GameController.Instance.Mixer.StopCurrentMusic();
			image.enabled = false;
			isPlaying = false;
		}
	}

	private void Play() {
		if (!isPlaying) {
			image.enabled = true;
			animator.Play ("HurryUp");
			GameController.Instance.Mixer.PlayMusic(HurryUpMusic);
			isPlaying = true;
		}
	}

}
