/*
 * Feeds recipes to the QueueController in timed batches. The stream list is consumed front to
 * back; each stream's recipes are enqueued at once, and its Duration sets how long Update waits
 * before the next one. Game end, pause and resume events drive the state that decides whether
 * Update advances, and an empty list stops the controller and raises onEndStream.
 */
using System.Collections.Generic;
using UnityEngine;

public class PizzaStreamController : MonoBehaviour {
	public QueueController queue;
	public enum StreamState { Idle, Running, Paused, Finished }
	private StreamState state;
	public StreamState State {
		get {
			return state;
		}
	}

	public delegate void Action();
	public Action onEndStream;

	void Start() {
		if (queue == null) {
			// The queue is only checked and logged here; a missing one fails later in NextStream.
			Debug.LogError("Defina o QueueComponent!");
		}
		GamePlayController.Instance.onGameEnd += StopSelfTimer;
		GamePlayController.Instance.onGamePause += PauseSelfTimer;
		GamePlayController.Instance.onGameResume += ResumeSelfTimer;
	}

	private float timeCounter = 0;
	private List<PizzaStream> streams;
	private float timeToNextStream = 0;
	private PizzaStream currentStream;

	private void PauseSelfTimer() {
		state = StreamState.Paused;
	}

	private void StopSelfTimer() {
		state = StreamState.Finished;
	}

	private void ResumeSelfTimer() {
		// A Finished controller restarts on resume only while isPizzaRush is true; outside a rush,
		// game end stays final.
		if (state != StreamState.Finished || GamePlayController.Instance.isPizzaRush ) {
			state = StreamState.Running;
		}
	}

	public void InitializeStreams(List<PizzaStream> streams) {
		this.streams = streams;
		state = StreamState.Running;
		NextStream();
	}

	public void SetStreams(List<PizzaStream> streams) {
		this.streams = streams;
		StopSelfTimer();
	}

	void Update() {
		if (state == StreamState.Running) {
			// Time only accumulates while Running, so paused time does not count. A Duration of 3
			// pushes the next batch after about 3 seconds of running frames.
			if (timeCounter >= timeToNextStream) {
				NextStream();
				timeCounter = 0;
			}
			timeCounter += Time.deltaTime;
		}
	}

	public bool NextStream() {
		// streams must already be set by InitializeStreams or SetStreams; an empty list ends the
		// run and returns false.
		if (streams.Count == 0) {
			StopSelfTimer();
			if (onEndStream != null) {
				onEndStream();
			}
			return false;
		}

		// A Finished state is kept, so a call after SetStreams enqueues one batch without starting
		// the timer.
		if (state != StreamState.Finished) {
			state = StreamState.Running;
		}
		currentStream = streams[0];
		timeToNextStream = currentStream.Duration;

		timeCounter = 0;
		streams.RemoveAt(0);

		// Enqueuing stops at the first rejection; the rest of the batch is dropped and a full
		// queue is reported once.
		foreach (Recipe r in currentStream.Recipes) {
			if (!queue.EnqueuePizzaRecipe(r)) {
				GamePlayController.Instance.NotifyFullQueue();
				break;
			}
		}
		return true;
	}

}
