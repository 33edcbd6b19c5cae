/*
 * After start, and on each UpdatePosition call, places this object's world position at the
 * world-space center of UIObject, found by averaging the four corners of its RectTransform.
 */
using UnityEngine;

public class UIPositionTransform : BaseItem
{
    public RectTransform UIObject;

    protected override void AfterStartItem()
    {
        base.AfterStartItem();

        UpdatePosition();
    }

    protected Vector3 CalculateWorldCenter(RectTransform rectTransform)
    {
        var corners = new Vector3[4];
        Vector3 center = new Vector3();
        rectTransform.GetWorldCorners(corners);

        for (int i = 0; i < corners.Length; i++)
        {
            center += corners[i];
        }

        // Averaging the four corners gives the rect's center whatever its pivot.
        center /= corners.Length;

        return center;
    }

    public void UpdatePosition()
    {
        if (UIObject != null)
        {
            var rectTransform = UIObject.GetComponent<RectTransform>();

            if (rectTransform != null)
            {
                transform.position = CalculateWorldCenter(rectTransform);
            }
        }
    }
}
