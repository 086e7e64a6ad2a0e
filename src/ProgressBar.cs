/*
 * Sizes a child RectTransform as a horizontal fill bar inside this object's rect, inset by Padding
 * on every side. The fill width is proportional to Value within MinValue..MaxValue. Start resets
 * the range to 0..1 and hides the bar, and Init shows it and draws it.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public float MaxValue { get; private set; }

    public float MinValue { get; private set; }

    public float Value { get; private set; }

    public float Padding { get; private set; }

    public GameObject progress;

    void Start()
    {
        MaxValue = 1f;
        MinValue = 0f;
        Value = 0f;
        gameObject.SetActive(false);
    }

    public void Init(float maxvalue, float minvalue, float value, float padding)
    {
        MaxValue = maxvalue;
        MinValue = minvalue;
        Value = value;
        Padding = padding;
        gameObject.SetActive(true);
        UpdadeBar();
    }

    public void SetMaxValue(float n)
    {
        MaxValue = n;
        UpdadeBar();
    }

    public void SetMinValue(float n)
    {
        // A minimum above MaxValue is ignored, but the bar is still redrawn.
        if (n <= MaxValue)
        {
            MinValue = n;
        }
        UpdadeBar();
    }

    public void SetPadding(float n)
    {
        Padding = n;
        UpdadeBar();
    }

    public void UpdadeBar()
    {
        float width = gameObject.GetComponent<RectTransform>().rect.width - Padding * 2f;
        // Example: a 200-wide rect with padding 10 leaves 180; with a range of 0 to 10 and a value
        // of 5, the fill is 90 wide.
        float localWidth = width * (Value - MinValue) / (MaxValue - MinValue);
        float height = gameObject.GetComponent<RectTransform>().rect.height - Padding * 2f ;
        progress.GetComponent<RectTransform>().sizeDelta = new Vector2(localWidth, height);
        // Offsetting by Padding on both axes places the fill at the inner corner.
        progress.GetComponent<RectTransform>().anchoredPosition = new Vector2(Padding,Padding);
    }
}
