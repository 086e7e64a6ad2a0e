/*
 * Sends one inspector-assigned clip to the game controller's shared mixer.
 */
using UnityEngine;


public class SoundEffect : MonoBehaviour {

	public AudioClip audioClip;

	public void PlaySound(){
		GameController.Instance.Mixer.PlaySoundFx(audioClip);
	}
}
