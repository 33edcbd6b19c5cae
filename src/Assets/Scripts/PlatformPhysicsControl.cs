/*
 * Makes bodies belonging to a BobController that stand in this trigger follow the platform's
 * vertical velocity, and its horizontal velocity too while the player is stopped. Entering bodies
 * are registered, a coroutine applies the velocity at the end of each frame, and it stops once the
 * last body leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformPhysicsControl : MonoBehaviour
{
    public Rigidbody2D myRb;

    public bool work;

    public List<Rigidbody2D> myObjects = new List<Rigidbody2D>();

    void Start()
    {
        
    }

    void OnTriggerEnter2D(Collider2D col)
    {
		if(col.GetComponentInParent<BobController>() == null)
			return;
		
		var rb = col.GetComponentInParent<Rigidbody2D>();
        if (rb == null)
            return;
        
        if (myObjects.Contains(rb))
            return;
        
        myObjects.Add(rb);
        
        if(!work)
            StartCoroutine(Working());
    }

    void OnTriggerExit2D(Collider2D col)
    {
        var rb = col.GetComponentInParent<Rigidbody2D>();
        
        // A body with several colliders can fire exit while still touching this trigger, so it
        // stays registered until it no longer touches it.
        if (!myObjects.Contains(rb) || rb.IsTouching(GetComponent<Collider2D>()))
            return;
        
        myObjects.Remove(rb);
        if (myObjects.Count == 0)
        {
            StopAllCoroutines();
            work = false;
        }
    }

    System.Collections.IEnumerator Working()
    {
        work = true;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            foreach (var rb in myObjects)
            {
                if (rb == null || Level.Instance.IsPauseLevel)
                    continue;
                var isStop = BobController.instance.isStopped;
              rb.velocity = new Vector2( isStop ? myRb.velocity.x : rb.velocity.x ,myRb.velocity.y);
            }
        }
    }
}
