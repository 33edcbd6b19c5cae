/*
 * Camera that follows the target's x position inside the Horizontal range while following is on,
 * leaving y and z alone. In the same frame, after following, Lean Touch drag of
 * RequiredFingerCount fingers pans it with dampening. Each panned axis is then clamped to its
 * range.
 */
using UnityEngine;

public class CameraSmoothMovement : MonoBehaviour {

    /// <summary>
    /// When true, LateUpdate returns before any follow or pan movement.
    /// </summary>
    bool isLevelOnPause;

    public Camera Camera;
    public Vector2 Horizontal;
    public Vector2 Vertical;
    public bool MoveHorizontal;
    public bool MoveVertical;
    [Tooltip("Ignore fingers if the finger count doesn't match? (0 = any)")]
    public int RequiredFingerCount = 2;
    [Tooltip("The distance from the camera the world drag delta will be calculated from (this only matters for perspective cameras)")]
    public float Distance = 1f;
    [Tooltip("The sensitivity of the movement, use -1 to invert")]
    public float Sensitivity = 1f;
    [Tooltip("How quickly the zoom reaches the target value")]
    public float Dampening = 10f;
    private Vector3 remainingDelta;
    private bool isFingersNear;
    private bool cameraFingerMove;
    [Tooltip("The distance from the camera the world drag delta will be calculated from (this only matters for perspective cameras)")]
    public float DistanceBetweenFingers = 80f;
    /// <summary>
    /// When false, the camera moves only by finger panning.
    /// </summary>
    public bool following = true;
    public Transform target;
    public float SmoothDistance = 6f;
    public float SmoothSpeed = 0.3f;

    /// <summary>
    /// Runs after all Update calls, so a target moved in Update is read at its new position.
    /// </summary>
    void LateUpdate()
    {
        if (isLevelOnPause)
        {
            return;
        }

        if (!isFingersNear && following)
        {
            float posx = target.position.x;

            if (Mathf.Abs(posx - target.position.x) <= 0.0f)
            {
                cameraFingerMove = false;
            }

            posx = Mathf.Clamp(posx, Horizontal.x, Horizontal.y);

            // Only x follows the target; y stays where panning or the scene left it.
            transform.position = new Vector3(posx, transform.position.y, transform.position.z);
        }

        // Make sure the camera exists
        if (Lean.Touch.LeanTouch.GetCamera(ref Camera, gameObject) == true)
        {
            // Record the current local position
            var oldLocalPosition = transform.localPosition;

            // Calculate the world position delta for the specified fingers
            var worldDelta = Lean.Touch.LeanGesture.GetWorldDelta(Lean.Touch.LeanTouch.GetFingers(true, RequiredFingerCount), Distance, Camera);

            // Make sure movement is restricted to the axis<s> specified?
            if (MoveHorizontal == false) worldDelta.x = 0.0f;
            // Disabled axes add no drag, e.g. with only MoveHorizontal set a diagonal drag moves x
            // alone.
            if (MoveVertical == false) worldDelta.y = 0.0f;

            // Apply the translation (accounting for sensitivity)
            transform.position -= worldDelta * Sensitivity;

            // Increment remaining delta
            remainingDelta += transform.localPosition - oldLocalPosition;

            // Get t value
            var factor = Lean.Touch.LeanTouch.GetDampenFactor(Dampening, Time.deltaTime);

            // Dampen remainingDelta
            var newRemainingDelta = Vector3.Lerp(remainingDelta, Vector3.zero, factor);

            // Applies only part of the accumulated drag; e.g. remainingDelta 1 with factor 0.2
            // moves the camera 0.2 and carries 0.8 forward.
            transform.localPosition = oldLocalPosition + remainingDelta - newRemainingDelta;

            remainingDelta = newRemainingDelta;

            float posx = transform.position.x;
            float posy = transform.position.y;

            // Clamping is done only for panning axes, so a disabled axis keeps its current
            // position.
            if (MoveHorizontal)
            {
                posx = Mathf.Clamp(posx, Horizontal.x, Horizontal.y);
                transform.position = new Vector3(posx, transform.position.y, transform.position.z);
            }
            if (MoveVertical)
            {
                posy = Mathf.Clamp(posy, Vertical.x, Vertical.y);
                transform.position = new Vector3(transform.position.x, posy, transform.position.z);
            }
            cameraFingerMove = true;
        }
    }

}
