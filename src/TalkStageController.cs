/*
 * Plays one dialogue stage of a cutscene. Init, called by the CutSceneController, runs an intro
 * sequence. The intro panel slides to half the width, pauses, slides to minus half, and pauses
 * again. The skip button then fades in, the stage appears while the intro fades out, and the first
 * balloon starts talking. SkipTalk and CallNextTalk step through the balloons in list order, and
 * after the last one control returns to the controller, either to its initial scene or to the
 * level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class TalkStageController : MonoBehaviour, IPointerClickHandler {

    public GameObject intro;
    public GameObject stage;
    public List<Baloon> baloons;
    public AudioClip music;

    public Button skipButton;
    public bool isFirstCutScene = false;

    private int current;
    private RectTransform rectTransform;
    private CutSceneController main;
    private AudioSource audiosource;
    private int tap;

    // Use this for initialization
    void Awake () {
        // Hidden until Init, which reactivates it before animating.
        gameObject.SetActive(false);
        this.rectTransform = GetComponent<RectTransform>();
        this.audiosource = GetComponent<AudioSource>();
        skipButton.gameObject.SetActive(false);
    }

    public void Init(CutSceneController controller) {
        this.main = controller;
        this.AnimateIntro();
    }

    private void AnimateIntro() {
        stage.SetActive(false);
        gameObject.SetActive(true);
        skipButton.gameObject.SetActive(true);

        Sequence showAnim = DOTween.Sequence();

        showAnim
        .Append(
            intro.GetComponent<RectTransform>().DOLocalMoveX(this.rectTransform.rect.width / 2, 0.5f, false)
            .SetEase(Ease.OutExpo)
        )
        .AppendInterval(0.5f)
        .Append(
            intro.GetComponent<RectTransform>().DOLocalMoveX(-(this.rectTransform.rect.width / 2), 0.5f, false)
            .SetEase(Ease.InExpo)
        )
        .AppendInterval(0.5f)

        .Append(
            skipButton.GetComponent<CanvasGroup>().DOFade(0, 0.5f).From()
            .SetEase(Ease.InExpo)
        )
        .AppendCallback(AnimateStage);
    }

    private void StartTalking () {
        // With no balloons nothing talks, but the mixer is still switched to cutscene mode.
        if (this.baloons.Count > 0) {
            this.current = 0;
            this.baloons[current].Talk(this);
            audiosource.Play();
        }
        GameController.Instance.Mixer.ChangeCutscene(true);
    }

    private void AnimateStage()
    {
        stage.SetActive(true);
        intro.GetComponent<CanvasGroup>().DOFade(0, 1)
            .SetEase(Ease.OutExpo)
            .OnComplete(StartTalking);
    }

    public void OnPointerClick(PointerEventData eventData) {
    }

    /// <summary>
    /// A tap first completes a balloon that is still writing its text; only a tap on a completed
    /// balloon moves on.
    /// </summary>
    public void SkipTalk() {
        if (this.baloons[current].isCompleted) {
            CallNextTalk();
        } else {
            this.baloons[current].FillTalk();
        }
        Invoke("AllowTrigger", 0.5f);
    }

    private void AllowTrigger()
    {
    }

    public void CallNextTalk() {
        this.baloons[current].UnsetMain();
        current++;
        if (current < this.baloons.Count) {
            // The previous balloon is hidden only once a next one exists.
            this.baloons[current-1].Hide();
            this.baloons[current].Talk(this);
            audiosource.Play();
        } else {
            if (isFirstCutScene)
                main.InitialScene();
            else
                main.PlayLevel();
        }
    }
}
