/*
 * Plays one clip picked uniformly from Sounds through the assigned AudioSource.
 */
using UnityEngine;
using System;

[Serializable]
public class RandomSound
{
    public AudioClip[] Sounds;

    public AudioSource Source;

    public void PlaySound()
    {
        Source.clip = Sounds[UnityEngine.Random.Range(0, Sounds.Length)];
        Source.Play();
    }
}
