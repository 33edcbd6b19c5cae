/*
 * Handles a coloured star the player taps: it lights up, flies to its slot in the level UI's coins
 * row, shrinks away and reports the find to StageManager. configurateItem caches the children and
 * hides the coin at once when saved progress already holds it. AfterStartItem deactivates it when
 * its colour is among the stage's found coins. A tap runs StartCollectProcess, which starts the
 * animation and sound and calls Collect. Collect picks the UI slot from StageManager's running
 * coin counter and starts StarFlight, which ends in OnFinishCoinMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

[SelectionBase]
public class ItemCoin : BaseItem, IFixEditor
{
    GameObject graphics;
    SkeletonAnimation graphicsOver;
    SkeletonAnimation graphicsUnder;
    Collider2D TouchCollider;
    Transform mask;
    /// <summary>
    /// isCollected blocks further taps; isShowed marks that the lit skeleton has been revealed, by
    /// collecting or by SetOrderLayer.
    /// </summary>
    public bool isCollected = false;
    public bool isShowed = false;

    public bool showColor = false;

    public bool dontRemoveOnStart;

    public override void configurateItem()
    {
        base.configurateItem();

        graphics = transform.Find("graphics").gameObject;
        graphicsOver = transform.Find("graphics/graphicsOver").GetComponent<SkeletonAnimation>();
        graphicsOver.Skeleton.SetSkin(mainColor.ToString());
        graphicsUnder = transform.Find("graphics/graphicsUnder").GetComponent<SkeletonAnimation>();
        graphicsUnder.gameObject.SetActive(false);
        TouchCollider = transform.Find("touch").GetComponent<Collider2D>();
        mask = transform.Find("mask");

        // Saved collection is looked up by the lowercased object name and counts only while the
        // saveProgress option is on.
        if (GameModel.GetInstance().playerData.IsCoinCollected(name.ToLower()) && Options.data.saveProgress)
        {
            isCollected = true;
            graphics.SetActive(false);
        }
    }

    protected override void AfterStartItem()
    {
        foreach (ItemCoin.CoinColor cc in StageManager.GetInstance().alreadyFoundCoins)
        {
            if(mainColor == cc)
            {
                // The first matching colour decides; dontRemoveOnStart keeps this coin visible
                // even when collected coins are hidden.
                if (!dontRemoveOnStart && Consts.Instance.hideCollectedCoins)
                    gameObject.SetActive(false);
                break;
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
    }

    public static int ON_COIN_COLLECTED_BY_TOUCH;

    bool activated;
    public bool locked;

    void OnFingerDown(Lean.Touch.LeanFinger finger)
    {
        // Checks run in order: pause, an already started collection, the lock, a touch inside
        // TouchCollider, and not yet collected. activated is only ever set true, so each coin
        // starts collecting at most once.
        if (IsLevelOnPause)
            return;
        if (activated)
            return;

        if (locked)
            return;

        if (GetOverlap(finger, TouchCollider, LayerMask))
        {
            if (!isCollected)
            {
                activated = true;
                StartCollectProcess();
                SendEventType(ON_COIN_COLLECTED_BY_TOUCH, "Pressed");
            }
        }
    }

    void StartCollectProcess()
    {
        // Swaps the static sprite for the lit skeleton on the UI layer at order 299, so it draws
        // over the scene during flight; after the take animation, OnStartCollectComplete loops the
        // static light.
        graphics.GetComponent<SpriteRenderer>().enabled = false;

        graphicsOver.gameObject.SetActive(true);
        graphicsOver.GetComponent<MeshRenderer>().sortingLayerName = "UI";
        graphicsOver.GetComponent<MeshRenderer>().sortingOrder = 299;

        graphicsOver.AnimationState.SetAnimation(0, "light_for_money_take", false);
        graphicsOver.Update(0);

        graphicsOver.state.Complete += OnStartCollectComplete;

        // The sound name uses the colour's enum position plus one: blue plays Star1_Take, pink
        // Star2_Take, green Star3_Take.
        PlaySound("Star" + (1 + (int)mainColor) + "_Take");

        Collect();
    }

    void OnStartCollectComplete(TrackEntry trackEntry)
    {
        graphicsUnder.gameObject.SetActive(false);

        graphicsOver.state.Complete -= OnStartCollectComplete;
        graphicsOver.AnimationState.SetAnimation(0, "light_static_money", true);
        graphicsOver.Update(0);

    }

    void Collect()
    {
        mask.gameObject.SetActive(false);

        // The counter value read before the increment is this coin's slot, so coins fill the row
        // in tap order.
        int coin_num = StageManager.GetInstance().currentCoin;
        StageManager.GetInstance().currentCoin++;

        GameObject canvas = GameObject.Find("LevelCanvas");
        if(canvas == null)
        {
            Debug.Log("UI_GameButtons not found, exiting...");
            // Without LevelCanvas, the method returns before the flight starts and before
            // isCollected is set.
            return;
        }
        Vector3 positionPoint = canvas.GetComponent<UI_GameButtons>().coins.transform.position;

        // Subtracting the root-to-graphics offset makes the graphics child land on the slot. Slot
        // x is -0.7 plus 0.425 per slot: slot 0 at -0.7 and slot 2 at +0.15 from the UI coins
        // position, then raised by 0.05.
        var dist = transform.position - graphics.transform.position;
        positionPoint -= dist;

        positionPoint.x += -0.7f + coin_num * 0.425f;
        Debug.Log("X: " + positionPoint.x);
        positionPoint.y += 0.05f;

        float duration = Vector2.Distance(positionPoint, transform.position) / 5f;

        StartCoroutine(StarFlight(duration, positionPoint));

        isCollected = true;
        isShowed = true;
    }

    public bool flyingControl;
    public Vector3 flyDir;
    public float flyMult;

    /// <summary>
    /// Runs in three stages: a 0.25 s hop, a 0.75 s eased flight, and a 0.25 s shrink.
    /// </summary>
    IEnumerator StarFlight(float time, Vector3 to)
    {
        time = 0.75f;

        if(transform.Find("ps"))
        transform.Find("ps").gameObject.SetActive(true);

        // The hop goes down for coins above y 2 and up otherwise, by mult (0.5) units.
        // flyingControl replaces these with the sign of flyDir.y and with flyMult.
        float direction = transform.transform.position.y > 2 ? -1 : 1;

        bool jumping = true;

        float mult = 0.5f;

        if(flyingControl)
        {
            direction = System.Math.Sign(flyDir.y);
            mult = flyMult;
        }

        LeanTween.move(transform.transform.gameObject, transform.transform.position + Vector3.up * mult * direction, 0.25f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
        {
            jumping = false;
            return;
        });

        while (jumping)
        {
            yield return null;
        }

        Vector3 start = transform.position;
        Vector3 end = to;

        Transform gtrans = graphics.transform;

        Vector3 f = gtrans.localRotation.eulerAngles;
        f.z += time * 360;

        float t = 0;
        while (t <= 1)
        {
            // coef is sin(t·π)·2, zero at both ends and 2 at t = 0.5. With the default mult, the
            // path bows 1 unit toward the hop side at mid-flight while the base position eases
            // from start to end.
            float coef = Mathf.Sin(t * Mathf.PI) * 2;
            Vector3 half = Vector3.up * mult * direction * coef;

            transform.position = EasingTools.EaseVector(start, end, t, EasingFunction.Ease.EaseInSine) + half;
            gtrans.Rotate(Vector3.forward, Time.deltaTime * 500);

            yield return null;

            t += Time.deltaTime / time;
        }

        transform.position = end;

        time = 0.25f;

        t = 0;

        // Shrinks from full size to zero with EaseInBack, which first swells slightly; the spin
        // speeds up from 500 to 5500 degrees per second.
        while (t <= 1)
        {
            transform.localScale = EasingTools.EaseVector(Vector3.one, Vector3.zero, t, EasingFunction.Ease.EaseInBack);

            gtrans.Rotate(Vector3.forward, Time.deltaTime * (500 + 5000 * t));

            yield return null;

            t += Time.deltaTime / time;
        }

        OnFinishCoinMove();
    }

    void OnFinishCoinMove()
    {
        // Reports one coin of this colour to StageManager, hides both visuals and stops the ps
        // particle system that StarFlight switched on.
        StageManager.GetInstance().FindCoins(1, mainColor, true);
        graphics.SetActive(false);
        graphicsOver.gameObject.SetActive(false);

        

        if (transform.Find("ps") && transform.Find("ps").GetComponent<ParticleSystem>())
        {
            transform.Find("ps").GetComponent<ParticleSystem>().Stop();

        }
    }

    /// <summary>
    /// Reveals the lit coin on a chosen sorting layer and order without collecting it. After the
    /// start animation, OnStartLightComplete loops the static light and turns on the under-layer
    /// effect.
    /// </summary>
    public void SetOrderLayer(string layerName, int order)
    {

        graphics.GetComponent<SpriteRenderer>().enabled = false;

        graphicsOver.gameObject.SetActive(true);
        graphicsOver.GetComponent<MeshRenderer>().sortingLayerName = layerName;
        graphicsOver.GetComponent<MeshRenderer>().sortingOrder = order;

        graphicsOver.AnimationState.SetAnimation(0, "light_start_money_&_effect", false);
        graphicsOver.Update(0);

        graphicsOver.state.Complete += OnStartLightComplete;

        isShowed = true;
    }

    void OnStartLightComplete(TrackEntry obj)
    {
        graphicsOver.state.Complete -= OnStartLightComplete;
        graphicsOver.AnimationState.SetAnimation(0, "light_static_money", true);
        graphicsOver.Update(0);

        graphicsUnder.gameObject.SetActive(true);
        graphicsUnder.AnimationState.SetAnimation(0, "light_static_effect", true);
        graphicsUnder.Update(0);
    }

    public CoinColor mainColor = CoinColor.green;

    public void EditorFix()
    {
        Transform graphicsOver = transform.Find("graphics/graphicsOver");

        string skin = mainColor.ToString();

        SkeletonAnimation skeletonAnimation = graphicsOver.GetComponent<SkeletonAnimation>();

        // Setting both initialSkinName and the live skin makes the chosen colour show at once and
        // also serve as the initial skin.
        skeletonAnimation.initialSkinName = skin;
        skeletonAnimation.Skeleton.SetSkin(skin);
    }

    public void ShowColor(bool turn)
    {
        // true shows the lit skeleton and hides the parent sprite; false does the reverse.
        Transform over = transform.Find("graphics/graphicsOver");
        over.parent.GetComponent<SpriteRenderer>().enabled = !turn;
        over.gameObject.SetActive(turn);
    }

    public void Lock()
    {
        locked = true;
    }

    public void Unlock()
    {
        locked = false;
    }

    public void SwitchLock()
    {
        locked = !locked;
    }

    [SerializeField]
    public enum CoinColor
    {
        blue,
        pink,
        green
    }
}
