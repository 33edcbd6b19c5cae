/*
 * Spins a UI wheel with eight sectors to a chosen sector and reports that sector through
 * onFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WheelRoulette : MonoBehaviour
{
    public int ts = 1;
    public float spinTime = 5;
    public int spinNum = 5;

    [SerializeField]
    private RectTransform wheel;

    private bool spin = false;

    public System.Action<int> onFinished;

    void Start()
    {
    }

    public void Spin(int targetSector)
    {
        if (spin)
            return;

        spin = true;
        // A target of zero or below keeps the previous target.
        if (targetSector > 0)
            ts = targetSector;
        StartCoroutine(SpinWheel(spinTime, ts));
    }

    IEnumerator SpinWheel(float time, int targetSector)
    {
        targetSector = Mathf.Clamp(targetSector, 1, 8);

        int count = 8;
        float delta = (360f / count);

        float startAngle = wheel.localEulerAngles.z;
        // Each sector spans 45 degrees. Target 3 with spinNum 5 gives 135 + 1800 + 22.5 = 1957.5,
        // the middle of the sector after five full turns.
        float endAngle = targetSector * delta + 360 * spinNum + delta / 2;

        float t = 0;
        // t grows by deltaTime/time each frame, so the spin lasts about spinTime seconds.
        while (t <= 1)
        {
            float stepAngle = EasingFunction.EaseOutQuint(startAngle, endAngle, t);
            wheel.localRotation = Quaternion.Euler(0, 0, stepAngle);
            yield return null;
            t += Time.deltaTime / time;
        }
        // Snaps to the exact end angle because the last eased step can fall short of t = 1.
        wheel.localRotation = Quaternion.Euler(0, 0, endAngle);

        if (onFinished != null)
            onFinished.Invoke(targetSector);

        spin = false;
    }
}
