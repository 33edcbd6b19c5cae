/*
 * Makes a floor button that is pressed while qualifying colliders rest on its physics trigger.
 * Trigger enter and exit events add colliders to, or remove them from, a set. When the set goes
 * from empty to one, the button sends Pressed, plays its turn animation and a sound. A return
 * button sends Unpressed once the set empties again, while any other button stays pressed.
 * EditorFix applies the chosen skin colour to the button and to its mark.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

[SelectionBase()]
public class ItemPhysicButton : BaseItem, IFixEditor
{
  public enum ButtonState
  {
    On,
    Off
  }

  public enum SkinColor
  {
    blue,
    blue2,
    green,
    green2,
    purple,
    purple2,
    red,
    red2,
    yellow,
    yellow2
  }


  [SerializeField]
  public SkinColor Skin;

  /// <summary>
  /// Event ids passed to SendEventType.
  /// </summary>
  public const int EVENT_BUTTON_PRESSED = 0;

  public const int EVENT_BUTTON_UNPRESSED = 1;

  [SerializeField]
  public ButtonState buttonState = ButtonState.Off;

  /// <summary>
  /// When false, the button stays latched once pressed and never unpresses through the trigger.
  /// </summary>
  [SerializeField]
  public bool IsReturnButton;

  [SerializeField]
  public bool isPressed;

  private TriggerExtension triggerExt;
  private Spine.Unity.SkeletonAnimation graphics;
  private SpriteRenderer sprite;

  private List<Collider2D> colliders;

  public override void configurateItem()
  {
    // Applies the skin before base configuration.
    EditorFix();
    base.configurateItem();
    colliders = new List<Collider2D>();
    graphics = transform.Find("graphics").GetComponent<Spine.Unity.SkeletonAnimation>();

    triggerExt = transform.Find("physics").GetComponent<TriggerExtension>();
    if (triggerExt != null)
    {
      triggerExt.OnTriggerExit2D_Event += TriggerExt_OnTriggerExit2D_Event;
      triggerExt.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
    }
    // A button saved as On, and with isPressed set, is returned to Off and sends Unpressed at
    // setup.
    if (buttonState == ButtonState.On)
    {
      buttonUnpressed();
    }
  }

  private void TriggerExt_OnTriggerExit2D_Event(Collider2D coll)
  {
    if (GetCollider(coll))
    {
      RemoveCollider(coll);
    }
  }

  private void TriggerExt_OnTriggerEnter2D_Event(Collider2D coll)
  {
    // Accepts colliders tagged Player whose grandparent's name contains "Bob". Tag and name checks
    // here match substrings.
    if (coll.transform.tag.Contains("Player") && coll.transform.parent != null && coll.transform.parent.parent != null && coll.transform.parent.parent.name.Contains("Bob"))
    {
      AddCollider(coll);
      return;
    }

    // Accepts Items or Untagged colliders in four cases: a child of a "physics" object with a
    // Rigidbody2D, a collider with its own non-static Rigidbody2D, a child of an ItemBullet (which
    // is crashed), or a non-trigger collider named "physics".
    if (coll.transform.tag.Contains("Items") || coll.transform.tag.Contains("Untagged"))
    {
      if (coll.transform.parent != null && coll.transform.parent.name.Contains("physics") && coll.transform.parent.gameObject.GetComponent<Rigidbody2D>())
      {
        AddCollider(coll);
        return;
      }
      else if (coll.transform.GetComponent<Rigidbody2D>() && coll.transform.GetComponent<Rigidbody2D>().bodyType != RigidbodyType2D.Static)
      {
        AddCollider(coll);
        return;
      }
      else if (coll.transform.parent != null && coll.transform.parent.GetComponent<ItemBullet>())
      {
        ItemBullet bullet = coll.transform.parent.GetComponent<ItemBullet>();
        AddCollider(coll);
        bullet.Crash();
        return;
      }
      else if (coll.transform.name.Contains("physics") && !coll.isTrigger)
      {
        AddCollider(coll);
        return;
      }
    }

    // Also accepts non-trigger colliders two levels below a movable platform tagged Items.
    if ((coll.transform.parent != null && coll.transform.parent.parent != null) && coll.transform.parent.parent.tag.Contains("Items") && coll.transform.GetComponent<Collider2D>() && !coll.transform.GetComponent<Collider2D>().isTrigger && coll.transform.parent.parent.GetComponent<ItemMovablePlatform>())
    {
      AddCollider(coll);
      return;
    }
  }

  /// <summary>
  /// Example for a return button with two boxes on it: the first exit leaves one collider and the
  /// button stays pressed, while the second exit empties the set and unpresses it.
  /// </summary>
  void RemoveCollider(Collider2D coll)
  {
    if (colliders.Contains(coll))
    {
      colliders.Remove(coll);
    }
    if (IsReturnButton && colliders.Count <= 0)
    {
      buttonUnpressed();
    }
  }

  /// <summary>
  /// A duplicate enter is ignored. Only the transition from 0 to 1 collider presses the button, so
  /// further objects change nothing.
  /// </summary>
  void AddCollider(Collider2D coll)
  {
    if (!colliders.Contains(coll))
    {
      colliders.Add(coll);
    }
    else
    {
      return;
    }
    if (colliders.Count == 1)
    {
      buttonPressed();
    }
  }

  bool GetCollider(Collider2D coll)
  {
    return colliders.Contains(coll);
  }

  /// <summary>
  /// The isPressed guard keeps the event and sound from repeating.
  /// </summary>
  void buttonUnpressed()
  {
    if (!isPressed)
      return;
    isPressed = false;
    SendEventType(EVENT_BUTTON_UNPRESSED, "Unpressed");
    Toggle(ButtonState.Off);
    PlaySound("ButtonGround_Off");
  }

  void buttonPressed()
  {
    if (isPressed)
      return;
    isPressed = true;
    SendEventType(EVENT_BUTTON_PRESSED, "Pressed");
    Toggle(ButtonState.On);
    PlaySound("ButtonGround_On");
  }

  /// <summary>
  /// State On plays the clip named "turn_off", and Off plays "turn_on".
  /// </summary>
  void UpdateGraphics()
  {
    if (buttonState == ButtonState.On)
    {
      graphics.state.SetAnimation(0, "turn_off", false);
    }
    else
    {
      graphics.state.SetAnimation(0, "turn_on", false);
    }
  }

  void Toggle(ButtonState newState)
  {
    if (newState == buttonState)
      return;
    buttonState = newState;
    UpdateGraphics();
  }

  /// <summary>
  /// Sets the skin on the graphics skeleton and reposes it. The cover mark gets the same colour
  /// with "2" removed, so blue2 and blue share a mark.
  /// </summary>
  public void EditorFix()
  {
    SkeletonAnimation anim = transform.Find("graphics").GetComponent<SkeletonAnimation>();
    anim.initialSkinName = Skin.ToString();
    anim.Skeleton.SetSkin(Skin.ToString());
    anim.Skeleton.Update(0);
    anim.Skeleton.UpdateWorldTransform();
    anim.LateUpdate();
    anim.Skeleton.SetSlotsToSetupPose();
    anim.AnimationState.Apply(anim.Skeleton);

    anim = transform.Find("cover/mark").GetComponent<SkeletonAnimation>();
    string skeletonName = Skin.ToString();
    skeletonName = skeletonName.Replace("2", "");
    anim.initialSkinName = skeletonName;
    anim.Skeleton.SetSkin(skeletonName);
    anim.Skeleton.Update(0);
    anim.Skeleton.UpdateWorldTransform();
    anim.LateUpdate();
    anim.Skeleton.SetSlotsToSetupPose();
    anim.AnimationState.Apply(anim.Skeleton);
  }
}
