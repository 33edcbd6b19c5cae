/*
 * An exit that acts as either a door or a flag, chosen by mainType. As a door, BobEnter locks Bob
 * and tweens him into the doorway while shrinking him. It also plays a finish animation under Bob
 * and another over him, and the level completes when the under animation ends. As a flag it only
 * calls CompleteLevelTime. configurateItem must run first, because it caches both skeletons.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class ItemExitDoor : BaseItem
{
    public enum DoorType { door,flag }
    SkeletonAnimation graphics;
    SkeletonAnimation graphics_over;

    public DoorType mainType = DoorType.door;

    public override void configurateItem()
    {
        base.configurateItem();
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        graphics_over = transform.Find("graphics_over").GetComponent<SkeletonAnimation>();
    }

    internal void BobEnter()
    {
        if (mainType == DoorType.door)
        {
            BobController bob = BobController.instance;

            // Blocking input and turning off physics and colliders keeps Bob from being moved by
            // anything else during the tween.
            bob.isBlocked = true;
            bob.StopMoving();
            bob.TurnPhysics(false);
            bob.TurnAllColliders(false);
            Vector3 target = transform.position;
            // The target sits at z 3, slightly above the door, and one unit to the side Bob faces:
            // -1 if flipped, +1 if not.
            target.z = 3;
            target.y += 0.2f;
            target.x += bob.isFlipped ? -1 : 1;
            TransformUtil.setZ(BobController.instance.transform, 3);

            LeanTween.move(bob.gameObject, target, 2f);
            // The move runs from 0 to 2 s and the shrink from 0.5 to 2.5 s.
            LeanTween.scale(bob.gameObject, Vector3.zero, 2f).setDelay(0.5f);

            graphics.AnimationState.SetAnimation(0, "finish_work_under_bob", false);
            graphics_over.AnimationState.SetAnimation(0, "finish_work_over_bob", false);
            // Only the under-Bob skeleton's completion ends the level; the handler removes itself,
            // so this happens only once.
            graphics.state.Complete += OnAnimationEnd;

            PlaySound("door");
        }
        // This is a separate check rather than an else, but the two types exclude each other.
        if (mainType == ItemExitDoor.DoorType.flag)
        {
            Level.Instance.CompleteLevelTime();
        }
    }

    void OnAnimationEnd(TrackEntry trackEntry)
    {
        graphics.state.Complete -= OnAnimationEnd;
        Level.Instance.CompleteLevel();
        PlaySound("Bob_LevelComplete1");
    }

    protected override void OnPause(bool IsPause)
    {
        base.OnPause(IsPause);
        // Pausing sets both skeletons to timeScale 0, and resuming sets them to 1.
        float value = IsPause ? 0 : 1f;
        var lst = new List<SkeletonAnimation>();
        lst.Add(graphics);
        lst.Add(graphics_over);
        SetSkeletonsTimeScale(value, lst);
    }

    public void SwitchDoorType(DoorType doorType)
    {
        mainType = doorType;
        // The door shows the two skeleton children, and the flag shows the "flag" child instead.
        transform.Find("graphics").gameObject.SetActive(doorType == DoorType.door);
        transform.Find("graphics_over").gameObject.SetActive(doorType == DoorType.door);
        transform.Find("flag").gameObject.SetActive(doorType == DoorType.flag);
    }
}
