/*
 * Base behaviour for level items that start hidden, wake when the level starts and then follow the
 * level's pause, complete and fail events. DoAwake subscribes to the level start and deactivates
 * the object; the start event calls StartItem, which activates it, runs configurateItem, adds
 * level listeners when the attached BaseLevelItem has events enabled, and then calls
 * AfterStartItem. Disabling a started item removes those listeners again. Subclasses also get a
 * finger hit test that sets LeanTouch.LevelItemUse until the finger lifts, forwarding of named
 * events to the GlobalMessageEventManager, pausing of Spine skeletons with their speeds saved and
 * restored, and a test for touching Bob.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseItem : MonoBehaviour
{
    /// <summary>
    /// Found on the same object in configurateItem; its IsEvents flag decides whether level
    /// listeners are added, and its ItemEvents list feeds SendEventType.
    /// </summary>
    [HideInInspector]
    public BaseLevelItem LevelItem;                                         // Callback item

    /// <summary>
    /// Preferences block
    /// </summary>
    protected bool isEnabledItem;                                          // Item has been enabled in the scene
    protected bool IsEnableEvents;
    /// <summary>
    /// Set by the pause listener and set true on complete or fail, so input handlers can ignore
    /// touches once the level is paused or over.
    /// </summary>
    protected bool IsLevelOnPause;
    protected bool IsLevelStarted;
    /// <summary>
    /// Subclasses such as BaseUIItem refuse presses while this is set.
    /// </summary>
    protected bool IsActiveCoroutine;                                       // Coroutine control switch

    // A layer mask to specify which layers we'll be hitting (this just speeds things up, and prevents us from hitting stuff we don't want to, such as shadows)
    [Tooltip("This stores the layers we want the raycast/overlap to hit (make sure this GameObject's layer is included!)")]
    public LayerMask LayerMask = Physics2D.DefaultRaycastLayers;
    /// <summary>
    /// Makes CollisionBob count a hit even while Bob ignores triggers.
    /// </summary>
    protected bool ForceUpdateTrigger;
    
    /// <summary>
    /// Spine speeds saved when skeletons are paused, keyed by skeleton; cleared on each pause so
    /// the same skeleton can be stored again.
    /// </summary>
    protected Dictionary<Spine.Unity.SkeletonAnimation, float> savedTimeScales = new Dictionary<Spine.Unity.SkeletonAnimation, float>();
    /// <summary>
    /// Set in configurateItem when the object has a TouchLayer; switches GetOverlap to the layered
    /// test.
    /// </summary>
    [SerializeField]
    private bool touchLayerCheck;
    
    #region MainBlock

    /// <summary>
    /// Must run before the level starts; deactivating the object here triggers OnDisable, which
    /// returns early because isEnabledItem is still false.
    /// </summary>
    public void DoAwake()
    {
        if (ShouldSignForStart())
        {
            Level.Instance.OnLevelStartEvent += LevelStartListener;
            gameObject.SetActive(false);
        }

        OnAwakeItem();
    }

    /// <summary>
    /// Items returning false stay active and are never started by the level start event.
    /// </summary>
    protected virtual bool ShouldSignForStart()
    {
        return true;
    }

    public virtual void OnAwakeItem()
    {
    }

    // Find Components method for all levels items!
    public virtual void configurateItem()
    {
        LevelItem = GetComponent<BaseLevelItem>();
        touchLayerCheck = GetComponent<TouchLayer>() != null;
    }

    /// <summary>
    /// isEnabledItem is set before the object is activated, so a later OnDisable knows the
    /// listeners added here must be removed.
    /// </summary>
    public void StartItem()
    {
        isEnabledItem = true;
        gameObject.SetActive(true);

        configurateItem();

        if (LevelItem && LevelItem.IsEvents)
        {
            AddLevelItemEvents();
        }

        // Add callback for the OnFingerUp event (finger no use with item)
        Lean.Touch.LeanTouch.OnFingerUp += LeanTouch_OnFingerUp;
        AfterStartItem();
    }

    protected virtual void AfterStartItem()
    {
    }

    private void OnDisable()
    {
        // Items never started have no listeners to remove.
        if (!isEnabledItem)
        {
            return;
        }

        OnDisableItem();
    }

    public virtual void OnDisableItem()
    {
        // LevelItem is fetched again if unset, so the same IsEvents check used in StartItem
        // decides what is removed.
        if (LevelItem == null)
        {
            LevelItem = GetComponent<BaseLevelItem>();
        }

        if (LevelItem && LevelItem.IsEvents)
        {
            RemoveLevelItemEvents();
        }

        // Remove callback for the OnFingerUp event
        Lean.Touch.LeanTouch.OnFingerUp -= LeanTouch_OnFingerUp;
    }

    /// <summary>
    /// Level Item Events Block
    /// </summary>
    protected virtual void AddLevelItemEvents()
    {
        // Nothing is subscribed when no Level exists.
        if (Level.Instance)
        {
            Level.Instance.OnLevelPauseEvent += PauseListener;
            Level.Instance.OnLevelCompleteEvent += CompleteListener;
            Level.Instance.OnLevelFailEvent += FailListener;
        }
    }

    protected virtual void RemoveLevelItemEvents()
    {
        if (Level.Instance)
        {
            Level.Instance.OnLevelPauseEvent -= PauseListener;
            Level.Instance.OnLevelCompleteEvent -= CompleteListener;
            Level.Instance.OnLevelFailEvent -= FailListener;
        }
    }

    /// <summary>
    /// Control the collision of the finger and item collider
    /// </summary>
    /// <param name="finger"></param>
    /// <param name="ItemCollider"></param>
    /// <param name="LayerMask"></param>
    /// <returns></returns>
    public bool GetOverlap(Lean.Touch.LeanFinger finger, Collider2D ItemCollider, LayerMask LayerMask)
	{
	 	bool IsHit = false;
        
		// Projects the finger into the world at distance 1 from the camera to test the 2D
		// colliders under it.
		Vector3 position = finger.GetWorldPosition(1.0f);	
        if (touchLayerCheck)
        {
            // In layered mode every collider under the point is examined: one belonging to a
            // TouchLayer above this item's layer blocks the touch, otherwise it succeeds when the
            // item's own collider is among them.
            var hits = Physics2D.OverlapPointAll(position);
            if (hits.Length == 0)
                return false;
		    var hit = hits[0];
            bool isMyItem = false;
            foreach (var t in hits)
            {
                if (t.Equals(ItemCollider))
                {
                    isMyItem = true;
                }
                var touchLayer = t.GetComponentInParent<TouchLayer>();
                if (touchLayer != null)
                {
                    // Example: this item on layer 1 and a collider under a TouchLayer on layer 2
                    // at the same point returns false, even if this item's collider was already
                    // found.
                    if(touchLayer.layer > GetComponent<TouchLayer>().layer)
                        return false;
                }
            }
            if (isMyItem)
            {
                // Marks the finger as used by a level item until LeanTouch_OnFingerUp clears it.
                Lean.Touch.LeanTouch.LevelItemUse = true;

                return isMyItem;
            }
                
        }
        else
        {
            // Without touch layers a single collider within LayerMask is taken at the point, and
            // the test passes only when it is the item's collider.
            Collider2D hit = Physics2D.OverlapPoint(position, LayerMask);
            if (IsHit)
                return false;

            if (hit == ItemCollider)
            {
                Lean.Touch.LeanTouch.LevelItemUse = true;

                return true;
            }
        }
		
		
		return false;
	}

    /// <summary>
    /// Reset finger use
    /// </summary>
    /// <param name="obj"></param>
    private void LeanTouch_OnFingerUp(Lean.Touch.LeanFinger obj)
    {
        Lean.Touch.LeanTouch.LevelItemUse = false;
    }

    /// <summary>
    /// Level listeners
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PauseListener(object sender, LevelPauseEventArgs e)
    {
        // The pause state is stored before OnPause runs so overrides can read it.
        IsLevelOnPause = e.IsPause;
        OnPause(e.IsPause);
    }
    private void CompleteListener(object sender, LevelCompleteEventArgs e)
	{
        // Complete and fail also mark the level as paused, so handlers that check IsLevelOnPause
        // stop responding.
        IsLevelOnPause = true;
        OnComplete();
    }
    private void FailListener(object sender, LevelFailEventArgs e)
	{
        IsLevelOnPause = true;
        OnFail();
    }

    /// <summary>
    ///  Methods for classic events
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void LevelStartListener(object sender, LevelStartEventArgs e)
    {
        // Runs when the level starts; StartItem shows the item that DoAwake hid.
        IsLevelStarted = true;
        StartItem();
    }
    protected virtual void OnPause(bool IsPause)
    {
        // Clears saved speeds on each pause so DoSkeletonPause can store them again without
        // duplicate keys; overrides should call this before pausing their skeletons.
        if (IsPause)
        {
            ClearSavedSkeletonsTimeScale();
        }
    }
    protected virtual void OnComplete()
    {}
    protected virtual void OnFail()
    {}
    #endregion

    /// <summary>
    /// Send events to the GameObject
    /// </summary>
    /// <param name="type"></param>
    protected void SendEventType( int type, string type_name )
	{                      
        // Sends nothing when there is no level item or event list.
        if ( LevelItem == null ) return;
        if ( LevelItem.ItemEvents == null ) return;

        try
        {

            // Sends only when the index exists, the group is set and its name matches; e.g. type 0
            // with name "Pressed" needs a group named "Pressed" at index 0.
            if (LevelItem.ItemEvents.Count > type && LevelItem.ItemEvents[type] != null)
            {
                if (LevelItem.ItemEvents[type].name == type_name)
                {
                    GlobalMessageEventManager.sendToReceivers(this, LevelItem.ItemEvents[type]);
                }
            }
        }
        catch (System.Exception e)
        {
            // Errors thrown while sending are logged instead of reaching the caller.
            Debug.LogErrorFormat("BaseItem SendEventType [{0}] Error: {1}", type_name, e.Message);
        }
    }
    
    /// <summary>
    /// Set new animation of spine graphics item
    /// </summary>
    /// <param name="animation">Animation that will get a new animation</param>
    /// <param name="new_AnimationName">name new animation</param>
    /// <returns></returns>
    protected Spine.Unity.SkeletonAnimation SetNewSpineAnimation(Spine.Unity.SkeletonAnimation animation, string new_AnimationName)
    {
        // Plays the new animation once and updates the skeleton at once so the change shows this
        // frame.
        animation.loop = false;
        animation.AnimationName = new_AnimationName;
        animation.Update(Time.deltaTime);
        return animation;
    }

    /// <summary>
    /// Control pause skeleton
    /// </summary>
    /// <param name="IsPause">is pause</param>
    /// <param name="skeletons">Skeletons list for pause</param>
    protected void DoSkeletonPause(bool IsPause, List<Spine.Unity.SkeletonAnimation> skeletons)
    {
        // Pausing stores each skeleton's speed and then sets it to zero; resuming puts back only
        // the stored speeds.
        if (IsPause)
        {
            SaveSkeletonsTimeScale(skeletons);
            SetSkeletonsTimeScale(0, skeletons);
        }
        else
        {
            RestoreSkeletonsTimeScale(skeletons);
        }
    }

    private void RestoreSkeletonsTimeScale(List<Spine.Unity.SkeletonAnimation> skeletons)
    {
        foreach (var skeletonAnimation in skeletons)
        {
            // Skips destroyed skeletons and ones that were never saved.
            if (skeletonAnimation && savedTimeScales.ContainsKey(skeletonAnimation))
                skeletonAnimation.timeScale = savedTimeScales[skeletonAnimation];
        }
    }
    
    private void ClearSavedSkeletonsTimeScale()
    {
        savedTimeScales.Clear();
    }

    private void SaveSkeletonsTimeScale(List<Spine.Unity.SkeletonAnimation> skeletons)
    {
        foreach (var skeletonAnimation in skeletons)
        {
            // Dictionary.Add throws if a skeleton is already stored, which is why OnPause(true)
            // clears the dictionary first.
            if(skeletonAnimation)
                savedTimeScales.Add(skeletonAnimation, skeletonAnimation.timeScale);
        }
    }

    protected void SetSkeletonsTimeScale(float timeScaleValue, List<Spine.Unity.SkeletonAnimation> skeletons)
    {
        foreach (var skeletonAnimation in skeletons)
        {
            if (skeletonAnimation)
                skeletonAnimation.timeScale = timeScaleValue;
        }
    }
    
    protected virtual bool CheckCollisionBob(Collider2D _collider)
    {
        // A dead Bob is not hit again.
        if (BobController.instance.isDead)
            return false;
        if (CollisionBob(_collider))
        {
            // BobDie is virtual so items can change how Bob dies; by default it fires Bob.
            BobDie();
            return true;
        }

        return false;
    }

    protected virtual void BobDie()
    {
        BobController.instance.FireBob();
    }

    protected bool CollisionBob(Collider2D _collider)
    {
        // Bob is recognised by a collider named "sensor" whose parent is named "Bob".
        if (_collider.transform.name == "sensor" && _collider.transform.parent.name == "Bob")
        {
            if (!_collider.transform.parent.GetComponent<BobController>().IgnoreTrigger || ForceUpdateTrigger)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called by BulletBaseItemReciver on a bullet hit; does nothing unless overridden.
    /// </summary>
    public virtual void BulletHit(ItemBullet bullet)
    {
    }

    public virtual void PlaySound(string _name)
    {
        AudioControl.GetInstance().PlaySound(_name);
    }
}
