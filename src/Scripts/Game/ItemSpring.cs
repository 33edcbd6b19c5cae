/*
 * Makes a spring pad that launches whatever rests on it when SpringActivate is called. Trigger
 * events on the physics child track one resting object at a time. Activation replays the
 * "sideways" clip, plays a sound and adds ImpulseVector as an impulse. It uses the object's own
 * Rigidbody2D, or the one on its parent.
 */
using Spine.Unity;
using UnityEngine;

public class ItemSpring : BaseItem
{
  private TriggerExtension triggerExt;
  private SkeletonAnimation graphics;

  /// <summary>
  /// True while objectOnPlatform holds a collider.
  /// </summary>
  private bool isAnyObjectHere;

  /// <summary>
  /// Force vector applied as an impulse on activation.
  /// </summary>
  public Vector2 ImpulseVector;

  private Collider2D objectOnPlatform;

  public override void configurateItem()
  {
    base.configurateItem();
    triggerExt = transform.Find("physics").GetComponent<TriggerExtension>();
    graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
    // The skeleton stays frozen until the first activation.
    graphics.timeScale = 0;
  }

  protected override void AddLevelItemEvents()
  {
    base.AddLevelItemEvents();
    if (triggerExt != null)
    {
      triggerExt.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
      triggerExt.OnTriggerExit2D_Event += TriggerExt_OnTriggerExit2D_Event;
    }
  }

  public override void OnDisableItem()
  {
    base.OnDisableItem();
    triggerExt.OnTriggerEnter2D_Event -= TriggerExt_OnTriggerEnter2D_Event;
    triggerExt.OnTriggerExit2D_Event -= TriggerExt_OnTriggerExit2D_Event;
  }

  /// <summary>
  /// Keeps only the first object: trigger colliders, and colliders whose parent Rigidbody2D is
  /// kinematic, are ignored. Later objects are ignored too until the tracked one leaves.
  /// </summary>
  private void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider)
  {
    if (isAnyObjectHere)
      return;

    if (_collider.isTrigger)
      return;

    if (_collider.transform.parent != null && _collider.transform.parent.GetComponent<Rigidbody2D>() != null && _collider.transform.parent.GetComponent<Rigidbody2D>().isKinematic)
    {
      return;
    }

    isAnyObjectHere = true;
    objectOnPlatform = _collider;
  }

  private void TriggerExt_OnTriggerExit2D_Event(Collider2D _collider)
  {
    // Only the exit of the tracked collider clears the slot. Exits of other colliders are ignored.
    if (isAnyObjectHere && objectOnPlatform == _collider)
    {
      objectOnPlatform = null;
      isAnyObjectHere = false;
    }
  }

  public void SpringActivate()
  {
    // Clearing the name first makes the next assignment a change, so the clip starts again from
    // the beginning.
    graphics.AnimationName = string.Empty;
    graphics.AnimationName = "sideways";
    PlaySound("Spring_Activate");
    if (isAnyObjectHere)
    {
      if (objectOnPlatform.GetComponent<Rigidbody2D>() != null)
      {
        // The body type passes through Static and ends Dynamic before the impulse is added.
        objectOnPlatform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        objectOnPlatform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        objectOnPlatform.GetComponent<Rigidbody2D>().AddForce(ImpulseVector, ForceMode2D.Impulse);
      }
      else if (objectOnPlatform.transform.parent.GetComponent<Rigidbody2D>())
      {
        objectOnPlatform.transform.parent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        objectOnPlatform.transform.parent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        objectOnPlatform.transform.parent.GetComponent<Rigidbody2D>().AddForce(ImpulseVector, ForceMode2D.Impulse);
      }
    }
    // Unfreezes the skeleton so the clip plays.
    graphics.timeScale = 1f;
  }
}
