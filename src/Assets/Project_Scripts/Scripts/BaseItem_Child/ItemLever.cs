/*
 * Lever that flips sides when tapped. A tap on its touch collider, while the level is not paused
 * and the lever is not locked, calls SwitchLever. SwitchLever toggles Side, plays a sound and
 * sends EVENT_SWITCHED. Update then rotates the "part" skeleton toward +35° for Right or -35° for
 * Left at 200° per second. configurateItem finds the child objects, applies the Skin name to both
 * skeletons and seeds the current angle from Side.
 */
using UnityEngine;
using Spine.Unity;

[SelectionBase]
public class ItemLever : BaseItem, IFixEditor
{
    #region Properties
    /// <summary>
    /// Resting z rotation in degrees: positive for Right, negative for Left.
    /// </summary>
    const int LEVER_ANGLE = 35;

    public static int EVENT_SWITCHED;

    public enum SideType
    {
        Right = 0,
        Left = 1
    }

    public enum SkinColor
    {
        blue,
        green,
        purple,
        red,
        yellow
    }

    public SideType Side;
    public SkinColor Skin;

    /// <summary>
    /// Cleared only by SetLocked. It blocks taps, but a direct SwitchLever call still switches.
    /// </summary>
    private bool IsActive = true;


    /// <summary>
    /// Graphics (Parts)
    /// </summary>
    private SkeletonAnimation graphics, lever;

    /// <summary>
    /// Touch Collider of the Lever
    /// </summary>
    private Collider2D TouchCollider;
    
    private Vector3 targetPosition;
    private Vector3 targetRotation;

    private bool animated;
    private float currentZAngel;
    #endregion

    #region Configurate
    /// <summary>
    /// Level sided configurate of something
    /// </summary>
    public override void configurateItem()
    {
        base.configurateItem();

        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        lever = transform.Find("part").GetComponent<SkeletonAnimation>();
        print(lever);
        // Enum names are used as Spine skin names, so they must match the skins in the skeleton
        // data.
        graphics.initialSkinName = Skin.ToString();
        lever.initialSkinName = Skin.ToString();

        graphics.Skeleton.SetSkin(Skin.ToString());
        lever.Skeleton.SetSkin(Skin.ToString());

        TouchCollider = transform.Find("touch").GetComponent<BoxCollider2D>();
    

        // Starts the animation from the current side's resting angle rather than from 0.
        currentZAngel =Side == SideType.Right ? LEVER_ANGLE : - LEVER_ANGLE;
    }


    #endregion

    #region Add/Remove events
    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();
        // LeanTouch.OnFingerDown is a static event, and the same handler is removed in
        // RemoveLevelItemEvents.
        Lean.Touch.LeanTouch.OnFingerDown += OnFingerDown;
    }

    protected override void RemoveLevelItemEvents()
    {
        base.RemoveLevelItemEvents();
        Lean.Touch.LeanTouch.OnFingerDown -= OnFingerDown;
    }
    #endregion

    #region Events
    private void OnFingerDown(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause == true)
            return;

        if (IsActive == false)
            return;

        if (GetOverlap(finger, TouchCollider, LayerMask))
            {
                SwitchLever();
            }
    }

    private void Update()
    {
        if (animated)
        {
            // The new Side is read each frame, so a switch mid-turn reverses toward the other
            // angle. A full 70° swing takes 0.35 s.
            int angle = Side == SideType.Right ? LEVER_ANGLE : - LEVER_ANGLE;
            currentZAngel = Mathf.MoveTowards(
                currentZAngel,
                angle,
                Time.deltaTime * 200);
            lever.transform.localRotation = Quaternion.Euler(
                0,
                0,
                currentZAngel);
            // MoveTowards returns exactly the target once within one step, so this equality test
            // ends the animation.
            if (currentZAngel == angle)
            {
                animated = false;
            }
        }
        
    }

    #endregion
    /// <summary>
    /// Locks The Lever
    /// </summary>
    /// <param name="value">Is The Lever Locked ?</param>
    public void SetLocked(bool value)
    {
        IsActive = !value;
    }

    public void SwitchLever()
    {
        if (IsLevelOnPause == true)
            return;
        animated = true;
        // Side is flipped before Update reads it, which sets the direction of the turn.
        if (Side == SideType.Left)
        {
            Side = SideType.Right;
        }
        else if (Side == SideType.Right)
        {
            Side = SideType.Left;
        }

        PlaySound("LeverOne_Down");
        SendEventType(EVENT_SWITCHED, "Switched");
    }
    public void SetSide(SideType sideType)
    {
        // Only sets the part's rotation immediately; Side, currentZAngel and animated are left
        // unchanged.
        if (sideType == SideType.Left)
        {
            lever.transform.localRotation = Quaternion.Euler(0, 0, -LEVER_ANGLE);
        }
        else
        {
            lever.transform.localRotation = Quaternion.Euler(0, 0, LEVER_ANGLE);
        }
    }
    public void EditorFix()
    {
        
        Debug.Log("editorFix for lever");
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        lever = transform.Find("part").GetComponent<SkeletonAnimation>();
        lever.initialSkinName = Skin.ToString();
        graphics.initialSkinName = Skin.ToString();
        // Clears the data assets and reinitialises both skeletons so the new skin names take
        // effect.
        lever.SkeletonDataAsset.Clear();
        lever.Initialize(true);
        graphics.SkeletonDataAsset.Clear();
        graphics.Initialize(true);

    }


}
