/*
 * Runs one on-screen cockroach that wanders, may steal an ingredient or carry a power-up gift, and
 * is killed by the player. Init sets speed, bounds and parent, then Update drives a timed cycle:
 * while time is positive it moves towards target and shows a still sprite on arrival; when time
 * runs out it picks a new random target, or, if it holds a stolen item, hides for 10 to 20
 * seconds. GetIngredient and GoToInitPosition send it running back to its spawn point when it is
 * over the parent's collider area. KillCockRoach reports the kill, then fades and destroys the
 * object; pause and resume events toggle IsActive.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CockRoach : MonoBehaviour {

    public enum FacingDirection
    {
        UP = 270,
        DOWN = 90,
        LEFT = 180,
        RIGHT = 0
    }

    private float minX;
    private float minY;
    /// <summary>
    /// Overwritten by Init; with minX and minY left at zero, random targets fall within 0..limit on
    /// each axis in local space.
    /// </summary>
    private float maxX = 1500f;
    private float maxY = 670f;

    public bool IsActive = true;

    private bool isEmpty = true;
    private float time;
    public float moveSpeed;
    private bool GotTargetPosition;
    private Vector3 target;
    public GameObject icon;
    public GameObject touchIcon;
	private Vector3 startPosition;
	private bool isAnimating;
	public Sprite UP;
	public Sprite LEFT;
	public Sprite RIGHT;
	public Sprite DOWN;
	public Sprite UPLEFT;
	public Sprite UPRIGHT;
	public Sprite DOWNLEFT;
	public Sprite DOWNRIGHT;
	public Sprite STOPSPRITE;
    private bool HasGift;
    private Image spriteRenderer;
    private Animator animator;
    private RectTransform rect;
    private float defaultSpeed;
    private CockRoachController _parent;
    private PowerUp gift;
    public AudioClip GiftSound;
    public AudioClip KillSound;
    private SoundEffect soundeffect;

    public GameObject GiftIcon;
    public AudioSource RunSoundEffect;
    public AudioSource InSoundEffect;
    public AudioSource WalkSoundEffect;
    public GameObject Watchout;

    private bool CanStole;
    private bool wasKilled;


    void Awake()
    {
        icon.SetActive(false);
        GiftIcon.SetActive(false);
        Watchout.SetActive(false);
        rect = GetComponent<RectTransform>();
        spriteRenderer = GetComponent<Image>();
		animator = GetComponent<Animator> ();
		spriteRenderer.sprite = DOWNRIGHT;
        soundeffect = GetComponent<SoundEffect>();
    }

    void Start()
    {
        GamePlayController.Instance.onGamePause += SelfDeactivate;
        GamePlayController.Instance.onGameResume += SelfActivate;
    }

    void OnDestroy()
    {
        GamePlayController.Instance.onGamePause -= SelfDeactivate;
        GamePlayController.Instance.onGameResume -= SelfActivate;
    }

    void SelfDeactivate()
    {
        IsActive = false;
    }

    void SelfActivate()
    {
        IsActive = true;
    }

    public void Init(float speed, Vector2 limit, CockRoachController main, bool hasGift)
    {
        startPosition = rect.localPosition;

        // Taking IsRunning keeps a roach spawned during a pause still until resume.
        IsActive = GamePlayController.Instance.IsRunning;

        maxX = limit.x;
        maxY = limit.y;
        
        isAnimating = true;
        // Example: a speed of 5 becomes 500 units per second; defaultSpeed keeps it for later
        // wanders after the faster runs.
        moveSpeed = speed*100f;
        defaultSpeed = moveSpeed;
        HasGift = hasGift;
        Invoke("PlayFunnySound", 2f);

        if(HasGift)
        {
            GetSomeGift();
        }

        _parent = main;
        GetInitialRandomMovement();

        // First sighting only: shows the tutorial overlay, records it, and pulses the touch hint
        // forever.
        if(!PlayerDataManager.Instance.SawCockRoach)
        {
            GamePlayController.Instance.tutorial.StartOverlayCockRoach();
            PlayerDataManager.Instance.PlayerSawCockRoach();
            touchIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f).SetEase(Ease.OutExpo).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            touchIcon.SetActive(false);
        }

    }

    void PlayFunnySound()
    {
         CancelInvoke("PlayFunnySound");
         InSoundEffect.Play();
    }

    void GetSomeGift()
    {
        int index;
        
        if(GamePlayController.Instance.isPizzaRush)
        {
            index = Random.Range(0, PizzaRushController.Instance.AvailablePowerUps.Count);
            gift = PizzaRushController.Instance.AvailablePowerUps[index];        
        }
        else
        {
            var powerups = GameController.Instance.Configuration.PowerUps;
            index = Random.Range(0, powerups.Count);
            gift = powerups[index];
        }

        // A gift carrier shows the gift icon instead of a stolen item, and GetIngredient refuses
        // to steal while HasGift is set.
        GiftIcon.SetActive(true);
        icon.SetActive(false);
       
    }

    public void GoToInitPosition()
    {
        // Only the x coordinate is tested against the collider's span; y is not checked.
        if(rect.localPosition.x > _parent.ColliderTransform.localPosition.x)
        {
            if(rect.localPosition.x < _parent.ColliderTransform.localPosition.x + _parent.ColliderTransform.rect.width )
            {
                RunSoundEffect.Play();
                Watchout.SetActive(true);
                time = Random.Range(1f, 2f);
                target = startPosition;
                GotTargetPosition = false;
                // Runs home at 3000 units per second with a 1 to 2 second budget; Watchout stays
                // on until GetRandomMovement sees the target was startPosition.
                moveSpeed = 3000f;
                SetRotation();
            }
        }
    }

    void Update () {
        if(isAnimating && IsActive)
        {
            if(time > 0)
           {
               // time counts down even after arrival, so the roach idles on its still sprite for
               // the rest of the budget; if time ends before arrival, it turns to a new target
               // from where it stopped.
               time -= Time.deltaTime;
               
               if(!GotTargetPosition)
               {
                    rect.localPosition = Vector3.MoveTowards(rect.localPosition, target, moveSpeed * Time.deltaTime);

                    // Exact equality works because MoveTowards returns the target itself once it
                    // is within one step.
                    if(rect.localPosition == target)
                    {
                       GotTargetPosition = true;
					   animator.enabled = false;
					   spriteRenderer.sprite = STOPSPRITE;
                    }
               }
           }
            else
          {
              if(isEmpty)
                GetRandomMovement();
             else{
                 CallBackStoleItem();
             }
         }
        }
    }

    void GetInitialRandomMovement()
    {
       time = Random.Range(3f, 4f);
       // The first target lies inside the collider rectangle, and CanStole stays false, so no
       // ingredient can be taken on this opening walk.
       target = new Vector3( Random.Range(_parent.ColliderTransform.localPosition.x, _parent.ColliderTransform.localPosition.x + _parent.ColliderTransform.rect.width),
       Random.Range(_parent.ColliderTransform.localPosition.y, _parent.ColliderTransform.localPosition.y + _parent.ColliderTransform.rect.height), -1f);
 
       GotTargetPosition = false;
       moveSpeed = defaultSpeed;
       CanStole = false;
       SetRotation();
    }

    void GetRandomMovement()
    {
        
       // Coming back from a run home: play the return sound and drop the warning icon.
       if(target == startPosition)
       {
           InSoundEffect.Play();
           Watchout.SetActive(false);
       }else
       {
           WalkSoundEffect.Play();
       }

       time = Random.Range(3f, 4f);
       target = ResetTarget();
       GotTargetPosition = false;
       moveSpeed = defaultSpeed;
       CanStole = true;
       SetRotation();
    }

	/// <summary>
	/// Picks the walk animation from the signs of dx and dy and records the matching sprite in
	/// STOPSPRITE for Update to show on arrival. Example: a target right of and above the roach
	/// plays UpRight. When the target equals the current position no branch matches, so the
	/// previous STOPSPRITE stays.
	/// </summary>
	void SetRotation()
	{
		animator.enabled = true;

		if(target.x > rect.localPosition.x && 
		   target.y > rect.localPosition.y)
		{
			animator.Play("UpRight");
			STOPSPRITE = UPRIGHT;
		}
		else if(target.x < rect.localPosition.x && 
		   target.y < rect.localPosition.y)
		{
			animator.Play("DownLeft");
			STOPSPRITE = DOWNLEFT;
		}
		else if(target.x > rect.localPosition.x && 
		   target.y == rect.localPosition.y)
		{
			animator.Play("Right");
			STOPSPRITE = RIGHT;
		}
		else if(target.x < rect.localPosition.x && 
		   target.y == rect.localPosition.y)
		{
			animator.Play("Left");
			STOPSPRITE = LEFT;
		}
		else if(target.x < rect.localPosition.x && 
		   target.y > rect.localPosition.y)
		{
			animator.Play("UpLeft");
			STOPSPRITE = UPLEFT;
		}
		else if(target.y < rect.localPosition.y && 
		   target.x > rect.localPosition.x)
		{
			animator.Play("DownRight");
			STOPSPRITE = DOWNRIGHT;
		}
		else if(target.y > rect.localPosition.y && 
		   target.x == rect.localPosition.x)
		{
			animator.Play("Up");
			STOPSPRITE = UP;
		}
		else if(target.y < rect.localPosition.y && 
		   target.x == rect.localPosition.x)
		{
			animator.Play("Down");
			STOPSPRITE = DOWN;
		}


	}

    void CallBackStoleItem()
    {
        // Reaching home with a stolen item loses it: icons hide, isAnimating freezes Update, and
        // CallBackWait resumes in 10 to 20 seconds.
        isEmpty = true;
        isAnimating = false;
        icon.SetActive(false);
        GiftIcon.SetActive(false);
        Invoke("CallBackWait", Random.Range(10f, 20f));
    }

    void CallBackWait()
    {
        CancelInvoke("CallBackWait");
        isAnimating = true;
        GotTargetPosition = false;
        // target still equals startPosition here, so this plays the return sound and clears the
        // warning.
        GetRandomMovement();
    }

    Vector3 ResetTarget()
    {
        return new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), -1f);
    }

public bool GetIngredient(Ingredient ingredient)
{
        if(rect.localPosition.x > _parent.ColliderTransform.localPosition.x)
        {
            // Stealing needs the roach over the collider's x span, no gift, and CanStole, which
            // GetRandomMovement sets and GetInitialRandomMovement clears.
            if(rect.localPosition.x < _parent.ColliderTransform.localPosition.x + _parent.ColliderTransform.rect.width && !HasGift && CanStole)
            {
                icon.SetActive(true);
                icon.GetComponent<Image>().sprite = ingredient.MenuIcon;
                time = Random.Range(1f, 2f);
                target = startPosition;
                // isEmpty false makes Update call CallBackStoleItem when this run's time ends.
                isEmpty = false;
                moveSpeed = 1500f;
                GotTargetPosition = false;
                SetRotation();
                RunSoundEffect.Play();
                // True tells the caller the ingredient was taken.
                return true;
            }
        }

    return false;
}

public void KillCockRoach()
{    
    // Guards against a second report during the 0.2 s fade.
    if(wasKilled)
    return;

    wasKilled = true;

    if(HasGift)
    {
        soundeffect.audioClip = GiftSound;
        // Gift carriers hand their power-up to the parent instead of counting as a kill.
        _parent.CallBackCockRoachGotGift(gift);
    }
    else
    {
        soundeffect.audioClip = KillSound;
        GamePlayController.Instance.KillCockRoach();

        if(_parent != null)
             _parent.CallBackCockRoachKills();

    }

    soundeffect.PlaySound();

    isAnimating = false;

    
    GetComponent<CanvasGroup>().DOFade(0, 0.2f).OnComplete(DestroyCockRoach);

    
}

void DestroyCockRoach()
{
    Destroy(this.gameObject);
   
}

}
