using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

// The UI elements under the pointer, topmost first, as the EventSystem's raycasters see them.
public static class ClickEvent
{
    public static List<RaycastResult> GetHoverUI()
    {
        List<RaycastResult> results = new List<RaycastResult>();
        if (EventSystem.current == null)
        {
            return results;
        }
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        EventSystem.current.RaycastAll(pointer, results);
        return results;
    }
}
