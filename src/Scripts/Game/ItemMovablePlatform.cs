/*
 * Moves a platform back and forth along a path of points, which are read from the children of
 * PathContainer when the item is configured. Each call to ToMove stops any run in progress and
 * queues the points between the current index and one end of the path. MovePlatform then drives
 * the Rigidbody2D toward each queued point in turn, one frame at a time, while the game is not
 * paused. CurrentPoint, direction and the queue are shared state between ToMove and the coroutine,
 * and isBeginStart makes sure StartMoving is sent only once per run. The CheckPoint and
 * CheckTheEndMoving hooks, and the OnStart and OnFinish actions, let derived items react to the
 * movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemMovablePlatform : BaseItem
{
  /// <summary>
  /// Set by the move methods and reset to idle when a run ends. A value of front makes the next
  /// ToMove head back toward index 0.
  /// </summary>
  [HideInInspector]
  public MovableType direction;

  [HideInInspector]
  public float speed;
  public Transform PathContainer;

  public Collider2D TouchCollider;

  [TooltipAttribute("This stores the layers we want the raycast/overlap to hit (make sure this GameObject's layer is included!)")]
  public LayerMask LayerTouch = Physics2D.DefaultRaycastLayers;
  /// <summary>
  /// Index in WayPoints of the last point reached, or of the point being approached when a run is
  /// cut short.
  /// </summary>
  [HideInInspector]
  public int CurrentPoint;

  /// <summary>
  /// Holds world positions of PathContainer's children, in child order. It stays null when there is
  /// no PathContainer, which makes ToMove do nothing.
  /// </summary>
  protected List<Vector2> WayPoints;
  /// <summary>
  /// Queue of points still to visit in the current run. MovePlatform consumes it from the front.
  /// </summary>
  protected List<WayPoint> CurrentWayPoints;
  protected WayPoint NextPoint;
  protected Coroutine MovingCoroutine;

  /// <summary>
  /// Holds the velocity last given to the body, and is zero once a run ends.
  /// </summary>
  protected Vector2 ChangeSpeed { get; set; }

  public override void configurateItem()
  {
    base.configurateItem();
    TouchCollider = transform.Find("touch").GetComponent<BoxCollider2D>();
    if (PathContainer != null)
    {
      WayPoints = new List<Vector2>();
      // Only x and y of each child's world position are kept.
      for (int i = 0; i < PathContainer.childCount; i++)
      {
        WayPoints.Add(new Vector2(PathContainer.GetChild(i).position.x, PathContainer.GetChild(i).position.y));
      }
    }
  }

  /// <summary>
  /// Picks a direction and starts a run. If a run is already in progress, it stops it and takes the
  /// target it was heading for as the new CurrentPoint, so a tap mid-run reverses from there.
  /// Example with 4 points: from index 0 in idle, it queues 1, 2, 3. After arriving, CurrentPoint
  /// is 3, so 3+1==4 forces the move back and queues 2, 1, 0.
  /// </summary>
  protected virtual void ToMove()
  {
    if (CurrentWayPoints != null)
    {
      if (MovingCoroutine != null)
      {
        StopCoroutine(MovingCoroutine);
      }
      MovingCoroutine = null;

      if (NextPoint != null)
      {
        CurrentPoint = NextPoint.id;
      }

      CurrentWayPoints.Clear();
    }

    if (WayPoints == null || WayPoints.Count == 0)
    {
      return;
    }
    CurrentWayPoints = new List<WayPoint>();
    // Starting at the last point always sends the platform back toward index 0.
    if (CurrentPoint + 1 == WayPoints.Count)
    {
      direction = MovableType.front;
    }
    // isBeginStart stays true until MovePlatform finishes, so a tap during a run does not send
    // StartMoving again.
    if (!isBeginStart)
    {
      SendEventType(EVENT_START_MOVING, "StartMoving");
      isBeginStart = true;
    }

    if (direction == MovableType.front)
    {
      toMoveBackTillEnd();
    }
    else
    {
      toMoveFrontTillEnd();
    }

  }

  /// <summary>
  /// Queues indices CurrentPoint-1 down to 0 and sets direction to back. At index 0 it queues
  /// nothing and no coroutine starts.
  /// </summary>
  void toMoveBackTillEnd()
  {
    direction = MovableType.back;
    if (CurrentPoint == 0)
    {
      return;
    }
    for (int i = CurrentPoint - 1; i >= 0; i--)
    {
      WayPoint way = new WayPoint();
      way.id = i;
      way.point = WayPoints[i];
      CurrentWayPoints.Add(way);
    }
    if (CurrentWayPoints.Count > 0)
    {
      if (MovingCoroutine != null)
      {
        StopCoroutine(MovingCoroutine);
        MovingCoroutine = null;
      }
      MovingCoroutine = StartCoroutine(MovePlatform());
    }
  }

  /// <summary>
  /// Queues indices CurrentPoint+1 up to the last point and sets direction to front. At the last
  /// index it queues nothing.
  /// </summary>
  void toMoveFrontTillEnd()
  {
    direction = MovableType.front;
    if (CurrentPoint >= WayPoints.Count - 1)
    {
      return;
    }
    for (int i = CurrentPoint + 1; i < WayPoints.Count; i++)
    {
      WayPoint way = new WayPoint();
      way.id = i;
      way.point = WayPoints[i];
      CurrentWayPoints.Add(way);
    }
    if (CurrentWayPoints.Count > 0)
    {
      if (MovingCoroutine != null)
      {
        StopCoroutine(MovingCoroutine);
        MovingCoroutine = null;
      }
      MovingCoroutine = StartCoroutine(MovePlatform());
    }
  }

  protected Action OnStart;
  protected Action OnFinish;

  /// <summary>
  /// Pops the first target, then each frame sets a velocity toward it. Within 0.05 units it snaps
  /// onto the point and takes the next one, until the queue is empty. At the end it zeroes the
  /// velocity, sets direction to idle, clears isBeginStart and sends EndMoving.
  /// </summary>
  protected virtual IEnumerator MovePlatform()
  {
    if (OnStart != null)
    {
      OnStart();
    }
    NextPoint = CurrentWayPoints[0];
    CheckPoint();
    CurrentWayPoints.RemoveAt(0);
    int SlowMotion = 10;
    // GetComponentInParent looks on the "physics" child and then up through its parents.
    Rigidbody2D rb = transform.Find("physics").GetComponentInParent<Rigidbody2D>();
    while (true)
    {
      if (Level.Instance.IsPauseLevel)
      {
        rb.velocity = Vector2.zero;
        yield return null;
      }
      else
      {
        transform.Find("physics").GetComponentInParent<Rigidbody2D>().velocity = Vector2.zero;
        Vector2 getVector = Vector2.zero;
        Vector3 Target = NextPoint.point;

        // The exact equality tests choose a pure vertical or pure horizontal step.
        if (System.Math.Abs(transform.position.x - Target.x) <= 0f)
        {
          getVector.y = transform.position.y > Target.y ? -1 : 1;
        }
        else if (System.Math.Abs(transform.position.y - Target.y) <= 0f)
        {
          getVector.x = transform.position.x > Target.x ? -1 : 1;
        }
        else
        {
          // Splits a unit of speed in proportion to the distance on each axis. For dx=3 and dy=1,
          // x gets 0.75 and y gets 0.25, so |x|+|y| is 1 before the step is scaled by speed.
          float diffY = Mathf.Abs(transform.position.y - Target.y);
          float diffX = Mathf.Abs(transform.position.x - Target.x);
          getVector.x = diffX / (diffX + diffY);
          getVector.y = 1 - getVector.x;

          getVector.x = transform.position.x > Target.x ? -getVector.x : getVector.x;
          getVector.y = transform.position.y > Target.y ? -getVector.y : getVector.y;
        }
        getVector *= speed;
        // Eases in after each point: the velocity is divided by 10, 8, 6, 4, then 2 over five
        // frames, and is then used at full speed.
        if (SlowMotion > 0)
        {
          getVector /= SlowMotion;

          SlowMotion -= 2;
        }
        rb.velocity = getVector;

        ChangeSpeed = rb.velocity;
        // A float yielded from a Unity coroutine resumes on the next frame, just as null does.
        yield return Time.deltaTime;
        if (Vector3.Distance(transform.position, NextPoint.point) <= 0.05f)
        {
          SlowMotion = 10;
          transform.position = NextPoint.point;
          CurrentPoint = NextPoint.id;

          if (CurrentWayPoints.Count > 0)
          {
            NextPoint = CurrentWayPoints[0];
            CheckPoint();
            CurrentWayPoints.RemoveAt(0);
          }
          else
          {
            if (OnFinish != null)
            {
              OnFinish();
            }
            break;
          }
        }
      }
    }
    transform.Find("physics").GetComponentInParent<Rigidbody2D>().velocity = Vector2.zero;
    ChangeSpeed = transform.Find("physics").GetComponentInParent<Rigidbody2D>().velocity;
    NextPoint = null;
    CurrentWayPoints.Clear();
    CheckTheEndMoving();
    direction = MovableType.idle;
    isBeginStart = false;
    SendEventType(EVENT_END_MOVING, "EndMoving");
    yield return null;
  }

  protected bool isBeginStart;
  /// <summary>
  /// Halts every coroutine on this item and zeroes the velocity. It does not reset direction or
  /// isBeginStart, and it sends no EndMoving event.
  /// </summary>
  public virtual void Stop()
  {
    StopAllCoroutines();
    transform.Find("physics").GetComponentInParent<Rigidbody2D>().velocity = Vector3.zero;
  }

  /// <summary>
  /// Rotates the list in place one slot toward its end and returns it. For example, [a,b,c] becomes
  /// [c,a,b]. Lists of 0 or 1 items are left unchanged.
  /// </summary>
  protected List<T> Reverse<T>(List<T> list)
  {
    if (list.Count > 1)
    {
      T tmp = list[list.Count - 1];
      for (int i = list.Count - 1; i != 0; i--)
      {
        list[i] = list[i - 1];
      }

      list[0] = tmp;
    }
    return list;
  }

  /// <summary>
  /// Called each time a new target is taken as NextPoint, before it is removed from the queue.
  /// </summary>
  protected virtual void CheckPoint()
  {

  }

  protected virtual void CheckTheEndMoving()
  {

  }

  /// <summary>
  /// Event ids passed to SendEventType when a run begins and when it ends.
  /// </summary>
  public static int EVENT_START_MOVING = 0;
  public static int EVENT_END_MOVING = 1;

  public class WayPoint
  {
    public int id;
    public Vector2 point;
  }
  public enum MovableType
  {
    idle,
    front,
    back
  }
}
