/*
 * Animates the end-of-level experience bar across one or more level-ups, then flies the earned
 * cooking points or coins to their counter. ProgressAnimation stores the XP range and callbacks
 * and starts EvaluateAnimationProcess. That method sets the bar's range for the current level and
 * fills it to the XP gained, or to the level's requirement if the gain reaches it, and in that
 * case goes on through ContinueProgressAnimation to the next level. Each filled level adds its
 * reward to a pending total that the next evaluation turns into a level-up popup through
 * OnNivelUp. When the bar stops short or the level table runs out, the end callback fires.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelBarController : MonoBehaviour
{
	public Slider
		progressToNextLevel;

	private int _endValueXp;
	private int _startValueXp;
	private int _curNivel = 0;
	/// <summary>
	/// Holds the reward of the level just filled until the next evaluation shows it; the
	/// accumulator below sums every reward shown, for the label and the notification.
	/// </summary>
	private int _endValueCoockingPoints = 0;
	private int _endValueCoockingPointsAcc = 0;

	private TweenCallback _OnLevelUpCallback;
	private TweenCallback _OnEndBarUpdateCallback;

	public Text lblNivel = null;
	public Text lblBonusMultiplier = null;
	public GameObject levelBar = null;
	public GameObject levelup = null;
	public GameObject cplevelUp = null;
	public GameObject cplevelUpTarget = null;

	public Sprite CoinSprite = null;
	private GameConfiguration gameConf;
	private bool hasAllCookingPoints;
	private const float fillAnimationDuration = 0.6f;
	
	private void Start()
	{
		levelBar.SetActive (false);
		levelup.SetActive (false);

		gameConf = GameController.Instance.Configuration;
		hasAllCookingPoints = PlayerDataManager.Instance.HasAllCookingPointsItNeeds(gameConf);
		if (hasAllCookingPoints)
			cplevelUp.GetComponent<Image>().sprite = CoinSprite;
	}

	public void ProgressAnimation(
		int start,
		int end,
		TweenCallback OnEndBarUpdate,
		TweenCallback OnLevelUp)
	{
		_endValueXp=end;
		_startValueXp =start;
		_curNivel =PlayerDataManager.Instance.Nivel;
		_OnLevelUpCallback =OnLevelUp;
		_OnEndBarUpdateCallback =OnEndBarUpdate;

		bool outOfRange = false;
		var nivel = gameConf.GetNivel(_curNivel, out outOfRange);
		
		//check if there is a multiplier for coin pickups
		if (nivel.CookingPointsReward == 1) {
			lblBonusMultiplier.gameObject.SetActive (false);
		} else {
			lblBonusMultiplier.text = nivel.CookingPointsReward + "x";
		}

		EvaluateAnimationProcess();
	}

	private void ContinueProgressAnimation()
	{
		bool outOfRange = false;

		_startValueXp = gameConf.GetNivel(
			_curNivel,
			out outOfRange).XPRequest;

		_curNivel++;
		EvaluateAnimationProcess();
	}

	private void EvaluateAnimationProcess()
	{
		// Example: at level 3 with level 3 needing 100 XP and level 4 needing 200, an end of 150
		// fills to 100 and adds level 3's reward, then steps to level 4, where this check shows
		// the popup before the bar fills from 100 to 150.
		if (_endValueCoockingPoints > 0)
			OnNivelUp(); //Increase coocking points

		bool outOfRange = false;

		Nivel levelStats = gameConf.GetNivel(
			_curNivel,
			out outOfRange);

		// check if there's still any leveling-up to do
		if (!outOfRange)
		{
			// if so, adjust and show the level progress bar
			if (!levelBar.activeSelf)
				levelBar.SetActive(true);

			lblNivel.text = LanguageManager.Get(
				"GAME_LEVELNUM_PREFIX",
				_curNivel);

			progressToNextLevel.minValue = gameConf.GetNivel( _curNivel -1,out outOfRange).XPRequest;
			progressToNextLevel.maxValue = levelStats.XPRequest;
			progressToNextLevel.value = _startValueXp;

			CanvasGroup bar;
			bar = levelBar.GetComponent<CanvasGroup>();
			bar.DOFade(0, 0.3f).From();

			if (_endValueXp >=	levelStats.XPRequest)
			{
				int cpToGiveForLevelUp = levelStats.CookingPointsReward;
				// Once the player has every cooking point needed, level-ups pay coins instead,
				// multiplied by AmountOfCoinsLevelUp, matching the coin sprite set in Start.
				if(hasAllCookingPoints)
					cpToGiveForLevelUp *= gameConf.AmountOfCoinsLevelUp;

				_endValueCoockingPoints +=cpToGiveForLevelUp; 
				progressToNextLevel.DOValue(
					levelStats.XPRequest,
					fillAnimationDuration)
					.SetDelay(0.2f)
					.OnComplete(ContinueProgressAnimation);
			}
			else
			{
				progressToNextLevel.DOValue(
					_endValueXp,
					fillAnimationDuration)
					.SetDelay(0.2f)
					.OnComplete(_OnEndBarUpdateCallback);
			}
		}
		else
		{
			_OnEndBarUpdateCallback();
		}
	}

	private void OnNivelUp()
	{
		levelup.SetActive(true);
		levelup.transform.DOScale(Vector3.zero, 1).From ();
		levelup.GetComponent<Text>().DOFade(0, 0.5f).SetDelay(0.5f).OnComplete(AddCoockingPoints);
		_endValueCoockingPointsAcc += _endValueCoockingPoints;
		_endValueCoockingPoints = 0;

		GetComponent<SoundEffect>().PlaySound();
	}
	private void AddCoockingPoints()
	{
		lblBonusMultiplier.text = _endValueCoockingPointsAcc + "x";
		levelup.SetActive (false);
		Color col = levelup.GetComponent<Text> ().color;
		col.a = 1.0f;
		levelup.GetComponent<Text> ().color = col;

		cplevelUp.transform.DOScale (Vector3.one * 3.0f, 1).SetEase (Ease.OutBack);
		cplevelUp.transform.DOMove (cplevelUpTarget.transform.position, 1.2f).SetEase (Ease.OutExpo).OnComplete (AddNotificarion);
		cplevelUp.transform.DOScale (Vector3.one * 8.0f, 0.7f).SetDelay (1).SetEase (Ease.InBack);
		// The level-up callback runs once the flying icon has faded, about 1.7 s after the popup
		// text finished fading.
		cplevelUp.GetComponent<CanvasGroup> ().DOFade (0, 0.7f).SetDelay (1.0f).OnComplete (_OnLevelUpCallback);
		
	}
	private void AddNotificarion()
	{
		if(PlayerDataManager.Instance.HasAllCookingPointsItNeeds(gameConf))
			NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKCOINS", LanguageManager.Get("NOTIFICATION_UNLOCKCOINS", _endValueCoockingPointsAcc), Notification.TypeOf.alert, true);
		else
			NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKCOOCKINGPOINTS", LanguageManager.Get((_endValueCoockingPointsAcc != 1) ? "NOTIFICATION_UNLOCKCOOCKINGPOINTS" : "NOTIFICATION_UNLOCKCOOCKINGPOINT",_endValueCoockingPointsAcc), Notification.TypeOf.alert, true);
	}
}
