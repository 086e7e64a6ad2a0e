/*
 * Lays the children of a ScrollRect's horizontal content along a circular arc. A child near the
 * viewport centre sits highest at full scale, and farther ones drop and shrink. Children farther
 * than Radius are hidden. Awake hooks scroll changes. SetUp must be called once the content is
 * laid out; it pads the content and caches the children. Each scroll change then reapplies the arc
 * to the children around the current position.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectCarousel : MonoBehaviour
{
    public float Radius;

    private ScrollRect scroll;
    private RectTransform content;

    //INITIAL VARIABLES
    private RectTransform[] childRectTranforms;
    private RectTransform childRect;
    private float totalWidth, childWidth;
    private int childCount;
    private float childsPerView;
    private int childsPerViewInt;
    private float pos, offset;
    private float radiusPower2;

    //CALCULATION VARIABLES
    private int referenceIndex;
    private float refVal;
    private int index;
    private float val, valPower2;

    public void SetUp()
    {
        totalWidth = Mathf.Abs(content.sizeDelta.x);

        childCount = content.childCount;
        childRectTranforms = new RectTransform[childCount];
        
        pos = 0;

        // This assumes all children are equally wide.
        childWidth = totalWidth / childCount;
        childsPerView = Mathf.Abs(scroll.GetComponent<RectTransform>().sizeDelta.x) / childWidth;
        // Rounding up makes the update window cover partly visible children.
        childsPerViewInt = Mathf.CeilToInt(childsPerView);

        // This padding lets the first and last child reach the view centre. For example, a 300
        // view with 100-wide children gives 3 children per view and an offset of 100. The content
        // grows by 200, and each child shifts right by 100.
        offset = (childsPerView - 1) * childWidth / 2;

        content.sizeDelta = new Vector2(content.sizeDelta.x + (2 * offset), content.sizeDelta.y);

        for (int i = 0; i < childCount; i++)
        {
            childRect = content.GetChild(i).GetComponent<RectTransform>();
            childRect.anchoredPosition += new Vector2(offset, 0);
            // All children start hidden, and UpdateSizes shows only those within Radius.
            childRect.gameObject.SetActive(false);
            childRectTranforms[i] = childRect;
        }

        radiusPower2 = Radius * Radius;

        UpdateSizes();
    }

    private void UpdateSizes()
    {
        // The child nearest the normalized scroll position. For example, 5 children at pos 0.5
        // give index 2.
        referenceIndex = Mathf.Clamp(Mathf.FloorToInt((childCount - 1) * pos), 0, childCount - 1);

        // The x of the view centre in content coordinates, matched against the children's shifted
        // positions.
        refVal = ((totalWidth - childWidth) * pos) + offset;

        // Only children within one view's width of the reference are touched; farther ones keep
        // their last state.
        for (var i = -childsPerViewInt; i <= childsPerViewInt; i++)
        {
            index = referenceIndex + i;

            if (index < childCount && index >= 0)
            {
                childRect = childRectTranforms[index];

                val = childRect.anchoredPosition.x - refVal;

                valPower2 = val * val;

                if (radiusPower2 > valPower2)
                {
                    // y is 0 at the centre and falls to -Radius at distance Radius. For example,
                    // with R=200 and d=120, sqrt(40000-14400)=160 gives y=-40 and a scale of 0.64.
                    childRect.anchoredPosition = new Vector2(childRect.anchoredPosition.x, Mathf.Sqrt(radiusPower2 - valPower2) - Radius);
                    
                    val = 1 - (valPower2 / radiusPower2);
                    childRect.localScale = new Vector3(val, val, val);

                    if (!childRect.gameObject.activeSelf)
                    {
                        childRect.gameObject.SetActive(true);
                    }
                }
                else if (childRect.gameObject.activeSelf)
                {
                    childRect.gameObject.SetActive(false);
                }
            }
        }
    }

    void Awake()
    {
        scroll = GetComponent<ScrollRect>();
        scroll.onValueChanged.AddListener(onValueChange);
        content = scroll.content;
    }

    private void onValueChange(Vector2 value)
    {
        // The normalized horizontal position runs from 0 at the left end to 1 at the right end.
        pos = value.x;
        UpdateSizes();
    }
}
