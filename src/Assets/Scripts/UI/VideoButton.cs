/*
 * Pulses the object with looping scale tweens on the X and Y axes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VideoButton : MonoBehaviour
{
    float time = 0.35f;
    public void StartAnimation()
    {
        StartCoroutine(Animation());
    }

    IEnumerator Animation()
    {
        LeanTween.scaleX(gameObject, 1.1f, time).setLoopPingPong().setEaseLinear();
        // Waiting one tween length before Y starts puts the two axes out of phase.
        yield return new WaitForSeconds(time);
        LeanTween.scaleY(gameObject, 1.2f, time).setLoopPingPong().setEaseLinear();
    }
}
