/*
 * Keeps the on-screen order queue. Each enqueued recipe takes a free QueueMarker from a pool,
 * starts at the last slot's position and slides to the slot matching its queue index. The front
 * request is the current recipe; reaching the front raises
 * GamePlayController.onPizzaGetOnQueueTop, and a length of HurryUpNumber or more triggers the
 * hurry-up events until it drops below that again. Next serves the front request, and ClearQueue
 * burns requests behind it, whose markers only return to the pool through CallBackClearQueue.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public delegate void OnPizzaGetsOnTop( Recipe onTopRecipe );

public class QueueController : MonoBehaviour {
	public System.Action OnHurryUpQueue;
	public System.Action OnEndHurryUpQueue;

	public Vector3 startPosition;
	public List<QueueMarker> Slots;
	private List<QueueMarker> SlotsAvaiable;
	
	public HurryUpController HurryUp;

	private AudioSource audiosource;

	public float AnimationDuration = 1;
	public float GizmoRadius = 1;
	public int HurryUpNumber = 7;

	private int pizzaOutCount;

	private bool isAnimating;
	private float time;

	public System.Action<int> OnEnqueueOrder;

	public int PizzaOutCount {
		get {
			return pizzaOutCount;
		}
	}

	private void Awake() {
		// Overwrites any inspector value: new orders always appear at the last slot.
		startPosition = Slots[Slots.Count - 1].transform.localPosition;
		SlotsAvaiable = new List<QueueMarker>(Slots);
		audiosource = GetComponent<AudioSource>();
	}

	private List<PizzaRequest> _queue;
	private List<PizzaRequest> queue {
		get {
			if (_queue == null) {
				_queue = new List<PizzaRequest>();
			}
			return _queue;
		}
	}

	public Recipe CurrentRecipe {
		get {
			if ( queue.Count > 0 ) {
				return queue[0].Recipe;
			}
			return null;
		}
	}

	public bool EnqueuePizzaRecipe( Recipe recipe ) {
		// Capacity is Slots.Count. The empty-pool check also blocks while burned markers have not
		// yet returned.
		if (Slots.Count <= queue.Count) {
			return false;
		}

		if(SlotsAvaiable.Count == 0 ){
			return false;
		}
		QueueMarker marker = SlotsAvaiable[0];
		marker.Activate(AnimationDuration);
		marker.gameObject.transform.localPosition = startPosition;

		queue.Add( new PizzaRequest( marker.gameObject, startPosition, recipe ) );
		SlotsAvaiable.Remove(marker);

		// The first request alone raises the top event. With HurryUpNumber 7, the hurry-up fires
		// on the seventh request and on each one after it.
		if ( queue.Count == 1 ) {
				InvokePizzaOnTopEvent( recipe );
		} else if ( queue.Count >= HurryUpNumber ) {
			if ( OnHurryUpQueue != null ) {
				OnHurryUpQueue();
			}

			HurryUp.NotifyPlayByQueue();
		}
		
		audiosource.Play();
		Animate();

		if (OnEnqueueOrder != null) {
			// Reports the markers in use, counting burned markers that have not yet returned.
			OnEnqueueOrder(Slots.Count - SlotsAvaiable.Count);
		}

		return true;
	}

	void InvokePizzaOnTopEvent( Recipe recipe ) {
		if ( GamePlayController.Instance.onPizzaGetOnQueueTop != null ) {
			GamePlayController.Instance.onPizzaGetOnQueueTop( recipe );
		} else {
			Debug.LogError( "Nobody is signing the event 'Pizza On Top'" );
		}
	}

	public void Animate() {
		for (int i = 0; i < queue.Count; i++) {
			// Request i slides to the x of Slots[i], so every order moves up one slot after a
			// removal.
			Vector3 newPos = Slots[i].position;
			PizzaRequest pizza = queue[i];
			pizza.Instance.GetComponent<QueueMarker>().AnimateToTarget(newPos.x);
		}
	}

	/// <summary>
	/// Returns false on an empty queue. pizzaOutCount counts only requests served here, not burned
	/// ones.
	/// </summary>
	public bool Next() {
		if ( queue.Count == 0 ) {
			return false;
		}

		QueueMarker target = queue[0].Instance.GetComponent<QueueMarker>();
		target.Deactivate();
		queue.RemoveAt(0);
		SlotsAvaiable.Add(target);
		pizzaOutCount++;

		if (queue.Count == 0 ) {
			GamePlayController.Instance.NotifyEmptyQueue();
		} else {
			InvokePizzaOnTopEvent( CurrentRecipe );
		}
		CheckHurryUpStopEvent();
		Animate();
		return true;
	}

	/// <summary>
	/// Needs at least two requests and never removes the front one. The loop runs while i is below
	/// factor, so 2.5 removes up to three requests from index 1.
	/// </summary>
	public bool ClearQueue(float factor) {
		if ( queue.Count <= 1 ) {
			return false;
		}
		for (int i = 0; i < factor; i++) {
			if (queue.Count > 1) {
				PizzaRequest pizza = queue[1];
				QueueMarker marker = pizza.Instance.GetComponent<QueueMarker>();
				marker.Burn();
				queue.RemoveAt(1);
			}
		}
		CheckHurryUpStopEvent();
		Animate();
		return true;
	}

	public void CallBackClearQueue(QueueMarker marker) {
		SlotsAvaiable.Add( marker );
	}

	/// <summary>
	/// The stop events fire on every call below the threshold, whether or not a hurry-up had
	/// started.
	/// </summary>
	private void CheckHurryUpStopEvent() {
		if (queue.Count < HurryUpNumber) {
			if (OnEndHurryUpQueue != null) {
				OnEndHurryUpQueue();
			}

			HurryUp.NotifyStopByQueue();
		}
	}

	private class PizzaRequest {
		public Recipe Recipe;
		public GameObject Instance;
		public Vector3 StartPosition;

		public PizzaRequest(GameObject instance, Vector3 startPosition, Recipe recipe) {
			Instance = instance;
			StartPosition = startPosition;
			Recipe = recipe;
		}
	}
}
