/*
 * Extension method making a RectTransform fill its parent exactly, with unit scale and zero depth.
 */
using UnityEngine;

public static class UIUtils {
	
	public static void AutoStretch (this RectTransform rect)
	{
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.localScale = Vector3.one;
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		
		// Depth is zeroed separately because anchors and offsets only set x and y.
		Vector3 pos = rect.localPosition;
		pos.z = 0;
		rect.localPosition = pos;
	}

}
