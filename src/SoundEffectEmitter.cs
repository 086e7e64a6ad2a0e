/*
 * Plays a randomly chosen clip from one of five inspector-filled arrays in response to game
 * events, using this object's AudioSource. Each event handler picks its array and delegates to
 * PlayRandomSound, which silently does nothing for a null or empty array.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;


public class SoundEffectEmitter : MonoBehaviour {


	public AudioClip[] OnSelectionSound;
	public AudioClip[] OnActionPerformedSound;
	public AudioClip[] OnWorkCompletedSound;
	public AudioClip[] OnWorkNotCompletedSound;
	public AudioClip[] OnLevelUpCompletedSound;


	void OnSelectionEvent (bool selected)
	{
		// Only a selection plays a sound; a deselection is silent.
		if (selected)
		PlayRandomSound(OnSelectionSound);
	}
	
	void OnSpawnToGame (){
		PlayRandomSound(OnSelectionSound);
	}

	void OnWorkNotCompletedEvent(){
		PlayRandomSound (OnWorkNotCompletedSound);

	}

	
	void OnActionPerformedEvent (string actionReceiverTag)
	{
		PlayRandomSound (OnActionPerformedSound);
		
	}
	
	void OnLevelUpCompletedEvent ()
	{
		PlayRandomSound (OnLevelUpCompletedSound);
		
	}
	
	
	void OnWorkCompletedEvent ()
	{
		PlayRandomSound (OnWorkCompletedSound);
	
	}
	
	
	void PlayRandomSound (AudioClip[] soundArray)
	{
		if (soundArray == null || soundArray.Length == 0)
			return;

		// The integer Range excludes its upper bound, so a three-clip array yields index 0, 1 or
		// 2.
		int pos = UnityEngine.Random.Range (0, soundArray.Length);
		
		// Stopping first cuts off any clip still playing.
		if (this.GetComponent<AudioSource>().isPlaying)
			this.GetComponent<AudioSource>().Stop();
			
		this.GetComponent<AudioSource>().clip = soundArray [pos];
		this.GetComponent<AudioSource>().Play ();
    }
	
}
