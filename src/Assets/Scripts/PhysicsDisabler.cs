/*
 * Turns every Collider2D on this object and all its descendants on or off at once; rigidbodies and
 * other components are left alone.
 */
using UnityEngine;

[SelectionBase]
public class PhysicsDisabler : BaseItem
{
    public void DisablePhysics()
    {
        SetPhysicsEnable(false);
    }

    public void EnablePhysics()
    {
        SetPhysicsEnable(true);
    }

    public void SetPhysicsEnable(bool value)
    {
        SetPhysicsEnable(this.transform, value, true);
    }

    protected void SetPhysicsEnable(Transform parent, bool value, bool recursive)
    {
        SetPhysicsEnableByTransform(parent, value);

        if (recursive)
        {
            foreach (Transform tr in parent)
            {
                SetPhysicsEnable(tr, value, recursive);
            }
        }
    }

    protected void SetPhysicsEnableByTransform(Transform obj, bool value)
    {
        // Objects without a Collider2D are skipped; objects with several have each one set.
        if (obj.GetComponent<Collider2D>())
        {
            foreach (Collider2D collider in obj.GetComponents<Collider2D>())
                collider.enabled = value;
        }
    }
}
