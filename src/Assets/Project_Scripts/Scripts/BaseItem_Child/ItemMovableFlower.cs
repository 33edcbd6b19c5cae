/*
 * Movable platform that starts its inherited move when its TouchCollider is tapped while the level
 * is not paused, or when StartMove is called. Either way it plays the flower sound after the base
 * ToMove. configurateItem finds the graphics child if no animation is assigned and adds the start
 * and finish handlers, which OnDestroy removes.
 */
using UnityEngine;
using Spine.Unity;

[SelectionBase]
public class ItemMovableFlower : ItemMovablePlatform
{

    [SerializeField]
    private SkeletonAnimation _animation;

    #region Configurate
    public override void configurateItem()
    {
        base.configurateItem();
        // A serialized animation takes priority; the child named "graphics" is only the fallback.
        if (_animation == null)
        {
            _animation = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        }
        OnStart += OnStartMoving;
        OnFinish += OnFinishMoving;
    }
    #endregion

    #region Add/Remove events
    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();

        Lean.Touch.LeanTouch.OnFingerDown += LeanTouch_OnFingerDown;
    }

    protected override void RemoveLevelItemEvents()
    {
        base.RemoveLevelItemEvents();

        Lean.Touch.LeanTouch.OnFingerDown -= LeanTouch_OnFingerDown;
    }
    #endregion

    #region Events
    private void LeanTouch_OnFingerDown(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause == true)
            return;
            
       // TouchCollider and LayerTouch come from ItemMovablePlatform.
       if (GetOverlap(finger, TouchCollider, LayerTouch))
            {
                ToMove();
            }
    }

    protected override void ToMove()
    {
        base.ToMove();
        PlaySound("Flower_Moving");
    }
    #endregion

    #region Public Functions
    public void StartMove()
    {
        ToMove();
    }
    #endregion

   

    private void changeAnimState(SkeletonAnimation animation, string newState, bool loop)
    {
        animation.ClearState();

        int trackIndex = animation.state.Tracks.Count - 1;
        if (trackIndex < 0)
            trackIndex = 0;

        animation.state.SetAnimation(trackIndex, newState.ToString(), loop);

        animation.Update(0f);
    }

    private void OnFinishMoving()
    {
    }

    private void OnStartMoving()
    {
    }

    private void OnDestroy()
    {
        // Removes the handlers that configurateItem added to the inherited events.
        OnStart -= OnStartMoving;
        OnFinish -= OnFinishMoving;
    }
}
