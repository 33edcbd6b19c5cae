/*
 * Runs the Bob collision check on trigger enter and stay, except while Bob's circle body moves
 * upward faster than 1 unit per second.
 */
using UnityEngine;
using Spine.Unity;

public class Campfire : BaseEnemy
{

    public override void configurateItem()
    {
        base.configurateItem();
    }

    protected override void OnEnterTrigger(Collider2D _collider)
    {
        base.OnEnterTrigger(_collider);

        if (BobController.instance.rigid_circle.velocity.y > 1)
            return;

        CheckCollisionBob(_collider);
    }

    protected override void OnStayTrigger(Collider2D _collider)
    {
        base.OnStayTrigger(_collider);

        if (BobController.instance.rigid_circle.velocity.y > 1)
            return;

        CheckCollisionBob(_collider);
    }
}
