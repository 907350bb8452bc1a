/*
 * Each frame, this resizes its own RectTransform from its first child's sizeDelta plus an offset,
 * choosing the fit per axis, and it runs in edit mode too. Start caches both RectTransforms, and
 * Update fetches the child again if it is missing.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChildSizeFitter : MonoBehaviour
{
    /// <summary>
    /// Unconstrained and MinSize match none of the branches in Update, so that axis keeps its
    /// current size.
    /// </summary>
    enum Type
    {
        Unconstrained = 0,
        MinSize = 1,
        PreferredSize = 2,
        PreferredMinSize = 3,
    }

    [SerializeField] private Type horizontalFit;
    [SerializeField] private Type verticalFit;
    [SerializeField]
    private Vector2 offset;
    [SerializeField]
    private Vector2 minSize;

    RectTransform rectTransform;
    RectTransform childRectTransform;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        childRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
    }
	
    void Update()
    {
        if (childRectTransform == null)
        {
            childRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
        }
        // The offset is taken off the current size here, as it is added back below.
        float fWidth = rectTransform.sizeDelta.x - offset.x;
        float fHeight = rectTransform.sizeDelta.y - offset.y;

        if (horizontalFit == Type.PreferredSize)
        {
            fWidth = childRectTransform.sizeDelta.x;
        }
        if (verticalFit == Type.PreferredSize)
        {
            fHeight = childRectTransform.sizeDelta.y;
        }
        if (horizontalFit == Type.PreferredMinSize)
        {
            fWidth = childRectTransform.sizeDelta.x;
            // Example: with a child width of 80, offset.x of 20 and minSize.x of 150, 80 + 20 =
            // 100 is below 150, so fWidth becomes 130 and the final width is 150; a child width of
            // 200 gives 220.
            if (fWidth + offset.x < minSize.x)
            {
                fWidth = minSize.x - offset.x;
            }
        }
        if (verticalFit == Type.PreferredMinSize)
        {
            fHeight = childRectTransform.sizeDelta.y;
            if (fHeight + offset.y < minSize.y)
            {
                fHeight = minSize.y - offset.y;
            }
        }

        rectTransform.sizeDelta = new Vector2(fWidth, fHeight) + offset;
    }	
}
