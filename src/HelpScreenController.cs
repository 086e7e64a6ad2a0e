using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HelpScreenController : MonoBehaviour
{
	/// <summary>
	/// Per-group fade-in settings, edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class CanvasGroupFadeIn
	{
		public CanvasGroup CanvasGroup;
		public float Duration;
		public float Delay;
	}
	
	public CanvasGroupFadeIn [] Fades;

	// Use this for initialization
	void Start ()
	{
		foreach(var fade in Fades)
		{
			// Alpha is forced to zero first so each group stays hidden through its delay.
			fade.CanvasGroup.alpha = 0;
			fade.CanvasGroup.DOFade(1f, fade.Duration).SetDelay(fade.Delay);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
