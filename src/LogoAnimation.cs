/*
 * Animates the loading logo: it slides in, shows a localized loading text and a bar set from
 * outside, then slides out. GetLoadingTime must run before AnimateIn, since it picks the text that
 * AnimateIn displays.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LogoAnimation : MonoBehaviour {
    public Vector3 StartPosition, OnScreenPosition , ExitPosition;
    public float MoveDurationIn = 1, MoveDurationOut = 1, SecondsPerLetter = 0.14F;
    public GameObject logo;
    public Text label;
    public Canvas LoadingCanvas;
    public Scrollbar LoadingBar;
    public ParticleSystem particle;
    public FloatRange LoadingTimeLimits;
    private string loadingText;

    public float LoadingBarValue
    {
        get
        {
            return LoadingBar.size;
        }
        set
        {
            // The value is written to the scrollbar's size, so the bar's filled length shows it.
            LoadingBar.size = value;
        }
    }

	// Use this for initialization
	void Awake () {
        this.logo.transform.localPosition = StartPosition;
        // The near-instant fade hides the logo until AnimateIn shows it.
        this.logo.GetComponent<Image>().DOFade(0,0.01F);

        this.LoadingCanvas.gameObject.SetActive(false);
        this.particle.gameObject.SetActive(false);
	}



    public float GetLoadingTime()
    {
        // Levels up to TotalLevelLoadingTexts use their own text. Later levels pick one at random
        // from 1 to the total; the upper bound of the integer Random.Range is exclusive, hence the
        // + 1.
        int index = PlayerDataManager.Instance.levelID <= GameController.Instance.Configuration.TotalLevelLoadingTexts ? PlayerDataManager.Instance.levelID : Random.Range(1, GameController.Instance.Configuration.TotalLevelLoadingTexts + 1);
        this.loadingText = LanguageManager.Get("LOADING_" + index);

        // The time grows with text length so it can be read. Example: 50 characters × 0.14 = 7 s
        // before it goes through LoadingTimeLimits.Clamp.
        return LoadingTimeLimits.Clamp(this.loadingText.Length * SecondsPerLetter);
    }

    public void AnimateIn(TweenCallback action)
    {
        LoadingCanvas.gameObject.SetActive(true);
        this.particle.gameObject.SetActive(true);
        this.label.text = this.loadingText;
        this.logo.GetComponent<Image>().DOFade(1, 0.01F);
        this.logo.transform.localPosition = StartPosition;
        this.logo.transform.DOLocalMove(OnScreenPosition, MoveDurationIn).SetEase(Ease.OutCubic).OnComplete(action);
    }

    public void AnimateOut(TweenCallback action)
    {
        this.logo.transform.DOLocalMove(ExitPosition, MoveDurationOut).SetEase(Ease.OutCubic).OnComplete(action);
        // The fade is delayed by the move duration, so the logo disappears only after it reaches
        // ExitPosition.
        this.logo.GetComponent<Image>().DOFade(0, 0.01F).SetDelay(MoveDurationOut);
    }
}
