using UnityEngine;

/// <summary>
/// A two-digit countdown display ticking once per second at SpeedFactor 1 and wrapping from 0 back
/// to 99.
/// </summary>
public class CounterPanelController : MonoBehaviour {

	public int StartWith = 10;
	private int currentNumber;
	public float SpeedFactor = 1f;
	private float t = 0f;

	public NumberPanelController Left;
	public NumberPanelController Right;

	// Use this for initialization
	void Start () {
		this.currentNumber = StartWith;
		t = 0;
		this.UpdatePanel();
	}

	void UpdatePanel(){
		// 37 shows as 3 on the left and 7 on the right; values must stay 0..99.
		var leftValue = currentNumber / 10 ;
		var rightValue = currentNumber % 10 ;
		Left.Number = leftValue;
		Right.Number = rightValue;
	}

	// Update is called once per frame
	void Update () {
		if (t > 1) {
			// The panel shows the value after decrementing, so StartWith stays visible for the
			// first second.
			this.currentNumber--;
			if (this.currentNumber < 0){
				this.currentNumber = 99;
			}
			UpdatePanel();
			t = 0;
		}
		t += Time.deltaTime*SpeedFactor;
	}

	public void Pause(){
		this.SpeedFactor = 0 ;
	}

}
