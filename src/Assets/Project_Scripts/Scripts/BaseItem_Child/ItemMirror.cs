/*
 * Mirror that reflects a velocity about the direction from its "vect" child to its own centre.
 * RotateEvent turns it by 90°, or by -90° when reverceRotate is set; requests made during a turn
 * are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[SelectionBase]
public class ItemMirror : BaseItem
{
    /// <summary>
    /// Level sided configurate of something
    /// </summary>
    public float rotationSpeed = 1f;
    /// <summary>
    /// rotationSpeed 1 gives 100° per second, so a 90° turn takes 0.9 s.
    /// </summary>
    private float speedMultiply = 100f;



    private Transform vectNorm;
    public bool reverceRotate;
    public override void configurateItem()
    {
        base.configurateItem();

        vectNorm = transform.Find("vect");
    }
    public Vector2 GetVector(Vector2 velocity)
    {
        return GetAngleVector(velocity);
    }
    Vector2 GetAngleVector(Vector2 velocity)
    {
        // Reflect expects a unit normal. For example, a normal of (0,1) turns a velocity of (1,-1)
        // into (1,1).
        Vector3 v = transform.position - vectNorm.position;

        Vector2 newNormal = v.normalized;
        return Vector2.Reflect(velocity, newNormal);
    }
    private bool rotating;
    public void RotateEvent()
    {

        if (rotating == false)
        {
            rotating = true;
            StartCoroutine(Rotate(transform.rotation, (!reverceRotate ? 90 : -90)));
        }
    }
    Quaternion startingRotation;
    private IEnumerator Rotate(Quaternion rotationAmount, float angle)
    {
        Quaternion target = Quaternion.Euler(rotationAmount.eulerAngles.x,
            rotationAmount.eulerAngles.y,
            rotationAmount.eulerAngles.z + angle);

        while (true)
        {

            transform.rotation = Quaternion.RotateTowards(transform.rotation,
                target, Time.deltaTime * rotationSpeed * speedMultiply);
            // Compares the z Euler angles of the current and target rotations, both in the 0–360
            // range, and stops within 0.1°.
            if (Mathf.Abs(transform.rotation.eulerAngles.z - target.eulerAngles.z) < 0.1f)
            {
                break;
            }

            yield return null;
        }
        rotating = false;
        yield return null;
    }
   
}
