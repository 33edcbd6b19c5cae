/*
 * Raises Unity events for swipes. Each directional call first fires the shared onSwipe event and
 * then its own left or right event, so onSwipe listeners hear both directions.
 */
using UnityEngine;
using UnityEngine.Events;

public class BobEventsComponent : MonoBehaviour
{
    public UnityEvent onSwipe;
    public UnityEvent onSwipeToLeft;
    public UnityEvent onSwipeToRight;

    protected void DoSwipe()
    {
        if (onSwipe != null)
        {
            onSwipe.Invoke();
        }
    }

    public void DoSwipeToLeft()
    {
        DoSwipe();

        if (onSwipeToLeft != null)
        {
            onSwipeToLeft.Invoke();
        }
    }

    public void DoSwipeToRight()
    {
        DoSwipe();

        if (onSwipeToRight != null)
        {
            onSwipeToRight.Invoke();
        }
    }
}
