/*
 * Drives a chest that plays its opening animation once Bob reaches it, flies five coin sprites to
 * the level UI's coins counter, and shows a hint bubble when touched. configurateItem freezes the
 * chest skeleton at time scale 0, and BobEnter releases it. A Spine event named move_star then
 * starts the coin tweens, and the first coin to land reports the chest to StageManager. Finger
 * down is listened for while level item events are active, but finger up only between Pressed and
 * UnPressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class ItemChest : BaseItem
{
    public bool isCollected = false;

    public const int EVENT_PRESSED = 0;
    public const int EVENT_UNPRESSED = 1;

    SkeletonAnimation graphics;
    public Collider2D touchCollider;

    public CanvasGroup canvasGroup;
    bool showingHint;

    public bool dontRemoveOnStart;



    public override void OnAwakeItem()
    {
        StageManager.GetInstance().OnInit += SetAlreadyFound;
    }

    void SetAlreadyFound()
    {
        
    }

    public override void configurateItem()
    {
        base.configurateItem();
        touchCollider = transform.Find("touch").GetComponent<BoxCollider2D>();
        canvasGroup = GetComponentInChildren<CanvasGroup>(true);
        graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        // Holds the chest on its first frame until BobEnter sets the time scale to 1.
        graphics.AnimationState.TimeScale = 0;

        // Children coin1 through coin5 under coins stay hidden until their tween starts.
        for(int i = 1; i <= 5; i++)
        {
            transform.Find("coins").Find("coin" + i).gameObject.SetActive(false);
        }
    }

    

    public void BobEnter()
    {
        // Disabling ItemTrigger keeps Bob's entry from running this again.
        GetComponent<ItemTrigger>().enabled = false;
        graphics.AnimationState.TimeScale = 1;
        graphics.state.Event += OnEvent;
        isCollected = true;
        BobController.instance.ChestJoy();
    }

    void OnEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if(e.Data.name == "move_star")
        {
            GameObject canvas = GameObject.Find("LevelCanvas");
            if (canvas == null)
            {
                Debug.Log("UI_GameButtons not found, exiting...");
                return;
            }
            Vector3 positionPoint = canvas.GetComponent<UI_GameButtons>().coins.transform.position;

            // Target is the UI coins position moved right by 0.6 when flipped and 1 otherwise.
            // Duration is distance over 15, so a 6-unit trip takes 0.4 s.
            bool flipped = GetComponent<FlipElement>().IsFlipped;
            positionPoint.x += flipped ? 0.6f : 1;


            float duration = Vector3.Distance(positionPoint, transform.position) / 15;

            for (int i = 1; i <= 5; i++)
            {
                GameObject obj = transform.Find("coins").Find("coin" + i).gameObject;

                SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
                // The UI sorting layer at order 10000 draws the flying coins above the scene.
                spriteRenderer.sortingLayerName = "UI";
                spriteRenderer.sortingOrder = 10000;

                // Each coin starts 0.2 s after the previous one (coin1 at 0, coin5 at 0.8 s),
                // appears on start and hides on arrival. Only coin1's arrival calls CollectChest,
                // so the chest is counted once.
                LeanTween.move(obj, positionPoint, duration).setOnStart(()=> 
                {
                    obj.SetActive(true);
                }).setDelay(0.2f * (i-1)).setOnComplete(()=> 
                {
                    obj.SetActive(false);
                    if(obj.name == "coin1")
                    { 
                        StageManager.GetInstance().CollectChest();
                    }
                });
                LeanTween.rotateZ(obj, 360 * 2, duration);
            }
        }
    }

    protected override void AddLevelItemEvents()
    {
        base.AddLevelItemEvents();
        Lean.Touch.LeanTouch.OnFingerDown += OnFingerDown;
    }

    protected override void RemoveLevelItemEvents()
    {
        base.RemoveLevelItemEvents();
        Lean.Touch.LeanTouch.OnFingerDown -= OnFingerDown;
        // Finger up is removed too, because Pressed may have left it subscribed.
        Lean.Touch.LeanTouch.OnFingerUp -= OnFingerUp;
    }

    void OnFingerDown(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause)
            return;
        if (GetOverlap(finger, touchCollider, LayerMask))
        {
            Pressed();
        }
    }

    void OnFingerUp(Lean.Touch.LeanFinger finger)
    {
        if (IsLevelOnPause)
            return;
        UnPressed();
    }

    public void Pressed()
    {
        if (IsLevelOnPause)
            return;
        SendEventType(EVENT_PRESSED, "Pressed");
        // Finger up is heard only after a press, so a release anywhere calls UnPressed. A hint
        // starts only if none is already running.
        Lean.Touch.LeanTouch.OnFingerUp += OnFingerUp;
        if(!showingHint)
            StartCoroutine(ShowHint());
    }

    public void UnPressed()
    {
        SendEventType(EVENT_UNPRESSED, "Unpressed");
        Lean.Touch.LeanTouch.OnFingerUp -= OnFingerUp;
    }

    /// <summary>
    /// Fades the bubble in over 0.75 s with its animation held at time scale 0, then plays it and
    /// waits for OnCompleteHintAnimation to clear hintProcess before fading out over 0.5 s. Alpha
    /// is set exactly after each loop because t can stop just past 1.
    /// </summary>
    IEnumerator ShowHint()
    {
        Debug.Log("fff");
        hintProcess = true;
        showingHint = true;
        canvasGroup.gameObject.SetActive(true);
        Spine.Unity.SkeletonGraphic hintAnim = canvasGroup.GetComponentInChildren<Spine.Unity.SkeletonGraphic>();

        hintAnim.AnimationState.SetAnimation(0, "bable_animation", false);
        hintAnim.AnimationState.Complete += OnCompleteHintAnimation;
        hintAnim.timeScale = 0f;
        float time = 0.75f;
        float t = 0;

        while (t <= 1)
        {
            canvasGroup.alpha = Mathf.Lerp(0, 1, t);

            yield return null;

            t += Time.deltaTime / time;
        }

        canvasGroup.alpha = 1f;

        hintAnim.timeScale = 1f;

        while (hintProcess)
        {
            yield return null;
        }

        time = 0.5f;
        t = 0;

        while (t <= 1)
        {
            canvasGroup.alpha = Mathf.Lerp(1, 0, t);

            yield return null;

            t += Time.deltaTime / time;
        }

        canvasGroup.alpha = 0f;
        canvasGroup.gameObject.SetActive(false);
        showingHint = false;
    }

    bool hintProcess;

    void OnCompleteHintAnimation(TrackEntry trackEntry)
    {
        // Unsubscribes itself so the next hint subscribes afresh, then lets ShowHint start fading
        // out.
        canvasGroup.GetComponentInChildren<Spine.Unity.SkeletonGraphic>().AnimationState.Complete -= OnCompleteHintAnimation;
        hintProcess = false;
    }
}
