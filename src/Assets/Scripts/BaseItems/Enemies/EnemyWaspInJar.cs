/*
 * A wasp sealed in a jar, freed by a shot, that flies at Bob. BulletHit breaks the jar once and
 * plays the release animation. When that completes, OnWaspAway starts the FlyToBob homing
 * coroutine, which begins the attack. Attack events in OnEvent drive Bob's fight and bitten
 * states. Pausing freezes the homing loop through isPause. Checkpoints save the wasp's position
 * and Spine state.
 */
using Spine.Unity;
using UnityEngine;
using Spine;
using System.Collections;

public class EnemyWaspInJar : BaseEnemy, ICheckpoint
{
    public float DelayBobsDead = 1;
    SkeletonAnimation wasp;
    SkeletonAnimation jar;

    /// <summary>
    /// Set once the jar breaks so later hits are ignored. Restore clears it.
    /// </summary>
    private bool IsCrashJar;
    private bool isPause;
    private Vector3 pos_s;

    public override void configurateItem()
    {
        base.configurateItem();
        wasp = transform.Find("wasp").GetComponent<SkeletonAnimation>();
        jar = transform.Find("jar").GetComponent<SkeletonAnimation>();
        LevelCheckpointService.Instance.onRestore += CheckpointRestore;
        LevelCheckpointService.Instance.onSave += CheckpointSave;
    }

    public override void BulletHit()
    {
        if (IsCrashJar)
            return;
        if (LevelCheckpointService.Instance.restoreType == LevelCheckpointService.RestoreType.OnlyBob)
        {
            CheckpointSave();
            LevelCheckpointService.Instance.AddItemToRestoredList(this);
        }

        IsCrashJar = true;
        // The flip depends on which side of the wasp Bob stands.
        wasp.Skeleton.FlipX = BobController.instance.transform.position.x < wasp.transform.position.x;
        jar.AnimationState.SetAnimation(0, "destroy", false);
        wasp.AnimationState.SetAnimation(0, "fetch away", false);
        wasp.AnimationState.Complete += OnWaspAway;
        LeanTween.moveLocalY(wasp.gameObject, 1.5f, 0.7f);
        PlaySound("Bee_FlyingOutFromHive");
    }

    private void OnWaspAway(TrackEntry trackEntry)
    {
        wasp.AnimationState.Complete -= OnWaspAway;
        wasp.AnimationState.SetAnimation(0, "fly", true);

        // The wasp moves to a front sorting layer while flying. Restore puts it back on
        // Characters.
        wasp.GetComponent<MeshRenderer>().sortingLayerName = "First-Line";

        StartCoroutine(FlyToBob());
    }


    IEnumerator FlyToBob()
    {
        Transform bob = BobController.instance.transform;
        var tr = wasp.transform;
        Vector3 vel = Vector3.zero;
        float distance = 1000;
        float speed = 1;
        // Each frame covers deltaTime * speed of the remaining gap to a point 0.5 above Bob. Speed
        // rises by 2 per second, from 1 at the start to 3 after one second. The loop ends within
        // 0.5 of that point.
        while (distance > 0.5f)
        {
            while (isPause)
                yield return null;
            tr.position = Vector3.Lerp(tr.position, bob.position + Vector3.up * 0.5f,
                Time.deltaTime * speed);
            speed += Time.deltaTime * 2;
            distance = Vector3.Distance(tr.position, bob.position + Vector3.up * 0.5f);
            yield return null;
        }

        // side is 1 when Bob is to the wasp's right, and the wasp is then placed 0.5 to Bob's
        // left, keeping the side it arrived from.
        int side = bob.position.x - tr.position.x > 0 ? 1 : -1;
        if (BobController.instance.isFailed)
        {
            LeanTween.move(wasp.gameObject, Vector3.up * 20 + Vector3.right * 10 * side, 5f);
            yield break;
        }

        tr.position = bob.position + Vector3.up * 0.5f - Vector3.right * 0.5f * side;
        BobController.instance.StopMoving();
        BobController.instance.isBlocked = true;
        wasp.AnimationState.ClearTracks();
        wasp.AnimationState.SetAnimation(0, "attack", false);
        wasp.AnimationState.Complete += OnEndAttack;
        // Removing before adding keeps OnEvent subscribed only once.
        wasp.AnimationState.Event -= OnEvent;
        wasp.AnimationState.Event += OnEvent;
    }


    private void OnEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (BobController.instance.isFailed)
            return;
        if (e.Data.Name == "change_bob_fight")
        {
            PlaySound("Bob_DieBeeAttack");
            BobController.instance.bob_animation.AnimationState.SetAnimation(0, "bob_fight_with_bee", true);
        }

        if (e.Data.Name == "change_bob_bitten")
        {
            BobController.instance.BittenByWasp();
        }
    }

    private void OnEndAttack(TrackEntry trackEntry)
    {
        wasp.AnimationState.Complete -= OnEndAttack;
    }

    protected override void OnPause(bool IsPause)
    {
        base.OnPause(IsPause);
        isPause = IsPause;
    }

    public void CheckpointSave()
    {
        pos_s = wasp.transform.position;
        GetComponent<SpineAnimationCheckpointRestore>().Store();
    }

    public void CheckpointRestore()
    {
        // The homing coroutine, tweens and pending release handler are stopped so none can move
        // the wasp after the restore.
        StopAllCoroutines();
        LeanTween.cancel(wasp.gameObject);
        wasp.AnimationState.Complete -= OnWaspAway;
        wasp.transform.position = pos_s;
        wasp.GetComponent<MeshRenderer>().sortingLayerName = "Characters";
        GetComponent<SpineAnimationCheckpointRestore>().Restore();
        IsCrashJar = false;
    }

    private void OnDestroy()
    {
        LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
        LevelCheckpointService.Instance.onSave -= CheckpointSave;
    }
}
