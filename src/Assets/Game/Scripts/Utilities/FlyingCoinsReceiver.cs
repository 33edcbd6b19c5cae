/*
 * Marks the spot that flying coins aim for and plays its feedback when they arrive. Scale restarts
 * the burst and flare particles and pops mainImage up, then bounces it back to normal size.
 * GetScaleFactor gives the size ratio between mainImage and a sender rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyingCoinsReceiver : MonoBehaviour 
{
    public RectTransform mainImage;
    public ParticleSystem burstPS, flaresPS;
    public float scaleOnReceive = 1.1f;
    public Transform receiveRoot;

    void OnEnable()
    {
        burstPS.Stop();
        flaresPS.Stop();
    }

    public void Scale()
    {
        // Stopping before playing restarts each effect even if it is still running from an earlier
        // arrival.
        burstPS.Stop();
        burstPS.Play();
        flaresPS.Stop();
        flaresPS.Play();
        float scaleTime = .8f;
        // Grows to scaleOnReceive over 0.1 s, then the completion callback bounces it back to
        // scale 1 over 0.8 s.
        LeanTween.scale(mainImage.gameObject, Vector3.one * scaleOnReceive, .1f).setEase(LeanTweenType.easeInOutQuint).setOnComplete( ()=> {
            LeanTween.scale(mainImage.gameObject, Vector3.one, scaleTime).setEase(LeanTweenType.easeOutBounce);
        });
    }

    public Vector3 GetScaleFactor(RectTransform sender)
    {
        Vector2 v = mainImage.sizeDelta / sender.sizeDelta;
        return new Vector3(v.x, v.y, 1);
    }
}
