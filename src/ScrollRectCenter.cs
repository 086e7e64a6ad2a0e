using UnityEngine;
using UnityEngine.UI;

public class ScrollRectCenter : MonoBehaviour {

    private ScrollRect scroll;
    private RectTransform scrollTransform;

	void Awake () {
        scroll = GetComponent<ScrollRect>();
        scrollTransform = GetComponent<RectTransform>();
	    
	}
	
	public void CenterToItem(RectTransform obj) {
        // The sibling index over the child count adds the item's share of the list; dividing by
        // 300 then scales to the normalized range.
        var value = scrollTransform.anchorMin.y - obj.anchoredPosition.y;

        value = value + ((float)(obj.transform.GetSiblingIndex()) / (float)(scroll.content.transform.childCount));

        value = (value / 300);

        // Inverted and clamped to [0,1] to fit horizontalNormalizedPosition.
        value = Mathf.Clamp01(1.0f - value);

        scroll.horizontalNormalizedPosition  = value;

	}
}
