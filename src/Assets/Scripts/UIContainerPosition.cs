/*
 * Moves all direct children of this object together so that the center of their combined
 * RectTransform bounds lands on centerPosition in this object's local space. It runs once at Start
 * and again on each DoCorrectPosition call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIContainerPosition : MonoBehaviour
{
    public Vector2 centerPosition;

    void Start()
    {
        CorrectPosition();
    }

    public void DoCorrectPosition()
    {
        CorrectPosition();
    }

    protected void CorrectPosition()
    {
        Rect bounds = CalcRectOf(transform);

        // Example: children spanning x -20..80 and y -10..30 have center (30, 10); with
        // centerPosition (0, 0) every child moves by (-30, -10).
        MoveChilds(transform, centerPosition - bounds.center);
    }

    /// <summary>
    /// вычисляем области всех объектов container'a
    /// </summary>
    protected Rect CalcRectOf(Transform container)
    {
        if (container.childCount > 0)
        {
            Rect rect = GetRectTransform(container.GetChild(0));

            for (int i = 1; i < container.childCount; ++i)
            {
                rect = AddRectTransform(container.GetChild(i), rect);
            }

            return rect;
        }

        // An empty container gives a zero rect, and there are no children to move.
        return new Rect();
    }

    /// <summary>
    /// двигаем всех детей container'а на значения delta
    /// </summary>
    protected void MoveChilds(Transform container, Vector2 delta)
    {
        Vector3 movePosition = new Vector3(delta.x, delta.y, 0);

        foreach (Transform child in container)
        {
            if (child)
            {
                RectTransform rectTransform = child.GetComponent<RectTransform>();

                if (rectTransform)
                {
                    rectTransform.localPosition += movePosition;
                }
            }
        }
    }

    /// <summary>
    /// возвращает область RectTransform со смещением на его локальную позицию
    /// </summary>
    protected Rect GetRectTransform(Transform element)
    {
        if (element)
        {
            RectTransform rectTransform = element.GetComponent<RectTransform>();
            
            if (rectTransform)
            {
                Rect rect = rectTransform.rect;
                // rect is relative to the element's pivot, so adding localPosition gives its area
                // in the parent's space; scale and rotation are not applied.
                rect.position = new Vector2(rect.position.x + rectTransform.localPosition.x, rect.position.y + rectTransform.localPosition.y);
                return rect;
            }
        }

        // A child without a RectTransform counts as a zero-size rect at the origin, which still
        // widens the union.
        return new Rect();
    }

    /// <summary>
    /// возвращает объединение объектов RectTransform
    /// </summary>
    protected Rect AddRectTransform(Transform element, Rect rect)
    {
        return UnionRects(rect, GetRectTransform(element));
    }

    /// <summary>
    /// возвращает объединение объектов Rect
    /// </summary>
    protected Rect UnionRects(Rect first, Rect second)
    {
        Rect rect = new Rect();
        // Example: (0, 0)-(10, 10) with (20, 5)-(30, 15) gives (0, 0)-(30, 15).
        rect.xMin = Mathf.Min(first.xMin, second.xMin);
        rect.xMax = Mathf.Max(first.xMax, second.xMax);
        rect.yMin = Mathf.Min(first.yMin, second.yMin);
        rect.yMax = Mathf.Max(first.yMax, second.yMax);
        return rect;
    }
}
