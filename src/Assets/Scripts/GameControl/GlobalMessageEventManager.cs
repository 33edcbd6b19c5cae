/*
 * Persistent singleton that relays item events to registered BaseLevelItem receivers and runs
 * delayed UnityEvent sequences. The first instance to wake claims the static slot and survives
 * scene loads, and later copies destroy themselves. Registering and unregistering do nothing
 * before an instance exists. sendToReceivers forwards a group's sequence to receivers whose
 * content carries a BaseItem matching the sender. SendLevelStartEventList schedules every
 * sequence's events on coroutines of the instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GlobalMessageEventManager : MonoBehaviour
{
    public static GlobalMessageEventManager instance;
    /// <summary>
    /// Created in buildAwake. Add accepts duplicates, and Remove drops only the first match.
    /// </summary>
    public List<BaseLevelItem> receivers;

    void Awake()
    {
        buildAwake();
    }

    /// <summary>
    /// Calling this again on the live instance changes nothing, since neither branch matches when
    /// instance is this.
    /// </summary>
    public void buildAwake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            receivers = new List<BaseLevelItem>();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public static void registerMessageReceiver(BaseLevelItem recv)
    {
        if (instance != null)
        {
            instance.receivers.Add(recv);
        }
    }

    public static void unregisterMessageReceiver(BaseLevelItem recv)
    {
        if (instance != null)
        {
            instance.receivers.Remove(recv);
        }
    }

    public static void sendToReceivers(BaseItem itemBase, BaseLevelItem.ItemEventsGroup itemEventsGroup)
    {
        if (instance != null)
        {
            foreach (BaseLevelItem recv in instance.receivers)
            {
                // Receivers with no content, or no BaseItem on it, are skipped rather than
                // failing.
                if (recv.item_content == null)
                    continue;

                BaseItem receiverItemBase = recv.item_content.GetComponent<BaseItem>();
                if (receiverItemBase == null)
                    continue;

                // Both tests must pass: the receiver's item name contains the sender's name, and
                // Equals holds.
                if (receiverItemBase.name.Contains(itemBase.name) && receiverItemBase.Equals(itemBase))
                {
                    recv.globalMessage(itemEventsGroup.EventSequence);

                }
            }
        }
        else
        {
            Debug.Log("Warning: Use GlobalMessageEventManager missing. The creation should happen automatically if a receiver is present.");
        }
    }

    public static void SendLevelStartEventList(List<BaseLevelItem.ItemEventsGroup> itemEventsGroup)
    {
        if (instance != null)
        {
            foreach (BaseLevelItem.ItemEventsGroup it in itemEventsGroup)
            {
                // All sequences start at once, so delays count from this call and are not chained;
                // e.g. delays 1 and 2 fire at 1 s and 2 s.
                SendInvokeMessage(it.EventSequence);
            }
        }
        else
        {
            Debug.Log("Warning: Use GlobalMessageEventManager missing. The creation should happen automatically if a receiver is present.");
        }
    }

    private static void SendInvokeMessage(List<BaseLevelItem.ItemEventsSequence> events)
    {
        foreach (BaseLevelItem.ItemEventsSequence item in events)
        {
            // The coroutine runs on the singleton, so it stops if that object is destroyed or
            // deactivated. It relies on the caller's instance check.
            instance.StartCoroutine(CallDelayed(item.delay, item.events));
        }
    }

    private static IEnumerator CallDelayed(float delay, UnityEvent events)
    {

        // Waits in scaled time, so the delay stretches or halts with Time.timeScale.
        yield return new WaitForSeconds(delay);
        events.Invoke();
    }
}
