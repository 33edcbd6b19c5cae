/*
 * Paired bricks where exactly one is meant to be shown. Tapping a shown brick hides it and shows
 * its partner: colliders are toggled, an appear or disappear animation plays and EVENT_SWITCHED is
 * sent for each brick. A brick with no partner deactivates itself. Checkpoints save isActive and
 * restore it by running configurateItem again, which applies the matching static animation.
 */
using UnityEngine;
using Spine.Unity;

[SelectionBase]
public class ItemMagicBrick : BaseItem, ICheckpoint
{
    #region Properties
    /// <summary>
    /// Enum names are used directly as Spine animation names.
    /// </summary>
    public enum Animations
    {
        no_unit,
        unit_has,
        appears,
        disappears
    }

    public static int EVENT_SWITCHED;

    [Tooltip("This stores the layers we want the raycast/overlap to hit (make sure this GameObject's layer is included!)")]
    public LayerMask LayerTouch = Physics2D.DefaultRaycastLayers;

    public ItemMagicBrick other;
    
    private bool isBlock;
    //do not use isActive it uses in lean touch
    public bool isActive = true;
    /// <summary>
    /// Applied only in configurateItem, where it hides the touch collider.
    /// </summary>
    public bool isLock = false;
    private Collider2D touchCollider;
    private SkeletonAnimation graphics;

    private Collider2D physicCollider;


    public Animations currentAnim = Animations.unit_has;

    private bool cpIsActive;
    #endregion

    #region Configurate
    /// <summary>
    /// Level sided configurate of something
    /// </summary>
    public override void configurateItem()
    {
        base.configurateItem();
        // A brick without a partner turns itself off before any child lookups.
        if (other == null)
        {
            gameObject.SetActive(false);
            return;
        }
        
        touchCollider = transform.Find("touch").GetComponent<BoxCollider2D>();
        physicCollider = transform.Find("physics").GetComponent<BoxCollider2D>();
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        // Uses static animations rather than transitions, so a checkpoint restore snaps to the
        // saved state.
        if(isActive == false){
            SetAnimation(Animations.no_unit);
        }else{
            SetAnimation(Animations.unit_has);
        }
        EnableTouch(isActive);
        EnablePhysic(isActive);
        if(isLock){
            touchCollider.gameObject.SetActive(false);
        }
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

    public void SetAnimation(Animations anim)
    {
        currentAnim = anim;
        graphics.AnimationName = currentAnim.ToString();

    }
    

    #region Events
    private void LeanTouch_OnFingerDown(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause == true)
            return;

        // An inactive brick's touch object is disabled, so only the shown brick can start a swap.
        if (GetOverlap(finger, touchCollider, LayerTouch))
            {
                SwitchBrick(false);
                
                other.SwitchBrick(true);
            }
    }
    
    #endregion
    
    public void EnableTouch(bool value)
    {
        touchCollider.gameObject.SetActive(value);
    }

    public void EnablePhysic(bool value)
    {
        physicCollider.gameObject.SetActive(value);
    }

    /// <summary>
    /// Sets the flag, both colliders and the event together so all three stay in step.
    /// </summary>
    public void SwitchBrick(bool value)
    {
        isActive = value;
        EnableTouch(value);
        EnablePhysic(value);
        SendEventType(EVENT_SWITCHED, "SwitchBrick");
        if(value){
            SetAnimation(Animations.appears);            
        }else{
            SetAnimation(Animations.disappears);
        }
    }
    /// <summary>
    /// chekpoint
    /// </summary>
    public void CheckpointSave()
    {
        cpIsActive = isActive;
    }
    public void CheckpointRestore()
    {
        isActive = cpIsActive;
        // Runs the whole setup again, including base.configurateItem and the child lookups.
        configurateItem();
    }
}
