/*
 * Animates one UI coin or heart along a curved path into a FlyingCoinsReceiver and then destroys
 * it. Fly starts the FlyToReciver coroutine. After an optional delay, that coroutine starts the
 * chosen particle effects. Hearts first pre-scale. During the flight, position and scale are eased
 * together. The receiver is popped near arrival if requested, and onComplete is raised just before
 * destruction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyngCoin : MonoBehaviour 
{
    [SerializeField] RectTransform mainImage;
    public FlyingCoinsReceiver coinsReceiver;
    [SerializeField] ParticleSystem psStars, psFlare, psTrail;
    [SerializeField] TrailRenderer trail;
    public System.Action onComplete;

    /// <summary>
    /// Stops the trail and effects as the coin becomes enabled, so clones made from an active
    /// template do not start with effects already running.
    /// </summary>
    void OnEnable()
    {
        trail.emitting = false;
        psStars.Stop();
        psFlare.Stop();
    }

    public void Fly(FlyingCoinsReceiver coinsReceiver, float delay, float time, bool withTrail, bool withStars, bool scaleReciverOnComplete, FlyingCoins2.Type type)
    {
        StartCoroutine(FlyToReciver(coinsReceiver, delay, time, withTrail, withStars, scaleReciverOnComplete, type));
    }

    IEnumerator FlyToReciver(FlyingCoinsReceiver coinsReceiver, float delay, float time, bool withTrail, bool withStars, bool scaleReciverOnComplete, FlyingCoins2.Type type)
    {
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        psFlare.Play();

        Vector3 start = transform.position;
        Vector3 end = coinsReceiver.transform.position;
        Vector3 scaleStart = transform.localScale;
        Vector3 scaleEnd = coinsReceiver.transform.localScale;
        if (withStars)
        {
            psStars.gameObject.SetActive(true);
            psStars.Play();
        }

        if (withTrail)
        {
            psTrail.gameObject.SetActive(true);
            psTrail.Play();
        }
        
        psFlare.Play();
        float trailTime = trail.time;
        // When the receiver should be scaled, this starts false and flips true after the one Scale
        // call. Otherwise it starts true, and no call is made.
        bool scaleReciver = !scaleReciverOnComplete;
        
        // Hearts first grow over 0.5 s to 85% of the way from their own scale to the receiver's.
        // The flight then continues from that scale.
        if (type == FlyingCoins2.Type.hearts)
        {
            float heartScaleTime = .5f;
            Vector3 fEndScale = EasingTools.EaseVector(scaleStart, scaleEnd, .85f, EasingFunction.Ease.Linear);
            float fPt = 0;
            while(fPt <= 1f)
            {
                transform.localScale = EasingTools.EaseVector(scaleStart, fEndScale, fPt, EasingFunction.Ease.Linear);
                yield return null;
                fPt += Time.deltaTime / heartScaleTime;
            }
            scaleStart = transform.localScale;
        }

        float ftime = 0;
        while(ftime <= 1f)
        {
            // The arc is 0 at both ends and 1 at mid-flight. The subtracted offset bows the path
            // one unit down and left, and the eased endpoints are kept.
            float curvPos = Mathf.Sin(ftime * Mathf.PI);
            transform.localScale = EasingTools.EaseVector(scaleStart, scaleEnd, ftime, EasingFunction.Ease.Linear);
            transform.position = EasingTools.EaseVector(start, end, ftime, EasingFunction.Ease.EaseInSine) - (Vector3.up + Vector3.right) * curvPos;
            if (withTrail)
            {
                // Trail length grows with progress, and its width follows the arc, so the trail is
                // thin at both ends.
                trail.time = trailTime * ftime;
                trail.widthMultiplier = ftime * 5f * curvPos;
            }
            yield return null;
            // Fires once progress passes 0.9, which is a little before the coin reaches the
            // receiver.
            if(!scaleReciver && ftime > .9f)
            {
                coinsReceiver.Scale();
                scaleReciver = true;
            }
            ftime += Time.deltaTime / time;
        }
        if (onComplete != null)
            onComplete();
        Destroy(gameObject);
    }
}
