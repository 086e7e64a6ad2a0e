/*
 * Holds a scene's music loops and silence settings and hands itself to the game's mixer when the
 * scene starts.
 */
using UnityEngine;

public class MusicTracksConfiguration : MonoBehaviour 
{
	public AudioClip[] Loops;
	public bool ForceToPlayAwake;
	public int SilenceMin = 2;
	public int SilenceMax = 6;
	public bool random = true;


	// Use this for initialization
	void Start ()
	{
		GameController.Instance.Mixer.SetConfiguration(this);
	}
}
