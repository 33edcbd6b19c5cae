/*
 * A rolling enemy that waits for Bob, then charges and explodes on impact. Update dispatches on
 * currentState. In Idle, rays left and right look for Bob, and FindTarget switches to Angry. Angry
 * counts angryTime down, then switches to Move. In Move, the physics body spins while a ray ahead
 * looks for Bob, a solid level item or an enemy. Any such hit calls DestroyMe, which hits
 * everything within explosionRadius and then the rocket itself. The sprite is red while the rocket
 * is angry and blue while it moves.
 */
using UnityEngine;

public class EnemyRocket : BaseEnemy
{
    public enum TurnMove
    {
        Right,
        Left,
    }


    public enum AarghState
    {
        Idle,
        Angry,
        Move,
        Explosion,
    }

    public TurnMove currentTurn;
    public AarghState currentState;
    public float angryTime;
    /// <summary>
    /// Seconds left in the Angry state, reset from angryTime by FindTarget.
    /// </summary>
    [Space(20)] private float deltaAngryTime;
    private SpriteRenderer graphics;
    public float LeftRayLenght = 1;
    public float RightRayLenght = 1;
    public float ForwardRayLenght = 0.6f;
    public float maxSpeed = 1;
    public float accelerate = 1;
    public float speed;
    private int speedModificator = 100;
    /// <summary>
    /// 1 for a left charge and -1 for a right one. It sets the spin sign in UpdateMoving and flips
    /// the forward ray.
    /// </summary>
    private int side = 1;
    public float explosionRadius = 1;
    public LayerMask MaskExplosion;
    /// <summary>
    /// Colliders caught by the last DestroyMe call. UpdateExplosion reads them, so DestroyMe must
    /// have run first.
    /// </summary>
    private Collider2D[] explosionColliders;

    public override void configurateItem()
    {
        base.configurateItem();
        graphics = transform.Find("graphics").GetComponent<SpriteRenderer>();
        rigid = null;
        // Physics come from the Rigidbody2D on the physics child, which replaces the base rigid
        // reference.
        rigid = transform.Find("physics").GetComponent<Rigidbody2D>();
    }

    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();
    }

    void Update()
    {
        if (!CanUpdate)
            return;
        switch (currentState)
        {
            case AarghState.Idle:
                UpdateIdle();
                break;
            case AarghState.Move:
                UpdateMoving();
                break;
            case AarghState.Angry:
                UpdateAngry();
                break;
            case AarghState.Explosion:
                UpdateExplosion();
                break;
        }
    }

    void UpdateIdle()
    {
        RaycastHit2D[] leftHits = CheckRayCollision(-transform.right, LeftRayLenght);
        RaycastHit2D[] rightHits = CheckRayCollision(transform.right, RightRayLenght);
        // Left is checked first, so if Bob is on both sides the rocket charges left.
        if (leftHits != null)
        {
            for (int i = 0; i < leftHits.Length; i++)
            {
                if (CollisionBob(leftHits[i].collider))
                {
                    FindTarget(TurnMove.Left);
                    return;
                }
            }
        }

        if (rightHits != null)
        {
            for (int i = 0; i < rightHits.Length; i++)
            {
                if (CollisionBob(rightHits[i].collider))
                {
                    FindTarget(TurnMove.Right);
                    return;
                }
            }
        }
    }

    void UpdateMoving()
    {
        // With accelerate 1 and maxSpeed 1, speed is 0.5 after 0.5 s, giving 0.5 * 100 * 1 = 50
        // degrees per second. It caps at 100 after 1 s. Positive angular velocity is
        // counter-clockwise in Unity 2D.
        speed += accelerate * Time.deltaTime;
        speed = Mathf.Clamp(speed, 0, maxSpeed);
        rigid.angularVelocity = speed * speedModificator * side;
        UpdateForwardMovingRaycast();
    }

    void UpdateAngry()
    {
        if (deltaAngryTime > 0)
        {
            deltaAngryTime -= Time.deltaTime;
        }
        else
        {
            currentState = AarghState.Move;
            graphics.color = Color.blue;
        }
    }

    private void UpdateForwardMovingRaycast()
    {
        RaycastHit2D[] hit = CheckRayCollision(transform.right * -side, ForwardRayLenght);
        if (hit != null && !IsDead)
        {
            for (int i = 0; i < hit.Length; i++)
            {
                // The ray starts at the rocket's centre, so its own child colliders are hit and
                // must be skipped.
                if (hit[i].collider.transform.parent != null &&
                    hit[i].collider.transform.parent.gameObject == gameObject)
                    continue;
                if (CollisionBob(hit[i].collider) || OtherCollision(hit[i].collider) || EnemyCollision(hit[i].collider))
                {
                    DestroyMe();
                    return;
                }
            }
        }
    }

    private void UpdateExplosion()
    {
        // For each collider in the blast, a ray towards it counts as blocked when there are more
        // than two hits and one is a non-trigger collider other than the target. Triggers are
        // passed over unless they belong to Bob.
        foreach (var collider2D in explosionColliders)
        {
            if (collider2D.transform.parent != null && collider2D.transform.parent.gameObject == gameObject)
                continue;
            bool isWall = false;
            Vector3 dir = collider2D.transform.position - transform.position;
            var hits = Physics2D.RaycastAll(transform.position, dir, explosionRadius, MaskExplosion);
            if (hits.Length > 2)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].collider.isTrigger && !CollisionBob(hits[i].collider))
                        continue;
                    if (hits[i].collider == collider2D)
                        continue;
                    isWall = true;
                    break;
                }
            }

            if (isWall == false)
            {
                if (CollisionBob(collider2D))
                {
                    Debug.Log("Dsfsfsdf");
                }
            }
        }
    }

    bool OtherCollision(Collider2D coll)
    {
        // A non-trigger collider counts as an obstacle when it is Debug-tagged or its parent is
        // tagged Items.
        if (coll.transform.tag.Contains("Debug"))
        {
            if (coll.name.Contains("collider") || coll.GetComponent<Collider2D>())
            {
                if (coll.GetComponent<Collider2D>().isTrigger == false)
                {
                    return true;
                }
            }
        }

        if (coll.transform.parent != null && coll.transform.parent.tag.Contains("Items"))
        {
            if (coll.transform.GetComponent<Collider2D>())
            {
                if (coll.GetComponent<Collider2D>().isTrigger == false)
                {
                    return true;
                }
            }
        }

        return false;
    }

    bool EnemyCollision(Collider2D coll)
    {
        // This is narrower than OtherCollision, because the Items-tagged parent must also carry a
        // BaseEnemy.
        if (coll.transform.parent != null && coll.transform.parent.tag.Contains("Items"))
        {
            if (coll.transform.parent.GetComponent<BaseEnemy>() &&
                coll.transform.GetComponent<Collider2D>())
            {
                if (coll.GetComponent<Collider2D>().isTrigger == false)
                {
                    return true;
                }
            }
        }

        return false;
    }

    void DestroyMe()
    {
        // The blast uses no layer mask, so every collider within explosionRadius is tested.
        explosionColliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius);
        foreach (var collider2D in explosionColliders)
        {
            CheckCollisionBob(collider2D);
            if (EnemyCollision(collider2D))
                if (collider2D.transform.parent.GetComponent<BaseEnemy>())
                {
                    collider2D.transform.parent.GetComponent<BaseEnemy>().BulletHit();
                }
        }
        // The rocket hits itself last, after damaging everything around it.
        BulletHit();
    }

    void FindTarget(TurnMove turn)
    {
        currentState = AarghState.Angry;
        currentTurn = turn;
        if (currentTurn == TurnMove.Left)
        {
            side = 1;
        }
        else if (currentTurn == TurnMove.Right)
        {
            side = -1;
        }

        speed = 0;
        // Speed restarts at zero, so each charge builds up from rest after the angry delay.
        deltaAngryTime = angryTime;
        graphics.color = Color.red;
    }

    private RaycastHit2D[] CheckRayCollision(Vector2 turnVector, float distance)
    {
        Debug.DrawRay(transform.position, turnVector * distance, Color.red);
        return Physics2D.RaycastAll(transform.position, turnVector, distance);
    }
}
