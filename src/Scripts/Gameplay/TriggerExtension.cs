using System;
using UnityEngine;

// Put on a child collider: hands its trigger messages to the item that owns it
public class TriggerExtension : MonoBehaviour
{
    public event Action<Collider2D> OnTriggerEnter2D_Event;
    public event Action<Collider2D> OnTriggerStay2D_Event;
    public event Action<Collider2D> OnTriggerExit2D_Event;

    /// <summary>
    /// Unity sends these messages to this object's own collider. They are dropped when nothing has
    /// subscribed.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (OnTriggerEnter2D_Event != null) OnTriggerEnter2D_Event(other);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (OnTriggerStay2D_Event != null) OnTriggerStay2D_Event(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (OnTriggerExit2D_Event != null) OnTriggerExit2D_Event(other);
    }
}
