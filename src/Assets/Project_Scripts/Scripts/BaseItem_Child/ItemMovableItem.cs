/*
 * Movable platform that moves when its TouchCollider is tapped while the level is not paused, or
 * when StartMove is called. On awake it activates its own GameObject.
 */
using UnityEngine;

[SelectionBase]
public class ItemMovableItem : ItemMovablePlatform
{

    #region Configurate
    public override void OnAwakeItem()
    {
        base.OnAwakeItem();
        // GetComponents searches only this GameObject, so each item.gameObject is this object and
        // the loop activates it once per BaseItem component.
        foreach (var item in transform.GetComponents<BaseItem>())
        {
            item.gameObject.SetActive(true);
        }
    }
    public override void configurateItem()
    {
        base.configurateItem();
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
            
        if (GetOverlap(finger, TouchCollider, LayerTouch))
            {
                ToMove();
            }
    }
    #endregion

    #region Public Functions
    public void StartMove()
    {
        ToMove();
    }
    #endregion
}
