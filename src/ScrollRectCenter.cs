using UnityEngine;
using UnityEngine.UI;

public class ScrollRectCenter : MonoBehaviour {

    private ScrollRect scroll;
    private RectTransform scrollTransform;

	void Awake () {
        scroll = GetComponent<ScrollRect>();
        scrollTransform = GetComponent<RectTransform>();
	    
	}
	
	public void CenterToItem(RectTransform item) {
        // The item's centre, measured from the content's left edge as a horizontal layout places
        // it, less half the view's width is how far the content must scroll to centre the item.
        var value = item.anchoredPosition.x - scrollTransform.rect.width / 2;

        // Divided by how far the content can scroll, to the normalized range.
        value = (value / (scroll.content.rect.width - scrollTransform.rect.width));

        // Clamped to [0,1] to fit horizontalNormalizedPosition: items near either end stop at it.
        value = Mathf.Clamp01(value);

        scroll.horizontalNormalizedPosition  = value;

	}
}
