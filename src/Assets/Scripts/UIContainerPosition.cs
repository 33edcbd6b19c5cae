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
        Rect center = CalcRectOf(transform);

        MoveChilds(transform, centerPosition - center.center);
    }

    /// <summary>
    /// вычисляем области всех объектов container'a
    /// </summary>
    protected Rect CalcRectOf(Transform obj)
    {
        if (obj.childCount > 0)
        {
            Rect rect = GetRectTransform(obj.GetChild(0));

            for (int i = 1; i < obj.childCount; ++i)
            {
                rect = AddRectTransform(obj.GetChild(i), rect);
            }

            return rect;
        }

        return new Rect();
    }

    /// <summary>
    /// двигаем всех детей container'а на значения delta
    /// </summary>
    protected void MoveChilds(Transform obj, Vector2 delta)
    {
        Vector3 movePosition = new Vector3(delta.x, delta.y, 0);

        foreach (Transform child in obj)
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
    protected Rect GetRectTransform(Transform obj)
    {
        if (obj)
        {
            RectTransform rectTransform = obj.GetComponent<RectTransform>();
            
            if (rectTransform)
            {
                Rect rect = rectTransform.rect;
                rect.position = new Vector2(rect.position.x + rectTransform.localPosition.x, rect.position.y + rectTransform.localPosition.y);
                return rect;
            }
        }

        return new Rect();
    }

    /// <summary>
    /// возвращает объединение объектов RectTransform
    /// </summary>
    protected Rect AddRectTransform(Transform obj, Rect rect)
    {
        return UnionRects(rect, GetRectTransform(obj));
    }

    /// <summary>
    /// возвращает объединение объектов Rect
    /// </summary>
    protected Rect UnionRects(Rect first, Rect second)
    {
        Rect rect = new Rect();
        rect.xMin = Mathf.Min(first.xMin, second.xMin);
        rect.xMax = Mathf.Max(first.xMax, second.xMax);
        rect.yMin = Mathf.Min(first.yMin, second.yMin);
        rect.yMax = Mathf.Max(first.yMax, second.yMax);
        return rect;
    }
}
