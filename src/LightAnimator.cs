/*
 * Pulses an Image by tweening it back and forth between a random low and a random high color, for
 * ever. Each tween's OnComplete starts the next one with the target flipped. Without custom colors
 * only alpha changes: low values come from [MinVal, MaxVal - diff] and high from [MinVal + diff,
 * MaxVal].
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//utilizado para o efeito do botão de start ficar piscando.
public class LightAnimator : MonoBehaviour {

	public float Duration = 0.2f, MinVal = 0.8f, MaxVal = 1f, Range = 0;
	public bool useCustomColors;
	public Color CustomLowColor,CustomHighColor;
	private Image image;
	public Ease EaseType = Ease.OutQuad;
	public bool InitializeOnHigh = false;

	private bool onLow = false;
	private float diff;
	private Tween colortween;
	private Color lastColor;

	void Start()
	{
		image = GetComponent<Image>();
		if (InitializeOnHigh) {
			image.color = RandomHighColor;
			onLow = false;
		} else {
			image.color = RandomLowColor;
			onLow = false;
		}
			ChangeColor ();
		onLow = true;
	}

	private Color RandomLowColor{
		get{
			if (useCustomColors)
				return CustomLowColor;

			lastColor = image.color;

			return new Color(lastColor.r, lastColor.g, lastColor.b,Random.Range(MinVal, MaxVal - diff)) ;
		}
	}

	private Color RandomHighColor{
		get{
			if (useCustomColors)
				return CustomHighColor;

			lastColor = image.color;

			return new Color(lastColor.r, lastColor.g, lastColor.b,Random.Range(MinVal + diff,MaxVal));
		}
	}


	private void ChangeColor()
	{
		// diff is Range when it is set, otherwise half the span. Example: defaults 0.8 to 1 give
		// diff 0.1, so low alpha is 0.8 to 0.9 and high is 0.9 to 1.0.
		diff = Range != 0 ? Range : (MaxVal - MinVal) / 2;

		colortween = image.DOColor(!onLow ? RandomHighColor : RandomLowColor,Duration).SetEase(EaseType).OnComplete(ChangeColor);

		onLow = !onLow;
	}

   /// <summary>
   /// Kills the running tween and restarts it heading to a high color with a recomputed diff, so
   /// changed fields take effect.
   /// </summary>
   public void UpdateLightValues()
    {
        colortween.Kill();
        onLow = false;
        ChangeColor();
    }

}
