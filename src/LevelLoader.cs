/*
 * Runs scene transitions and persists across loads. loadLevel starts the asynchronous load and
 * fades out. When the fade-out ends, it shows either the loading wheel or the logo animation.
 * After the new scene loads, it fades back in, either right away or once the logo's minimum
 * loading time has passed. The fade-in callback clears InterfaceControllerManager.isLoading and
 * hides the transition object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

//controi a tela de carregamento das fases
public class LevelLoader : MonoBehaviour {
    
    private string _sceneName;
    private Fading _transition;
    private LogoAnimation logoAnimation;

    /// <summary>
    /// Creates the transition on first use. Each access reactivates it and rebinds its canvas to
    /// the current Camera.main, since the camera changes with every scene.
    /// </summary>
    private Fading Transition
    {
        get
        {
            if (_transition == null)
                InitializeTransition();
            
            this.OBJTransition.SetActive(true);

            Canvas canvas = this.OBJTransition.GetComponent<Canvas>();

            canvas.worldCamera = Camera.main;

            return _transition;
        }
    }

    AsyncOperation loadingAsync;
    private bool isLogoAnimationLoading;
    /// <summary>
    /// Seconds left before the logo may leave; Update counts it down, and it can go below zero.
    /// </summary>
    private float asyncLoadingCounter = 0;
    public Action BeforeFadeIn;

    private float asyncLoadingDuration = 4f;
    

    // Use this for initialization
    void Awake() {
        DontDestroyOnLoad(this.gameObject);
        // The subscription outlives scenes along with this object, so OnLevelWasLoadedEvent runs
        // after every load.
        SceneManager.sceneLoaded += this.OnLevelWasLoadedEvent;
    }

    void Start()
    {
        InitializeTransition();

        Canvas canvas = this.OBJTransition.GetComponent<Canvas>();

        canvas.worldCamera = Camera.main;
    }

    GameObject OBJTransition;
    GameObject OBJLoadingWheel;
    bool isToShowLoadingWheel = false;

    private void InitializeTransition()
    {
        // The transition prefab is loaded from Resources, and its second child is used as the
        // loading wheel.
        OBJTransition = Instantiate(Resources.Load("Transition")) as GameObject;
        this.OBJLoadingWheel =OBJTransition.transform.GetChild(1).gameObject;
        this.OBJLoadingWheel.SetActive(false);
        DontDestroyOnLoad(OBJTransition);
        _transition = OBJTransition.GetComponentInChildren<Fading>();
        _transition.OnFadeIn += this.OnCompleteFadeIn;
        _transition.OnFadeOut += this.OnCompleteFadeOut;
    }

    void Update()
    {
        if (isLogoAnimationLoading)
        {
            // The logo leaves only when both the countdown has run out and the scene has finished
            // loading.
            if (asyncLoadingCounter < 0 && loadingAsync.isDone)
            {
                logoAnimation.AnimateOut(CompleteFadeInAndDestroyLogo);
                isLogoAnimationLoading = false;
            }

            // The bar is the average of load progress and elapsed time. Example: duration 4, move
            // in 1, move out 1 gives a counter of 2, so time alone gives 0.5; with progress 0.9
            // the bar is 0.7.
            logoAnimation.LoadingBarValue = (loadingAsync.progress + Mathf.Clamp01((asyncLoadingDuration - asyncLoadingCounter) / asyncLoadingDuration)) / 2F;
            asyncLoadingCounter -= Time.deltaTime;
        }
    }

    public void loadLevel(string level,bool showLoadingWheel)
    {
        _sceneName = level;
        loadingAsync = SceneManager.LoadSceneAsync(_sceneName);
        this.isToShowLoadingWheel = showLoadingWheel;

        if(logoAnimation != null)
        {
            isLogoAnimationLoading = true;
            // GetLoadingTime also picks the logo's text, so it has to run here, before the
            // fade-out leads to AnimateIn. The time spent moving in and out is taken off the
            // countdown.
            asyncLoadingDuration = logoAnimation.GetLoadingTime();
            asyncLoadingCounter = asyncLoadingDuration - logoAnimation.MoveDurationIn - logoAnimation.MoveDurationOut;
        }
       
        this.Transition.FadeOut();

    }

    private void OnCompleteFadeOut()
    {
        if (this.logoAnimation == null)
        {
            if (this.isToShowLoadingWheel)
                this.OBJLoadingWheel.SetActive(true);

        }
        else
            logoAnimation.AnimateIn(OnCompleteLogoAnimation);
    }

    private void OnCompleteLogoAnimation()
    {

    }

    /// <summary>
    /// With a logo, the fade-in is held back and Update's AnimateOut triggers it instead.
    /// </summary>
    private void OnLevelWasLoadedEvent(Scene scene, LoadSceneMode sceneMode)
    {

        if (this.OBJTransition == null)
            return;


        Canvas canvas = this.OBJTransition.GetComponent<Canvas>();

        canvas.worldCamera = Camera.main;

        if (this.logoAnimation == null)
        {
            CallBeforeFadeIn();
            this.OBJLoadingWheel.SetActive(false);
            this.Transition.FadeIn();
        }
    }

    /// <summary>
    /// Runs when the logo has finished moving out. It fades in and destroys the logo, so the next
    /// load without a logo takes the plain fade path.
    /// </summary>
    private void CompleteFadeInAndDestroyLogo()
    {
        CallBeforeFadeIn();
        this.OBJTransition.SetActive(true);
        this.Transition.FadeIn();
        Destroy(logoAnimation.gameObject);
        this.logoAnimation = null;
    }

    private void CallBeforeFadeIn()
    {
        if (BeforeFadeIn != null)
            this.BeforeFadeIn();
    }

    private void OnCompleteFadeIn()
    {
        InterfaceControllerManager.Instance.isLoading = false;
        this.OBJTransition.SetActive(false);
    }

    /// <summary>
    /// The logo persists so it stays on screen while scenes change.
    /// </summary>
    public void AnimateLogo(LogoAnimation logo)
    {
        this.logoAnimation = logo;
        DontDestroyOnLoad(logo.gameObject);
    }
}
