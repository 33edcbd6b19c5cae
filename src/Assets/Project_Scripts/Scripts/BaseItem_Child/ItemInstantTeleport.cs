/*
 * Moves Bob between a pair of teleports. When Bob's physics collider enters an enterExit teleport,
 * Bob is blocked and pulled to the trigger point. He then slides toward the portal point while
 * shrinking to scaleLimit, and is handed to connectedTeleport.TransportToMe. The exit end places
 * him at its own position, grows him back to full scale, holds him for stayingTime, then zeroes
 * his velocity and unblocks him. Each end guards itself with the working and afterwork flags,
 * which AfterWork clears after about half a second while it restores sprite sorting and Bob's z.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemInstantTeleport : BaseItem
{
    public override void configurateItem()
    {
        base.configurateItem();
        // The original sorting of front and back is saved only when both renderers are assigned;
        // the front renderer then starts drawn just above back.
        if (front!=null && back!=null)
        {
            graphicsFront.renderer = front;
            graphicsFront.layerName = graphicsFront.renderer.sortingLayerName;
            graphicsFront.sortingOrder = graphicsFront.renderer.sortingOrder;

            graphicsBack.renderer = back;
            graphicsBack.layerName = graphicsBack.renderer.sortingLayerName;
            graphicsBack.sortingOrder = graphicsBack.renderer.sortingOrder;
            MoveForwardBack();
        }
        // The portal and trigger points are used only as positions, so their marker sprites are
        // hidden.
        portalPoint.GetComponent<SpriteRenderer>().enabled = false;
        triggerPoint.GetComponent<SpriteRenderer>().enabled = false;
    }
    public enum TeleportType
    {
        /// <summary>
        /// An onlyExit teleport ignores trigger entries and can only receive Bob through
        /// TransportToMe.
        /// </summary>
        enterExit, onlyExit
    }
    public string myName;
    private Spine.Unity.SkeletonAnimation graphics;
    private Spine.Unity.SkeletonAnimation graphics_over;
    public TeleportType mainType;
    public ItemInstantTeleport connectedTeleport;
    [SerializeField]private bool working;//now bob teleports
    /// <summary>
    /// Stays true until the delay in AfterWork ends, so entries right after a transfer are ignored
    /// even once working is cleared.
    /// </summary>
    [SerializeField]private bool afterwork;
    public float enteringTime = 0.5f;
    /// <summary>
    /// Lower bound on the speed MovingToTrigger uses, so a slow or standing Bob is still pulled in.
    /// </summary>
    [HideInInspector]public float horizontalEnteringSpeed = 0.5f;
    public float stayingTime;
    public float exitInitScale = 0.5f;
    public float exitingScaleTime = 0.5f;
    public float scaleLimit;
    [HideInInspector][SerializeField]
    private Transform portalPoint;
    [HideInInspector][SerializeField]
    private Transform triggerPoint;
    public SpriteRenderer front;
    public SpriteRenderer back;
    /// <summary>
    /// Snapshot of a renderer's original sorting layer and order, used to restore it later.
    /// </summary>
    public struct SpriteRendererLayer
    {
        public SpriteRenderer renderer;
        public string layerName;
        public int sortingOrder;
    }
    private SpriteRendererLayer graphicsFront;
    private SpriteRendererLayer graphicsBack;
    /// <summary>
    /// Restores the front renderer's own saved layer and order.
    /// </summary>
    private void MoveForwardFront()
    {
        if (graphicsFront.renderer == null) return;
        graphicsFront.renderer.sortingLayerName = graphicsFront.layerName;
        graphicsFront.renderer.sortingOrder = graphicsFront.sortingOrder;
    }
    /// <summary>
    /// Puts the front renderer on back's layer at back's order plus one. For example, if back has
    /// order 5, front draws at 6, just above it.
    /// </summary>
    private void MoveForwardBack()
    {
        if (graphicsFront.renderer == null) return;
        graphicsFront.renderer.sortingLayerName = graphicsBack.layerName;
        graphicsFront.renderer.sortingOrder = graphicsBack.sortingOrder+1;
    }
    void OnTriggerEnter2D(Collider2D col)
    {

        // Only a free enterExit teleport reacts, and only to colliders whose parent is named
        // "physics_states".
        if (mainType == TeleportType.onlyExit) return;
        if (afterwork) return;
        if (working) return;
        if (col.transform.parent == null || col.transform.parent.name != "physics_states")
        {
            return;
        }
        BobController bob = col.GetComponentInParent<BobController>();
        if (bob == null) return;
        // Set before the coroutine starts; it is cleared by the receiving teleport at the end of
        // Exiting.
        bob.isBlocked = true;
        StartCoroutine(Entering(bob.gameObject));
    }
    void OnTriggerExit2D(Collider2D col)
    {
    }
    internal void BobOffsetBack()
    {
        // Sets Bob's z to 3; AfterWork resets it to 0.
        BobController bob = BobController.instance;
        bob.transform.setZ(bob.isFlipped?3 : 3);
    }
    private IEnumerator Entering(GameObject obj)
    {
        PlaySound("Teleporting_Tube");
        working = true;
        afterwork = true;

        MoveForwardFront();
        BobOffsetBack();
       
        // Waits for MovingToTrigger to finish. MovingToPortal then runs alongside the scale loop,
        // and both last enteringTime, so Bob slides and shrinks together.
        yield return StartCoroutine(MovingToTrigger(obj));
        StartCoroutine(MovingToPortal(obj));
        // Each frame adds deltaTime/enteringTime to t. With 0.5 s at 60 fps that is about 30
        // frames, and the last applied t may stop short of 1.
        for (float time = enteringTime, t = 0f; t <= 1f; t += Time.deltaTime / time)
        {
            obj.transform.localScale = EasingTools.EaseVector(Vector3.one, Vector3.one*scaleLimit, t, EasingFunction.Ease.Linear);
            yield return null;
        }
        // Releases this end after its delay, then passes Bob on. TransportToMe does nothing if the
        // connected end is already working.
        StartCoroutine(AfterWork());
        connectedTeleport.TransportToMe(obj);

    }
    /// <summary>
    /// Grows from exitInitScale to 1 over exitingScaleTime, then sets exactly 1 because the loop
    /// can stop before t reaches 1.
    /// </summary>
    private IEnumerator ExitingScale(Transform obj)
    {
        Vector3 startScale = Vector3.one * exitInitScale;
        for (float time = exitingScaleTime, t = 0f; t <= 1f; t += Time.deltaTime / time)
        {
            obj.transform.localScale = EasingTools.EaseVector(startScale, Vector3.one, t, EasingFunction.Ease.Linear);
            yield return null;
        }
        obj.transform.localScale = Vector3.one;
    }
    private IEnumerator MoveToCenterX(Transform obj,float time)
    {
        float t = 0f;
        while (t<=1f)
        {
            obj.transform.localScale = EasingTools.EaseVector(Vector3.one, Vector3.one * scaleLimit, t, EasingFunction.Ease.Linear);
            yield return null;
            t += Time.deltaTime / time;
        }

    }
    public void TransportToMe(GameObject obj)
    {
        // Setting working here also makes this end ignore trigger entries while Bob exits.
        if (working) return;
        working = true;
        StartCoroutine(Exiting(obj));
    }
    private IEnumerator Exiting(GameObject obj)
    {
        afterwork = true;

        MoveForwardFront();
        // Bob lands at the teleport's x and y, with z set to 3.
        Vector3 pos = transform.position;
        pos.z = 3;
        obj.transform.position = pos;
        obj.GetComponent<JumpAbility>().ResetJump();
        StartCoroutine(ExitingScale(obj.transform));
        for (float time = stayingTime, t = 0f; t <= 1f; t += Time.deltaTime / time)
        {
            // The position is reassigned every frame so physics cannot move Bob during
            // stayingTime.
            obj.transform.position = pos;
            yield return null;
        }
        obj.GetComponent<BobController>().rigid_circle.velocity = Vector2.zero;
        obj.GetComponent<BobController>().isBlocked = false;
        StartCoroutine(AfterWork());
    }
    private IEnumerator MovingToTrigger(GameObject obj)
    {
        Vector3 start = obj.transform.position;
        Vector3 end = triggerPoint.position;
        end.z = obj.transform.position.z;
        Rigidbody2D rigid = obj.GetComponent<Rigidbody2D>();
        float distance = Vector3.Distance(start, end);
        // Duration is distance divided by the larger of the current speed and
        // horizontalEnteringSpeed. For example, distance 2 at speed 4 takes 0.5 s, and at speed
        // 0.1 with a floor of 0.5 it takes 4 s. A zero distance ends the loop after one frame.
        float time = distance / Mathf.Max(rigid.velocity.magnitude, horizontalEnteringSpeed);
        for (float timeX = time, t = 0f; t <= 1f; t += Time.deltaTime / timeX)
        {
            obj.transform.position = Vector3.Lerp(start, end, t);
            yield return null;
        }
        obj.transform.position = end;
        yield return null;
    }
    private IEnumerator MovingToPortal(GameObject obj)
    {
        Vector3 start = obj.transform.position;
        Vector3 end = portalPoint.position;
        end.z = obj.transform.position.z;
        // Lerps over enteringTime and then snaps to the portal point.
        for (float time = enteringTime, t = 0f; t <= 1f; t += Time.deltaTime / time)
        {
            obj.transform.position = Vector3.Lerp(start, end, t);
            yield return null;
        }
        obj.transform.position = end;
    }
    private IEnumerator AfterWork()
    {
        // Waits about 0.5 s, then frees this end and restores the back sorting and Bob's z of 0.
        for (float time = 0.5f, t = 0f; t <= 1f; t += Time.deltaTime / time)
        {
            yield return null;
        }
        afterwork = false;
        working = false;
        MoveForwardBack();
        BobController.instance.transform.setZ(0f);
        


    }
}
