/*
 * Makes a platform that moves along its path when the player touches it, and animates it with
 * Spine as it does. Any finger press that overlaps TouchCollider on LayerTouch calls ToMove, which
 * plays soundName. The OnStart and OnFinish actions of the base class switch the skeleton between
 * its start, move, finish and static clips.
 */
using UnityEngine;

using Spine.Unity;

[SelectionBase()]
public class ItemMovableStone : ItemMovablePlatform
{
  [SerializeField]
  private SkeletonAnimation _animation;

  public string soundName;

  public override void configurateItem()
  {
    base.configurateItem();
    if (_animation == null)
    {
      _animation = transform.Find("graphics").GetComponent<SkeletonAnimation>();
    }

    // The base class calls OnStart at the start of every run, including a reversal, so the start
    // clip replays each time.
    OnStart += OnStartMoving;
    OnFinish += OnFinishMoving;
  }

  protected override void AddLevelItemEvents()
  {
    base.AddLevelItemEvents();
    // Subscribes to every finger press in the scene. The overlap test in the handler narrows it to
    // this item.
    Lean.Touch.LeanTouch.OnFingerDown += LeanTouch_OnFingerDown;
  }

  protected override void RemoveLevelItemEvents()
  {
    base.RemoveLevelItemEvents();
    Lean.Touch.LeanTouch.OnFingerDown -= LeanTouch_OnFingerDown;
  }

  private void LeanTouch_OnFingerDown(Lean.Touch.LeanFinger finger)
  {
    if (IsLevelOnPause)
      return;
    if (GetOverlap(finger, TouchCollider, LayerTouch))
    {
      ToMove();
    }
  }

  protected override void ToMove()
  {
    base.ToMove();

    // The sound plays even when base.ToMove returns early because there are no waypoints.
    PlaySound(soundName);
  }

  public void StartMove()
  {
    ToMove();
  }
  /// <summary>
  /// Clears all tracks, then sets the clip on the last existing track, or on track 0 when there are
  /// none. Update(0f) applies the new pose in the same frame.
  /// </summary>
  void changeAnimState(Spine.Unity.SkeletonAnimation animation, string newState, bool loop)
  {
    animation.ClearState();
    int trackIndex = animation.state.Tracks.Count - 1;
    if (trackIndex < 0)
    {
      trackIndex = 0;
    }
    animation.state.SetAnimation(trackIndex, newState.ToString(), loop);
    animation.Update(0f);
  }

  private void OnFinishMoving()
  {
    changeAnimState(_animation, "finish", false);
    // Each Complete handler removes itself when it runs, so it fires only once per clip.
    _animation.state.Complete += TurnToStaticState;
  }

  private void TurnToStaticState(Spine.TrackEntry trackEntry)
  {
    changeAnimState(_animation, "static", true);
    _animation.state.Complete -= TurnToStaticState;
  }

  private void OnStartMoving()
  {
    // The start clip plays at triple speed. TurnToMovingState puts the speed back to 1.
    _animation.timeScale = 3f;
    changeAnimState(_animation, "start", false);
    _animation.state.Complete += TurnToMovingState;
  }

  private void TurnToMovingState(Spine.TrackEntry trackEntry)
  {
    _animation.timeScale = 1f;
    changeAnimState(_animation, "move", true);
    _animation.state.Complete -= TurnToMovingState;
  }

  void OnDestroy()
  {
    OnStart -= OnStartMoving;
    OnFinish -= OnFinishMoving;
  }
}
