/*
 * Slides a UI element between an off-screen and an on-screen anchored position with an OutExpo
 * ease. It turns a set of related objects on when shown and off when hidden. Start parks the
 * element at the off-screen position.
 */
using UnityEngine;
using DG.Tweening;

public class ShowableRectTransform : MonoBehaviour {

    public float Duration;
    public Vector2 InScreenPosition;
    public Vector2 OutScreenPosition;
    public bool MoveOutOnHide;
    public GameObject[] ToBeDisabledObjects;

    private RectTransform rectTransform;

	void Start () {
        rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = OutScreenPosition;
    }

	public Tweener Show(float delay = 0) {
        return Show(Duration, delay);
    }

    public Tweener Show(float duration, float delay) {
        Tweener tween = rectTransform.DOAnchorPos(InScreenPosition, duration).SetEase(Ease.OutExpo);
        // A delay of zero or less leaves the tween to start at once.
        if (delay > 0) tween.SetDelay(delay);
        // The related objects are switched on immediately, not when the tween starts or ends.
        foreach (GameObject go in ToBeDisabledObjects) {
            go.SetActive(true);
        }
        return tween;
    }

    public void Hide(float delay = 0) {
        Hide(Duration, delay);
    }

    public void Hide(float duration, float delay) {
        // Without MoveOutOnHide the element stays where it is and only the related objects are
        // switched off, at once and regardless of delay.
        if (MoveOutOnHide) {
            Tweener tween = rectTransform.DOAnchorPos(OutScreenPosition, duration).SetEase(Ease.OutExpo);
            if (delay > 0) tween.SetDelay(delay);
        }
        foreach (GameObject go in ToBeDisabledObjects) {
            go.SetActive(false);
        }
    }
}
