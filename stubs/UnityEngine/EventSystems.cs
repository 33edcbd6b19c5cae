// Stand-in for Unity (UnityEngine.EventSystems): pointer event types and the event system's raycast over UI graphics under a screen point.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }

        // Screen-space UI: every active, enabled raycast-target Graphic whose rect holds the point, last drawn first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var corners = new Vector3[4];
            var all = FindObjectsOfType<Graphic>();
            for (int i = all.Length - 1; i >= 0; i--)
            {
                var g = all[i];
                if (g == null || !g.enabled || !g.raycastTarget || !g.gameObject.activeInHierarchy || g.rectTransform == null) continue;
                g.rectTransform.GetWorldCorners(corners);
                Vector2 p = eventData.position;
                // Only the rect's world corners are compared with the point, so hits come out in
                // reverse find order with distance left at 0, while Unity asks its raycasters and
                // sorts the hits by depth.
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
