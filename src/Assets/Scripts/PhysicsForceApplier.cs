/*
 * Adds impulse straight to the body's velocity, so the change is the same whatever the body's
 * mass.
 */
using UnityEngine;

public class PhysicsForceApplier : MonoBehaviour
{
    public Vector2 impulse;
    public Rigidbody2D body;

    public void ApplyImpulse()
    {
        if (body != null)
        {
            body.velocity += impulse;
        }
    }
}
