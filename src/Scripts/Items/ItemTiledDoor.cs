/*
 * Animates a sliding door built from a child "door" that holds a tiled sprite "graphics" and a box
 * collider "physics"; the collider transform's scale serves as its size. configurateItem must run
 * first: it finds these children, skins the "cover" animation by markColor, lines up one axis of
 * the open collider with the closed one, and snaps sprite and collider to the current state. The
 * open and close methods compute per-second rates, from completeTime or from absolutSpeed, and
 * start a coroutine that subtracts them on each unpaused frame. When the sprite reaches its
 * target, the coroutine snaps everything, applies the lock setting and sends EVENT_SWITCHED.
 */
using UnityEngine;
using System.Collections;
using U = Utility;
using Spine.Unity;

[SelectionBase]
public class ItemTiledDoor : BaseItem {
	public const int EVENT_SWITCHED = 0;

    /// <summary>
    /// Flips as soon as a move starts, not when it ends, so the open and close methods test the
    /// target state.
    /// </summary>
    [SerializeField] public bool isOpened = true;
	[SerializeField] public bool isFlipped = false;
    [SerializeField] public float completeTime = 0.2f;
	[SerializeField] public float dimensionsOpenX;
	[SerializeField] public float dimensionsOpenY = 0.47f;
	[SerializeField] public float dimensionsCloseX = 2f;
	[SerializeField] public float dimensionsCloseY = 0.47f;
	/// <summary>
	/// This and the next field are copied into isLocked when a close or an open finishes. Once
	/// isLocked is true, every open and close method returns early, so nothing in this class moves
	/// the door or clears the lock again.
	/// </summary>
	[SerializeField] public bool toLockOnClose = false;
	[SerializeField] public bool toLockOnOpen = false;
	[SerializeField] public bool IsEditorMode = false;
	public bool IsInfoMode;

	private GameObject door;
	private Vector2 speed;
	private Vector2 dimensionsOpen;
	private Vector2 dimensionsClose;
	/// <summary>
	/// Local position and scale of the collider transform at each end; the scale values act as the
	/// collider size.
	/// </summary>
	[SerializeField] public Vector2 posColliderOpen;
	[SerializeField] public Vector2 posColliderClose;
	[SerializeField] public Vector2 sizeColliderOpen;
	[SerializeField] public Vector2 sizeColliderClose;
	private SpriteRenderer tiledSprite;
	private bool isLocked = false;
	private float colliderCloseWidth;
	private Vector2 closePosition;
	private BoxCollider2D doorCollider;
    private Vector2 colliderSpeed;
    private Coroutine openCoroutineDoor = null;
    private Coroutine closeCoroutineDoor = null;
    [HideInInspector]public MarkColor markColor;

    /// <summary>
    /// Per-second rates subtracted from the collider's local position and scale each frame; their
    /// signs set the direction of travel.
    /// </summary>
    private Vector3 speedPosCollider;
    private Vector3 speedSizeCollider;

    /// <summary>
    /// Units per second for the BySpeed methods; configurateItem replaces a value of 0 or less with
    /// Consts.doorDefaultSpeed.
    /// </summary>
    public float absolutSpeed;

	public enum MarkColor {
		blue,
		green,
		purple,
		red,
		yellow,
	}


	public override void configurateItem() {
		base.configurateItem();
		
		dimensionsOpen = new Vector2(dimensionsOpenX, dimensionsOpenY);
        dimensionsClose = new Vector2(dimensionsCloseX, dimensionsCloseY);

        Transform doorTransform = transform.Find("door");
        door = doorTransform != null ? doorTransform.gameObject : null;

        // configurateItem stops here, and the sprite and collider references stay null.
        if (door == null) {
            Debug.LogError("gameobject 'door' not found. configurateItem() return.");
            return;
        }

        tiledSprite = door.transform.Find("graphics").GetComponent<SpriteRenderer>();
		doorCollider = door.transform.Find("physics").GetComponent<BoxCollider2D>();
        Debug.Log(markColor.ToString());
        transform.Find("cover").GetComponentInChildren<SkeletonAnimation>().Skeleton.SetSkin(markColor.ToString());

        // Makes the open collider match the closed one along the open collider's longer axis, so
        // only the other axis changes: open scale (1.5, 0.2) with closed (3, 0.5) becomes (3,
        // 0.2).
        if (sizeColliderOpen.x > sizeColliderOpen.y) {
            sizeColliderOpen.x = sizeColliderClose.x;
            posColliderOpen.x = posColliderClose.x;
        } else {
            sizeColliderOpen.y = sizeColliderClose.y;
            posColliderOpen.y = posColliderClose.y;
        }

        // Sets the starting look directly, with no animation.
        if (isOpened) {
			tiledSprite.size = new Vector2(dimensionsOpenX, dimensionsOpenY);
			doorCollider.transform.localScale = new Vector3(sizeColliderOpen.x, sizeColliderOpen.y);
		} else {
			tiledSprite.size = new Vector2(dimensionsCloseX, dimensionsCloseY);
			doorCollider.transform.localScale = new Vector3(sizeColliderClose.x, sizeColliderClose.y);
		}

        if(absolutSpeed <= 0) {
            absolutSpeed = Consts.doorDefaultSpeed;
        }
        
	}

	public void openDoor() {
		if (isOpened || isLocked) {
            return;
        }
        // Stopping the running move lets the new one start from the sprite's current size, so a
        // door can reverse midway.
        if(closeCoroutineDoor != null) {
            StopCoroutine(closeCoroutineDoor);
        }

        // Rate = (closed - open) / completeTime, subtracted each frame: a closed width of 2, an
        // open width of 0 and a completeTime of 0.2 give 10 per second, so the width falls from 2
        // to 0 in 0.2 s.
        speed = new Vector2(((dimensionsClose.x - dimensionsOpen.x) / completeTime),
			((dimensionsClose.y - dimensionsOpen.y) / completeTime));

        // The signs turn each collider rate into the size of the difference divided by
        // completeTime. So while opening, localPosition.x falls, localPosition.y rises and the
        // scale shrinks, whichever endpoint is larger; closeDoor uses the opposite signs.
        int signX = posColliderClose.x <= posColliderOpen.x ? 1 : -1;
        int signY = posColliderClose.y >= posColliderOpen.y ? 1 : -1;

        speedPosCollider = new Vector3(signX  * (posColliderOpen.x - posColliderClose.x) / completeTime , signY * (posColliderOpen.y - posColliderClose.y) / completeTime);

        signX = sizeColliderClose.x >= sizeColliderOpen.x ? 1 : -1;
        signY = (sizeColliderClose.y >= sizeColliderOpen.y) ? 1 : -1;

        speedSizeCollider = new Vector3(signX * (sizeColliderClose.x - sizeColliderOpen.x) / completeTime, signY * (sizeColliderClose.y - sizeColliderOpen.y) / completeTime);

        openCoroutineDoor = StartCoroutine(MoveDoorToOpen());
		isOpened = true;
	}

	public void closeDoor() {
		if (!isOpened || isLocked) {
			return;
        }

        if (openCoroutineDoor != null) {
            StopCoroutine(openCoroutineDoor);
        }

        // Negative of the opening rate, so subtracting it grows the sprite back toward the closed
        // size.
        speed = new Vector2(((dimensionsOpen.x - dimensionsClose.x) / completeTime),
			((dimensionsOpen.y - dimensionsClose.y) / completeTime));

        int signX = (posColliderClose.x >= posColliderOpen.x) ? 1 : -1;
        int signY = (posColliderClose.y <= posColliderOpen.y) ? 1 : -1;

        speedPosCollider = new Vector3(signX * (posColliderOpen.x - posColliderClose.x) / completeTime, signY * (posColliderOpen.y - posColliderClose.y) / completeTime);

        signX = (sizeColliderClose.x >= sizeColliderOpen.x) ? -1 : 1;
        signY = (sizeColliderClose.y >= sizeColliderOpen.y) ? -1 : 1;

        speedSizeCollider = new Vector3(signX * (sizeColliderClose.x - sizeColliderOpen.x) / completeTime, signY * (sizeColliderClose.y - sizeColliderOpen.y) / completeTime);

        closeCoroutineDoor = StartCoroutine(MoveDoorToClose());
        isOpened = false;
    }

    public void openDoorBySpeed() {
        if (isOpened || isLocked) {
            return;
        }
        if (closeCoroutineDoor != null) {
            StopCoroutine(closeCoroutineDoor);
        }

        // Each sprite axis moves at absolutSpeed toward its target, and an axis whose ends are
        // equal gets 0 from Sign.
        speed = new Vector2(Sign(dimensionsClose.x - dimensionsOpen.x) * absolutSpeed,
            Sign(dimensionsClose.y - dimensionsOpen.y) * absolutSpeed);

        int signX = posColliderClose.x <= posColliderOpen.x ? 1 : -1;
        int signY = posColliderClose.y >= posColliderOpen.y ? 1 : -1;

        // The collider position moves at half the rate of its scale, in the same directions as in
        // openDoor.
        speedPosCollider = new Vector3(Sign(signX * (posColliderOpen.x - posColliderClose.x)) * absolutSpeed * 0.5f,
            Sign(signY * (posColliderOpen.y - posColliderClose.y)) * absolutSpeed * 0.5f);

        signX = sizeColliderClose.x >= sizeColliderOpen.x ? 1 : -1;
        signY = (sizeColliderClose.y >= sizeColliderOpen.y) ? 1 : -1;

        speedSizeCollider = new Vector3( Sign(signX * (sizeColliderClose.x - sizeColliderOpen.x)) * absolutSpeed,
            Sign(signY * (sizeColliderClose.y - sizeColliderOpen.y)) * absolutSpeed);

        // Freezes the collider's longer axis, the one configurateItem made equal at both ends, so
        // only the shorter axis moves.
        if (sizeColliderOpen.x > sizeColliderOpen.y) {
            speedPosCollider.x = 0;
            speedSizeCollider.x = 0;
        } else {
            speedPosCollider.y = 0;
            speedSizeCollider.y = 0;
        }

        openCoroutineDoor = StartCoroutine(MoveDoorToOpen());
        isOpened = true;
    }

    public void closeDoorBySpeed() {
        if (!isOpened || isLocked) {
            return;
        }

        if (openCoroutineDoor != null) {
            StopCoroutine(openCoroutineDoor);
        }

        speed = new Vector2(Sign(dimensionsOpen.x - dimensionsClose.x) * absolutSpeed,
            Sign(dimensionsOpen.y - dimensionsClose.y) * absolutSpeed);

        int signX = posColliderClose.x >= posColliderOpen.x ? 1 : -1;
        int signY = posColliderClose.y <= posColliderOpen.y ? 1 : -1;

        speedPosCollider = new Vector3(Sign(signX * (posColliderOpen.x - posColliderClose.x)) * absolutSpeed * 0.5f,
            Sign(signY * (posColliderOpen.y - posColliderClose.y)) * absolutSpeed * 0.5f);

        signX = (sizeColliderClose.x >= sizeColliderOpen.x) ? -1 : 1;
        signY = (sizeColliderClose.y >= sizeColliderOpen.y) ? -1 : 1;

        speedSizeCollider = new Vector3(Sign(signX * (sizeColliderClose.x - sizeColliderOpen.x)) * absolutSpeed,
            Sign(signY * (sizeColliderClose.y - sizeColliderOpen.y)) * absolutSpeed);

        if (sizeColliderOpen.x > sizeColliderOpen.y) {
            speedPosCollider.x = 0;
            speedSizeCollider.x = 0;
        } else {
            speedPosCollider.y = 0;
            speedSizeCollider.y = 0;
        }

        closeCoroutineDoor = StartCoroutine(MoveDoorToClose());
        isOpened = false;
    }

    /// <summary>
    /// Unlike Mathf.Sign, returns 0 for 0, so an axis with equal ends gets no speed.
    /// </summary>
    private static int Sign(float num) {
        if (num < 0) {
            return -1;
        }
        if (num > 0) {
            return 1;
        }
        return 0;
    }

    IEnumerator MoveDoorToOpen() {
		IsActiveCoroutine = true;
        Transform collider = doorCollider.transform;

        while (true) {
            if (!Level.Instance.IsPauseLevel) {
                // Stops once both sprite axes are at or below the open size, then snaps everything
                // exactly, which removes any overshoot from the last frame. This relies on the
                // open size being no larger than the closed size on each axis.
                if (tiledSprite.size.x <= dimensionsOpen.x && tiledSprite.size.y <= dimensionsOpen.y) {
                    tiledSprite.size = dimensionsOpen;
                    collider.localPosition = posColliderOpen;
                    collider.localScale = sizeColliderOpen;
                    break;
                }

                collider.localPosition -= speedPosCollider * Time.deltaTime;
                collider.localScale -= speedSizeCollider * Time.deltaTime;
                tiledSprite.size -= speed * Time.deltaTime;

                // Unity treats a yielded value that is not a yield instruction like null and
                // resumes on the next frame; while the level is paused, nothing moves.
                yield return Time.deltaTime;
            } else {
                yield return null;
            }
        }

		// Completion step: the lock setting applies only here. The collider is turned off while
		// the door is open so it stops blocking, and MoveDoorToClose turns it back on before
		// moving.
		isLocked = toLockOnOpen;
		SendEventType(EVENT_SWITCHED, "Switched");

		doorCollider.enabled = false;

		IsActiveCoroutine = false;
    }

    IEnumerator MoveDoorToClose() {
		IsActiveCoroutine = true;

        doorCollider.enabled = true;
        Transform collider = doorCollider.transform;

        while (true) {
            if (!Level.Instance.IsPauseLevel) {
                // Mirror of the opening check: the loop ends when both sprite axes reach at least
                // the closed size.
                if (tiledSprite.size.x >= dimensionsClose.x && tiledSprite.size.y >= dimensionsClose.y) {
                    tiledSprite.size = dimensionsClose;
                    collider.localPosition = posColliderClose;
                    collider.localScale = sizeColliderClose;
                    break;
                }

                collider.localPosition -= speedPosCollider * Time.deltaTime;
                collider.localScale -= speedSizeCollider * Time.deltaTime;
                tiledSprite.size -= speed * Time.deltaTime;
                
                yield return Time.deltaTime;
            } else {
                yield return null;
            }

        }

        isLocked = toLockOnClose;
		SendEventType(EVENT_SWITCHED, "Switched");

		IsActiveCoroutine = false;
	}
}
