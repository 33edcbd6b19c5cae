/*
 * A two-state button item drawn with a Spine skeleton. Once its level events are added it listens
 * for finger down, and a touch on its touch collider presses it: the Pressed event is sent, the
 * graphics switch to the on animation and, for a return button, the next finger up releases it and
 * sends Unpressed. A button with IsReturnButton false stays pressed until UnPressed is called.
 * EditorFix applies the chosen skin color to the graphics.
 */
using Spine.Unity;
using UnityEngine;
using BitBenderGames;
using Lean.Touch;

[SelectionBase]
public class BaseUIItem : BaseItem, IFixEditor
{
    /// <summary>
    /// Names must match skin names in the Spine skeleton, since EditorFix passes the name as text.
    /// </summary>
    public enum SkinColor
    {
        blue,
        green,
        purple,
        red,
        yellow
    }


    public enum ButtonState
    {
        On,
        Off
    }
    // Button state
    public ButtonState buttonState = ButtonState.Off;
    // Button color
    public SkinColor Skin = SkinColor.red;

    // Touch collider
    public Collider2D TouchCollider;

    // Item Graphics
    SkeletonAnimation graphics;

    // Activation
    public bool IsActiveButton = true;
    // ReturnButton
    public bool IsReturnButton = true;

    // Has finger pressed
    public bool isPressed;

    // State control constant
    public const int EVENT_PRESSED = 0;
    /// <summary>
    /// Indices into BaseLevelItem.ItemEvents of the groups sent on press and on release.
    /// </summary>
    public const int EVENT_UNPRESSED = 1;
    
    // Configure item elements and set a default state
    public override void configurateItem() {
        base.configurateItem();

        // The touch collider and graphics come from children named "touch" and "graphics".
        TouchCollider = transform.Find("touch").GetComponent<BoxCollider2D>();
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();

        // A button starting Off sends Unpressed once; its animation is left alone because Toggle
        // skips an unchanged state.
        if (buttonState == ButtonState.Off)
            UnPressed();

    }
    
    // Add Logic method
    protected override void AddLevelItemEvents()
    {
		base.AddLevelItemEvents();
        // Finger down is heard only when the level item has events enabled; finger up is added per
        // press in Pressed.
        LeanTouch.OnFingerDown += OnFingerDown;	
	}
	
    // Remove Logic method
    protected override void RemoveLevelItemEvents()
    {
        base.RemoveLevelItemEvents();
        LeanTouch.OnFingerDown -= OnFingerDown;	
        LeanTouch.OnFingerUp -= OnFingerUp;
	}

    // Callback finger on item state

    private void OnFingerDown(Lean.Touch.LeanFinger finger)
    {                
        if (IsLevelOnPause) return;
        if (!IsActiveButton) return;
        // Further finger downs are ignored until release, so one touch presses once.
        if (isPressed) return;
        if(GetOverlap(finger, TouchCollider, LayerMask))
            Pressed();
    }

    // Callback finger off item state
    //////////////////////////////////////////////////////////////
    ///
    private void OnFingerUp(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause) return;
        UnPressed();
        
	}

    // Press item
    ///////////////////////////////////////////////////////////////
    public void Pressed() {
        if (IsLevelOnPause) return;
        // Presses are refused while a subclass coroutine runs.
        if (IsActiveCoroutine) return;

        SendEventType(EVENT_PRESSED, "Pressed");

        // A return button releases on the next finger up anywhere.
        if (IsReturnButton)
            LeanTouch.OnFingerUp += OnFingerUp;
        
        isPressed = true;
        Toggle(ButtonState.On);
    }

    public void UnPressed() {
        SendEventType(EVENT_UNPRESSED, "Unpressed");

        // Removing a handler that was not added does nothing, so UnPressed can run on a button
        // that is not pressed.
        LeanTouch.OnFingerUp -= OnFingerUp;
        Toggle(ButtonState.Off);
        isPressed = false;
    }

    public void SetActive(bool value) {
        IsActiveButton = value;
    }
    public void SetReturn(bool value) {
        IsReturnButton = value;
    }

    private void UpdateGraphics()
    {
        if (buttonState == ButtonState.Off)
        {
            graphics.state.SetAnimation(0, "turn off", true);
        }
        else
        {
            graphics.state.SetAnimation(0, "turn on", true);
        }
    }

    private void Toggle(ButtonState newState)// Проверка состояний
    {
        // Skips the animation change when the state is unchanged.
        if (newState == buttonState)
            return;
        buttonState = newState;
        UpdateGraphics();
    }


    public void EditorFix()
    {
        // Example: Skin red sets both the skeleton skin and its initial skin to "red".
        var graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        graphics.Skeleton.SetSkin(Skin.ToString());
        graphics.initialSkinName = Skin.ToString();
    }
}
