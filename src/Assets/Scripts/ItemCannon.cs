/*
 * Fires pooled cannonballs on a repeating timer and can catch balls that come back into its
 * muzzle. Every wake-up (configurateItem, TurnOn, Switch) goes through UpdateByState, which
 * cancels all running coroutines and, unless sleep is set, starts ShootTimer with BeforeShootTime.
 * Each shot then starts the next timer with ShootTime, so the chain runs until the item is
 * disabled, DisableShooting is called, sleep is set or Bob is dead when a shot comes due. BulletIn
 * decides whether an incoming ball is eaten or crashed. Eating forces sleep, which stops shooting,
 * until the catch animation completes and the previous sleep value is restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class ItemCannon : BaseItem, IFixEditor
{
    public GameObject Bullet;

    /// <summary>
    /// Delay before the first shot after the cannon wakes; ShootTime is the delay between later
    /// shots.
    /// </summary>
    public float BeforeShootTime;
    public float ShootTime = 1;

    public float spawnBulletTimeAfterShot;
    public float speed;

    /// <summary>
    /// Skeleton layers drawn below and above the ball, found by child name in configurateItem; they
    /// must exist before any shot or catch.
    /// </summary>
    SkeletonAnimation _animatorUnder;
    SkeletonAnimation _animatorOver;

    [HideInInspector]
    public Direct gunDirect;

    [HideInInspector]
    public bool sleep;
    [HideInInspector]
    public bool catching;

    List<GameObject> projectiles = new List<GameObject>();

    public enum Direct
    {
        RIGHT,
        LEFT,
        UP,
        DOWN
    }

    public override void configurateItem()
    {
        base.configurateItem();
        _animatorUnder = transform.Find("graphicsUnder").GetComponent<SkeletonAnimation>();
        _animatorOver = transform.Find("graphicsOver").GetComponent<SkeletonAnimation>();
        UpdateByState();
    }

    /// <summary>
    /// Counts only unpaused frame time, so a paused level stretches the wait; one extra frame
    /// passes after the timer before the shot.
    /// </summary>
    IEnumerator ShootTimer(float _time)
    {
        float timer = 0;
        while (true)
        {
            if (!Level.Instance.IsPauseLevel)
            {
                timer += Time.deltaTime;
                if (timer >= _time)
                    break;
            }
            
            yield return null;
        }
        yield return null;
        Shooting();
    }

    /// <summary>
    /// Returning here when Bob is dead ends the chain, because no new timer is started. Otherwise
    /// both layers play the shot, the under layer's completion returns both to static, and the next
    /// shot is scheduled.
    /// </summary>
    void Shooting()
    {
        if (BobController.instance.isDead)
            return;

        Shoot();
        _animatorOver.AnimationState.SetAnimation(0, "shoot_over", false);
        _animatorOver.Update(0);

        _animatorUnder.AnimationState.SetAnimation(0, "shoot_under", false);
        _animatorUnder.Update(0);

        _animatorUnder.state.Complete += OnCompleteShoot;

        StartCoroutine(ShootTimer(ShootTime));
    }

    void OnCompleteShoot(TrackEntry trackEntry)
    {
        // Unsubscribing first makes each shot's handler run once.
        _animatorUnder.state.Complete -= OnCompleteShoot;

        _animatorUnder.AnimationState.SetAnimation(0, "static", false);
        _animatorUnder.Update(0);

        _animatorOver.AnimationState.SetAnimation(0, "static", false);
        _animatorOver.Update(0);
    }

    public override void OnDisableItem()
    {
        base.OnDisableItem();
        StopAllCoroutines();
    }

    public void DisableShooting()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Velocity is transform.right times speed. UP and DOWN rotate the whole transform, so right
    /// already points that way. LEFT only rotates the physics child and flips the skeletons,
    /// leaving transform.right at (1, 0), so x is negated: speed 5 gives (-5, 0).
    /// </summary>
    void Shoot()
    {
        GameObject projectile = GetProjectile();

        projectile.GetComponent<ItemBullet>().Go(this);

        Vector3 direction = transform.right;

        if(gunDirect == Direct.LEFT)
        {
            direction.x *= -1;
        }

        projectile.GetComponent<Rigidbody2D>().velocity = direction * speed;
        PlaySound("Gun_Shot");
    }

    GameObject GetProjectile()
    {
        return Pool.instance.GetPoolObj("cannonProjectile", transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Flips and rotations are reset first so repeated calls never stack; RIGHT keeps the reset
    /// state.
    /// </summary>
    public void SetDirectionToTransform(Direct dir)
    {
        SkeletonAnimation[] sa = GetComponentsInChildren<SkeletonAnimation>();
        foreach(SkeletonAnimation s in sa)
        {
            s.Skeleton.FlipX = false;
        }

        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        Transform physics = transform.Find("physics");

        physics.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        switch (dir)
        {
            case Direct.LEFT:
                physics.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
                foreach (SkeletonAnimation s in sa)
                {
                    s.Skeleton.FlipX = true;
                }
                break;
            case Direct.UP:
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                break;
            case Direct.DOWN:
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
                break;
        }
    }

    public void TurnOn()
    {
        sleep = false;
        UpdateByState();
    }

    public void TurnOff()
    {
        sleep = true;
        UpdateByState();
    }

    public void Switch()
    {
        sleep = !sleep;
        UpdateByState();
    }

    void UpdateByState()
    {
        // Stopping every coroutine first keeps at most one ShootTimer chain alive, so waking twice
        // never doubles the fire rate.
        StopAllCoroutines();
        if (!sleep)
            StartCoroutine(ShootTimer(BeforeShootTime));
    }

    public void EditorFix()
    {
        SetDirectionToTransform(gunDirect);
    }

    public void BulletIn(ItemBullet bullet)
    {
        // A ball is entering the muzzle when its unit velocity points against the cannon. For a
        // RIGHT cannon, velocity (-3, 1) normalizes to about (-0.95, 0.32), and the dot -0.95
        // rounds to -1. It must also sit within 0.05 of the cannon's axis (y for horizontal, x for
        // vertical) to be eaten; otherwise it crashes.
        if (Mathf.RoundToInt(Vector2.Dot(bullet.GetVelocity().normalized, ConvertDirect(gunDirect))) == -1)
        {
            float offsetTolerance = 0.05f;

            if (gunDirect == Direct.LEFT || gunDirect == Direct.RIGHT)
            {
                if(Mathf.Abs(transform.position.y - bullet.transform.position.y) < offsetTolerance)
                {
                    EatBullet(bullet);
                }
                else
                {
                    bullet.Crash();
                }
            }
            else
            {
                if (Mathf.Abs(transform.position.x - bullet.transform.position.x) < offsetTolerance)
                {
                    EatBullet(bullet);
                }
                else
                {
                    bullet.Crash();
                }
            }
        }
        else
        {
            bullet.Crash();
        }
    }

    void EatBullet(ItemBullet bullet)
    {
        // A ball arriving during a catch is only hidden. Otherwise sleep is saved in lastState and
        // forced true, so UpdateByState stops shooting until OnCompleteCatch restores it.
        if (catching)
        {
            bullet.HideBullet();
            return;
        }

        catching = true;
        lastState = sleep;
        sleep = true;

        UpdateByState();

        _animatorOver.AnimationState.SetAnimation(0, "catch_cannonball_over", false);
        _animatorOver.Update(0);

        _animatorUnder.AnimationState.SetAnimation(0, "catch_cannonball_under", false);
        _animatorUnder.Update(0);

        _animatorUnder.state.Complete += OnCompleteCatch;

        bullet.HideBullet();
    }

    bool lastState;

    void OnCompleteCatch(TrackEntry trackEntry)
    {
        _animatorUnder.state.Complete -= OnCompleteCatch;

        // Restoring sleep and calling UpdateByState restarts from BeforeShootTime if the cannon
        // was awake before the catch.
        sleep = lastState;
        UpdateByState();

        catching = false;
    }

    /// <summary>
    /// Maps a direction to its world unit vector for the dot product in BulletIn.
    /// </summary>
    Vector2 ConvertDirect(Direct dir)
    {
        if (dir == Direct.RIGHT)
            return Vector2.right;
        else if (dir == Direct.LEFT)
            return -Vector2.right;
        else if (dir == Direct.UP)
            return Vector2.up;
        else if (dir == Direct.DOWN)
            return -Vector2.up;
        return Vector2.zero;
    }
}
