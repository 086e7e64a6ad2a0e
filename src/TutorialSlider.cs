/*
 * Pages through a list of tutorial slides, showing only the current one and fading it in.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class TutorialSlider : MonoBehaviour {

    public List<CanvasGroup> slides;
    private int current;
    private CanvasGroup slide;
    public AudioSource ClickSound;
    // Use this for initialization
    void Awake () {
        this.current = 0;
    }

    public void NextSlide () {

        // At either end the index stays put and no sound plays; an empty list never moves.
        if (this.current < this.slides.Count - 1) {
            current++;
            this.LoadSlide();
        }
    }

    public void BackSlide () {

        if (this.current > 0) {
            current--;
            this.LoadSlide();
        }
    }

    /// <summary>
    /// Awake only resets the index, so nothing is shown until this runs.
    /// </summary>
    public void LoadSlide () {

        this.desactiveAll();
        ClickSound.Play();

        this.slide = this.slides[this.current];
        this.slide.gameObject.SetActive(true);
        this.slide.alpha = 0f;
        this.slide.DOFade(1, 0.5f);
    }

    void desactiveAll () {

        foreach (CanvasGroup node in this.slides){
            node.gameObject.SetActive(false);
        }

    }
}
