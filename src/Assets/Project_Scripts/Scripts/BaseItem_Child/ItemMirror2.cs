/*
 * Mirror that reflects bullets and snaps each reflection to a single axis. Its rotatedBase turns
 * in one of two ways. If targetRotateAngle differs from the starting angle, it toggles between the
 * two. Otherwise it steps 45° from its nearest 45° position. While a turn runs, hitting bullets
 * crash, and the button is counter-rotated each frame. mainType shows the big or small child, and
 * the button appears only on big.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SelectionBase]
public class ItemMirror2 : BaseItem, IFixEditor
{
    /// <summary>
    /// Level sided configurate of something
    /// </summary>
    public float rotationSpeed = 1f;
    private float speedMultiply = 100f;

    public Transform rotatedBase;
    public bool CCW;
    private bool rotating;
    /// <summary>
    /// Base z angle recorded at configure time, truncated to an int.
    /// </summary>
    private int initRotateAngle;
    /// <summary>
    /// Alternate angle for RotateBase. When it equals the starting angle, RotateBase steps by 45°
    /// instead.
    /// </summary>
    public int targetRotateAngle;

    public enum MirrorType
    {
        big,
        small
    }

    public MirrorType mainType;

    Transform button;

    public override void configurateItem()
    {
        base.configurateItem();
        button = transform.Find("userButton");
        UpdateByType();
        initRotateAngle = (int)(rotatedBase.rotation.eulerAngles.z);
    }


    public override void BulletHit(ItemBullet bullet)
    {
        Vector3 dir = bullet.GetComponent<ItemBullet>().GetVelocity();
        dir = dir.normalized;
        // Casts 0.5 units ahead against layer mask 4096 and, on a hit, moves the bullet back from
        // the hit point by its radius so it sits just outside the surface.
        RaycastHit2D hit = Physics2D.Raycast(bullet.transform.position, dir, 0.5f, 4096);
        if (hit.collider != null)
            bullet.transform.position = new Vector3(hit.point.x, hit.point.y) - dir.normalized * bullet.GetCollider().radius;

        if (rotating == true)
        {
            bullet.Crash();
            return;
        }

        // After a bounce the bullet no longer counts as Bob's, and this mirror becomes its owner.
        if (bullet.IsBobBullet)
            bullet.IsBobBullet = false;

        Vector2 vel = bullet.GetVelocity();
        vel = GetAngleVector(vel);
        bullet.SetVelocity(vel);
        bullet.ownerBaseItem = this;
    }
    public Vector2 GetVector(Vector2 velocity)
    {
        return GetAngleVector(velocity);
    }
    Vector2 GetAngleVector(Vector2 velocity)
    {
        Vector3 mirrorDir = rotatedBase.right;
        Vector2 reflected = Vector2.Reflect(velocity, mirrorDir);
        float dot = Vector3.Dot(Vector3.up, (Vector3)(reflected.normalized));
        // Keeps one axis only. A nearly horizontal reflection (|dot with up| < 0.1) keeps x,
        // anything else keeps y. For example, (0.7,0.7) gives dot 0.707, so the result is (0,0.7),
        // and (1,0.05) gives (1,0).
        float newComponent = Mathf.Abs(dot) < 0.1f ? reflected.x : reflected.y;
        return Mathf.Abs(dot) < 0.1f ? (Vector2)Vector3.right * newComponent : (Vector2)Vector3.up * newComponent;
    }
    private IEnumerator Rotate(float angle)
    {
        rotating = true;
        // The target is an absolute z angle, not an offset.
        Quaternion target = Quaternion.Euler(0, 0, angle);
        while (true)
        {

            rotatedBase.rotation = Quaternion.RotateTowards(rotatedBase.rotation,
                target, Time.deltaTime * rotationSpeed * speedMultiply);
            CorrectButton();
            if (Mathf.Abs(rotatedBase.rotation.eulerAngles.z - target.eulerAngles.z) < 0.1f)
            {
                break;
            }

            yield return null;
        }

        rotating = false;
    }

    public void RotateBase()
    {
        if (rotating == false)
        {
            int targetAngle = initRotateAngle;
            Quaternion current = rotatedBase.rotation;
            Quaternion initRotation = Quaternion.Euler(0, 0, initRotateAngle);

            // Toggle mode: if the base is within 1° of its start, it goes to targetRotateAngle;
            // otherwise it goes back to the start.
            if (initRotateAngle != targetRotateAngle)
            {
                float delta = Quaternion.Angle(current, initRotation);
                if (delta < 1f)
                    targetAngle = targetRotateAngle;
            }
            else
            {
                targetAngle = GetNextAngle();
            }

            StartCoroutine(Rotate(targetAngle));
        }

    }
    public int GetNextAngle()
    {
        // Adds 45 when CCW is set, otherwise subtracts 45. For example, a base at 90 turns to 45.
        return CorrectRotation() + (CCW ? 45 : -45);
    }
    private int CorrectRotation()
    {
        int current = (int)rotatedBase.rotation.eulerAngles.z;
        // Truncates, then rounds to the nearest multiple of 45. For example, 44.6 becomes 44, then
        // 0.98 rounds to 1, giving 45; 22 gives 0.49, which rounds to 0.
        current = Mathf.RoundToInt(current / 45f) * 45;
        // Also snaps the base to that angle at once, before the turn starts.
        rotatedBase.rotation = Quaternion.Euler(0, 0, current);
        return current;
    }

    public void UpdateByType()
    {
        Transform big = transform.Find("big");
        Transform small = transform.Find("small");
        if (button == null)
        {
            button = transform.Find("userButton");
        }
        big.gameObject.SetActive(mainType == MirrorType.big);
        small.gameObject.SetActive(mainType == MirrorType.small);
        button.gameObject.SetActive(mainType == MirrorType.big);
    }
    public void EditorFix()
    {
        UpdateByType();
    }

    public void SetTargetRotate()
    {
        // Stores the current base angle as the toggle target.
        targetRotateAngle = (int)rotatedBase.rotation.eulerAngles.z;
    }

    public void CorrectButton()
    {
        if (button == null)
        {
            button = transform.Find("userButton");
        }
        // The button's local rotation is set to the inverse of the base's world rotation on every
        // frame of a turn.
        button.localRotation = Quaternion.Inverse(rotatedBase.rotation);
    }
}
