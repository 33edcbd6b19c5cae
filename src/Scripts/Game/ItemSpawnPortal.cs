/*
 * Brings Bob into the level through a portal. SpawnBob flips the portal to face Bob, places him at
 * the visible or hidden spawn point and plays the matching spring-in clip. It then freezes all his
 * rigidbodies and blocks his controller until his animation completes. After that it restores each
 * body's constraints and switches him to walking or to the in-sink static pose. Pausing stops both
 * portal skeletons.
 */
using Spine.Unity;
using Spine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SelectionBase()]
public class ItemSpawnPortal : BaseItem
{
  private SkeletonAnimation graphics;
  private SkeletonAnimation graphics_over;

  public override void OnAwakeItem()
  {
    base.OnAwakeItem();
    // Makes sure the portal object is active when the item wakes.
    gameObject.SetActive(true);
  }

  public override void configurateItem()
  {
    base.configurateItem();
    graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
    graphics_over = transform.Find("graphicsOver").GetComponent<SkeletonAnimation>();
    graphics.AnimationState.SetAnimation(0, "start_work_under_bob_new", false);
  }

  private void OnComplete(TrackEntry trackEntry)
  {
    gameObject.SetActive(false);
  }

  public void SpawnBob(Transform bob)
  {
    StartCoroutine(SpawningBob(bob));
  }

  IEnumerator SpawningBob(Transform bob)
  {
    // The portal's x scale is set to 1 when Bob is flipped, and to -1 otherwise.
    transform.localScale = new Vector3(BobController.instance.isFlipped ? 1 : -1, 1, 1);
    if (!BobController.instance.isStopped)
    {
      BobController.instance.changeAnimState(BobController.AnimStates.bob_spring_in_the_level);
    }
    else
    {
      BobController.instance.changeAnimState(BobController.AnimStates.bob_without_sink_spring_in_the_level);
    }

    // isStopped selects the hidden spawn point and the clips that go without the sink spring.
    string spawnPointName = BobController.instance.isStopped ? "spawnPointHidden" : "spawnPoint";
    bob.position = transform.Find(spawnPointName).position;
    BobController.instance.SetInitPos(bob.position);
    BobController.instance.bob_animation.AnimationState.Complete += OnBobComplete;
    StartCoroutine(FixBobPhysics(bob, bob.position));
    yield return null;
  }

  bool process;

  /// <summary>
  /// Fires on the next completion of any track on Bob's skeleton, then unsubscribes and releases
  /// FixBobPhysics.
  /// </summary>
  void OnBobComplete(TrackEntry trackEntry)
  {
    BobController.instance.bob_animation.AnimationState.Complete -= OnBobComplete;
    process = true;
  }

  /// <summary>
  /// Saves each rigidbody's constraints in a dictionary before setting FreezeAll, so each body gets
  /// its own value back afterwards.
  /// </summary>
  IEnumerator FixBobPhysics(Transform bob, Vector3 initPos)
  {
    process = false;
    BobController bobController = bob.GetComponent<BobController>();
    bobController.isBlocked = true;
    Rigidbody2D[] rbs = bob.GetComponentsInChildren<Rigidbody2D>();
    Dictionary<Rigidbody2D, RigidbodyConstraints2D> rbStates = new Dictionary<Rigidbody2D, RigidbodyConstraints2D>();
    foreach (var rb in rbs)
    {
      rbStates.Add(rb, rb.constraints);
      rb.constraints = RigidbodyConstraints2D.FreezeAll;
    }
    // Waits frame by frame until OnBobComplete sets process.
    while (!process)
    {
      yield return null;
    }

    bobController.isBlocked = false;
    foreach (var rb in rbs)
    {
      rb.constraints = rbStates[rb];
    }

    if (BobController.instance.isStopped)
    {
      BobController.instance.changeAnimState(BobController.AnimStates.in_sink_statics);
    }
    else
    {
      BobController.instance.changeAnimState(BobController.AnimStates.go);
    }
  }

  protected override void OnPause(bool IsPause)
  {
    base.OnPause(IsPause);

    // A time scale of 0 freezes both portal skeletons while paused, and 1 resumes them.
    float timeScale = IsPause ? 0 : 1;
    List<SkeletonAnimation> animations = new List<SkeletonAnimation>();

    animations.Add(graphics);
    animations.Add(graphics_over);

    SetSkeletonsTimeScale(timeScale, animations);
  }
}
