/*
 * Records a checkpoint the first time Bob's sensor enters its trigger and gives the respawn point.
 * configurateItem finds the trigger on the physics child, AddLevelItemEvents subscribes to it and
 * OnDisableItem unsubscribes. The save and restore event lists run only when CallOnSaveEvents or
 * CallOnRestoreEvents is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[SelectionBase]
public class ItemCheckpoint : BaseItem
{
    TriggerExtension triggerExt;
    public bool autoSearchGround = true;
    float groundOffset = 0.33f;
    public bool activated = false;

    public List<UnityEvent> OnSaveEvents;
    public List<UnityEvent> OnRestoreEvents;

    public override void configurateItem()
    {
        base.configurateItem();
        triggerExt = transform.Find("physics").GetComponent<TriggerExtension>();
    }

    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();

        if (triggerExt != null)
        {
            triggerExt.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
        }
    }

    public override void OnDisableItem()
    {
        base.OnDisableItem();
        triggerExt.OnTriggerEnter2D_Event -= TriggerExt_OnTriggerEnter2D_Event;
    }

    void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider)
    {
        // The activated flag makes this one-shot. The collider is recognised by names only: a
        // child named sensor under an object named Bob.
        if (activated)
            return;

        if (_collider.transform.name == "sensor" && _collider.transform.parent.name == "Bob")
        {
            activated = true;
            BobController.instance.SetCheckpoint(this);
            LevelCheckpointService.Instance.SetCheckpoint(this);
        }
    }

    public Vector3 GetBestPosition()
    {
        if (autoSearchGround)
        {
            // Casts 100 units straight down on the masked layers and lifts the hit point by
            // groundOffset: ground at y 2 gives y 2.33. With no hit, or with autoSearchGround off,
            // the checkpoint's own position is returned.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, -Vector3.up, 100, 4096);
            if (hit.collider != null)
            {
                return hit.point + Vector2.up * groundOffset;
            }
        }

        return transform.position;
    }

    public void CallOnSaveEvents()
    {
        foreach(UnityEvent evt in OnSaveEvents)
        {
            evt.Invoke();
        }
    }

    public void CallOnRestoreEvents()
    {
        foreach (UnityEvent evt in OnRestoreEvents)
        {
            evt.Invoke();
        }
    }
}
