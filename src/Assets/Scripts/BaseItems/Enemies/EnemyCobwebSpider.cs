/*
 * An enemy with no behaviour of its own: entering or staying in its trigger runs the base
 * handling, then checks whether the collider is Bob.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Animation = Spine.Animation;

public class EnemyType3 : BaseEnemy
{
    public override void configurateItem()
    {
        base.configurateItem();
    }


    protected override void OnEnterTrigger(Collider2D _collider)
    {
        base.OnEnterTrigger(_collider);
        CheckCollisionBob(_collider);
    }

    protected override void OnStayTrigger(Collider2D _collider)
    {
        base.OnStayTrigger(_collider);
        CheckCollisionBob(_collider);
    }
}
