/*
 * Holds per-item settings and named groups of delayed UnityEvents, and plays a group when the
 * GlobalMessageEventManager delivers it. On Awake an item with IsEvents set registers with the
 * manager, creating it if none exists, and listens to level pause, fail and complete so pending
 * delayed events wait while the level is paused; OnDestroy unregisters both.
 * BaseItem.SendEventType looks groups up here by index and name.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base Area Item
/// </summary>
public class BaseLevelItem : MonoBehaviour
{

    /// <summary>
    /// One step of a group: its events run delay seconds after the group is delivered.
    /// </summary>
    [System.Serializable]
    public class ItemEventsSequence
    {
        public float delay;
        public UnityEvent events;
    }

    // Type of event items for the opportunity to send global events
    [System.Serializable]
    public class ItemEventsGroup
    {
        /// <summary>
        /// Must match the name BaseItem.SendEventType passes for this index.
        /// </summary>
        public string name;
        public List<ItemEventsSequence> EventSequence = new List<ItemEventsSequence>();
    }
    public List<ItemEventsGroup> ItemEvents = new List<ItemEventsGroup>();
    
    [HideInInspector]
    public GameObject item_content;                   // Content of the item
    [HideInInspector]
    public GameObject rigid_object;                   // Bob collider 

    [SerializeField, HideInInspector]
    public bool IsGraphics = false;
    [SerializeField, HideInInspector]
    public int GraphicsType = 0;
    [SerializeField, HideInInspector]
    public bool HideGraphics = false;

    [SerializeField, HideInInspector]
    public bool IsPhysics = false;
    [SerializeField, HideInInspector]
    public bool HidePhysics = false;

    [SerializeField, HideInInspector]
    public bool IsTouch = false;
    [SerializeField, HideInInspector]
    public bool HideTouch = false;

    [SerializeField, HideInInspector]
    public bool IsEvents = false;
    [SerializeField, HideInInspector]
    public bool HideEvents = false;

    [SerializeField, HideInInspector]
    public int EventsType;
    /// <summary>
    /// True while the level is paused or has ended; pending delayed events wait on it.
    /// </summary>
    private bool IsPauseLevel;
    /// <summary>
    /// Level time of the last pause, fail or complete.
    /// </summary>
    private float timePauseLevel;
    
    #region MainBlock
    public void Awake()
    {
        // configurate runs first so subclasses can set up before events are registered.
        configurate();
        configurateEventManager();
    }

    public virtual void configurate()
    {
    }
    
    public virtual void OnFingerTap(Lean.Touch.LeanFinger finger)
    {
    }

    #endregion


    /// <summary>
    /// Event control methods
    /// </summary>
    private void configurateEventManager()
    {
        // Items without events never register or listen to the level.
        if (!IsEvents) return;
        createManagerIfNonExisting();
        GlobalMessageEventManager.registerMessageReceiver(this);

        Level.Instance.OnLevelPauseEvent += Instance_OnPauseEvent;
        Level.Instance.OnLevelFailEvent += Instance_OnFailEvent;
        Level.Instance.OnLevelCompleteEvent += Instance_OnCompleteEvent;
    }

    private void createManagerIfNonExisting()
    {
        // Creates the manager on demand and calls its buildAwake right after adding it.
        if (GlobalMessageEventManager.instance == null)
        {
            GameObject go = new GameObject("GlobalMessageEventManager");
            go.AddComponent<GlobalMessageEventManager>();
            go.GetComponent<GlobalMessageEventManager>().buildAwake();
        }
    }

    private void OnDestroy()
    {
        GlobalMessageEventManager.unregisterMessageReceiver(this);
        if (Level.Instance)
        {
            Level.Instance.OnLevelPauseEvent -= Instance_OnPauseEvent;
            Level.Instance.OnLevelFailEvent -= Instance_OnFailEvent;
            Level.Instance.OnLevelCompleteEvent -= Instance_OnCompleteEvent;
        }
    }
    
    public void globalMessage(List<ItemEventsSequence> events)
    {
        int sequence = 0;
        // Each step gets its own coroutine, so delays run side by side from the same moment:
        // delays 1 and 2 fire at 1 s and 2 s, not at 1 s and 3 s.
        foreach (var e in events)
        {
            StartCoroutine(callDelayed(e.delay, e.events));
            sequence++;
        }
    }

    private IEnumerator callDelayed(float delay, UnityEvent events)
    {
        var startTime = Time.timeSinceLevelLoad;
        yield return new WaitForSeconds(delay);
        // If the level is paused when the wait ends, it waits for the pause to end and then waits
        // delay minus the time from start to pause: start 10, delay 5, paused at 12 gives a
        // further 3 seconds.
        if (IsPauseLevel)
        {
            while (IsPauseLevel)
                yield return null;
            float timeFromPlay = timePauseLevel - startTime;
            var newDelay = delay - timeFromPlay;
            yield return new WaitForSeconds(newDelay);
        }
        events.Invoke();
    }
    private void Instance_OnPauseEvent(object sender, LevelPauseEventArgs e)
    {
        IsPauseLevel = e.IsPause;
        if (e.IsPause)
        {
            timePauseLevel = Time.timeSinceLevelLoad;
        }
    }

    private void Instance_OnFailEvent(object sender, LevelFailEventArgs e)
    {
        // Fail and complete count as a pause that lasts until a pause event with IsPause false,
        // holding back pending events.
        IsPauseLevel = true;
        timePauseLevel = Time.timeSinceLevelLoad;
    }

    private void Instance_OnCompleteEvent(object sender, LevelCompleteEventArgs e)
    {
        IsPauseLevel = true;
        timePauseLevel = Time.timeSinceLevelLoad;
    }

}
