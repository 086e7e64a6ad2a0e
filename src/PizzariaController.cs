/*
 * Builds the pizzeria screen. Start loads one floor per slot from the configured missions, places
 * each displayable improvement on its required stage, and starts a once-per-second countdown when
 * a profit is scheduled. UpdatePizzaria refreshes the improvements and shows the money bag and
 * timer; it runs again on each OnGetProfit and five seconds after the countdown reaches zero.
 * GetMoney collects the profit and plays a bag animation that flies to MoneyTarget, reusing bag
 * objects from a pool. The debug fields can show every floor and improvement or fix the mission
 * id.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PizzariaController : MonoBehaviour {
	public List<SlotController> slots;
	public Color DisableFloorColor = new Color(0.3f, 0.3f, 0.3f, 0.7f);

	//debug purpouse
	public bool ShowAllFloors = false;
	public bool ShowAllImprovements = false;
	public bool UseTestMissionID = false;
	public int TestMissionID = 0;
	private float remainTime;
	private bool isTimerRunning;
	//-----


	public GameObject MoneyBag;
	public GameObject MoneyTarget;
	public Material DisableFloorMaterial;
	public Transform RoofTransform;
	public bool IsMainMenu;
	public CanvasGroup Timer;
	public GameObject DisplayItemPrefab;
	public GameObject AnimateBagPrefab;
	public bool hideMoneyBagOnInitialLevels = true;

	/// <summary>
	/// Pool of finished bag animations, filled by the move tween's completion and drained by
	/// GetAnimateBagInstance.
	/// </summary>
	private List<GameObject> animateBagInstances;

	private void Awake() {
		animateBagInstances = new List<GameObject>();
		if (MoneyBag != null) {
			// Hidden at first, so the bag only appears when UpdatePizzaria shows it.
			MoneyBag.SetActive(false);
		}
	}

	void Start () {
		int mission = 0;
		List<Mission> missions = GameController.Instance.Configuration.Missions;
		int missionID = UseTestMissionID ? TestMissionID : PlayerDataManager.Instance.missionID;

		// slots[i] is paired with missions[i], so there must be at least as many missions as
		// slots.
		for (; mission < slots.Count; mission++) {
			GameObject floor = slots[mission].loadStage(missions[mission], mission, missionID, ShowAllFloors, this);
			if (floor != null) {
				floor.transform.SetParent(RoofTransform);
			}
		}

		foreach (Improvement improvement in GameController.Instance.Configuration.Improvements) {
			if (ShowAllImprovements || (improvement.IsActive && improvement.Display)) {
				// Oven improvements are never placed, and a StageRequired at or above the slot
				// count is skipped.
				if (improvement.Type != Improvement.TypeOf.Oven && improvement.StageRequired < slots.Count) {
					slots[improvement.StageRequired].loadImprovement(improvement, DisplayItemPrefab);
				}
			}
		}

		if (PlayerDataManager.Instance.Timer.isScheduledProfit) {
			showTimer(PlayerDataManager.Instance.Timer.GetRemainTimeToProfit());
		}

		UpdatePizzaria();

		// Subscribed after the first refresh and removed again in OnDestroy.
		PlayerDataManager.Instance.OnGetProfit += UpdatePizzaria;
	}

	private void OnDestroy() {
		PlayerDataManager.Instance.OnGetProfit -= UpdatePizzaria;
	}

	/// <summary>
	/// Adds up the heights of the slots below the current mission; missionID 2 with heights 300 and
	/// 320 gives 620. It needs missionID to be no larger than slots.Count.
	/// </summary>
	public float GetPosition() {
		float position = 0;
		PlayerDataManager playerData = PlayerDataManager.Instance;
		for (int mission = 0; mission < playerData.missionID; mission++) {
			position += slots[mission].GetComponent<RectTransform>().rect.height;
		}
		return position;
	}

	private void showTimer( float seconds ) {
		// The first tick runs immediately and already subtracts one. With 3.5 s, ticks at 0, 1, 2
		// and 3 s leave 2.5, 1.5, 0.5 and -0.5, so the countdown stops after about 3 seconds.
		InvokeRepeating("UpdateDisplay", 0f, 1f);
		remainTime = seconds;
		isTimerRunning = true;
	}

	private void StopCount() {
		isTimerRunning = false;
		CancelInvoke("UpdateDisplay");
		// The pizzeria is refreshed five seconds after the countdown ends.
		Invoke("UpdatePizzaria", 5);
	}

	private void UpdateDisplay() {
		if (isTimerRunning) {
			remainTime -= 1;
			if (remainTime <= 0) {
				StopCount();
			}
		}
	}

	/// <summary>
	/// With hideMoneyBagOnInitialLevels set, the bag stays hidden for mission 0 and for the first
	/// level of mission 1.
	/// </summary>
	private bool IsToShowMoneyBag() {		
		if ( !hideMoneyBagOnInitialLevels ) {
			return true;
		}
		if ( PlayerDataManager.Instance.missionID == 0 ) {
			return false;
		}
		if ( PlayerDataManager.Instance.missionID == 1 && PlayerDataManager.Instance.levelInMission == 0 ) {
			return false;
		}
		return true;
	}

	private void UpdatePizzaria() {
		// When the bag is hidden, every slot is refreshed with false and the timer fade is
		// skipped. The bag is only shown, never hidden, here, and only for a positive profit.
		bool show = IsToShowMoneyBag();

		if ( show ) {
			Timer.DOFade(1, 1).SetDelay(0.8f);
		}

		foreach (SlotController slot in slots) {
			if ( show ) {
				slot.UpdateImprovements(show);
			} else {
				slot.UpdateImprovements(false);
			}
		}
		
		if (PlayerDataManager.Instance.Profit > 0) {
			
			if ( show && MoneyBag != null) {
				MoneyBag.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The profit is read before the bag is hidden, because the animation starts from the bag's
	/// position. Saving comes before GotTip. MoneyBag must be assigned.
	/// </summary>
	public void GetMoney() {
		int value = PlayerDataManager.Instance.GetProfit();
		AnimateMoneyBag(value, MoneyBag.transform.position);
		MoneyBag.SetActive(false);
		GameController.Instance.Save();
		PlayerDataManager.Instance.GotTip();
	}

	public void AnimateMoneyBag(int value, Vector3 initialPosition) {
		GameObject animateBag = GetAnimateBagInstance();
		animateBag.GetComponentInChildren<Text>().text = value.ToString();
		animateBag.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);
		animateBag.transform.position = initialPosition;
		
		CanvasGroup cg = animateBag.GetComponent<CanvasGroup>();
		// Timeline: fade in over 0.15 s, move over 1.2 s, shrink to one eighth from 0.5 s to 1.15
		// s, and fade out from 0.6 s to 1.2 s. Everything is done when the move completes,
		// deactivates the bag and returns it to the pool.
		cg.DOFade(1, 0.15f);
		animateBag.transform.DOMove(MoneyTarget.transform.position, 1.2f).SetEase(Ease.InOutExpo).OnComplete(() => {
			animateBag.SetActive(false);
			animateBagInstances.Add(animateBag);
		});
		animateBag.transform.DOScale(Vector3.one / 8, 0.65f).SetDelay(0.5f);
		cg.DOFade(0, 0.6f).SetDelay(0.6f);
	}

	/// <summary>
	/// The pool works last in, first out. A reused bag needs its scale reset because its previous
	/// run shrank it; its alpha is restored by the fade-in.
	/// </summary>
	public GameObject GetAnimateBagInstance() {
		GameObject bag;
		if ( animateBagInstances.Count == 0 ) {
			bag = Instantiate(AnimateBagPrefab);
		} else {
			bag = animateBagInstances[animateBagInstances.Count - 1];
			animateBagInstances.RemoveAt(animateBagInstances.Count - 1);
			bag.transform.localScale = Vector3.one;
			bag.SetActive(true);
		}

		return bag;
	}
}
