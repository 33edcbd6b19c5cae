using UnityEngine;

// A gentle pulse of the element's scale while the component is enabled (VideoPrize turns it on when the prize is available).
public class UISimpleAnimations : MonoBehaviour
{
    [SerializeField] private float pulseAmount = 0.05f;
    [SerializeField] private float pulsePeriod = 1f;

    private Vector3 baseScale;
    private float time;

    void OnEnable()
    {
        baseScale = transform.localScale;
        time = 0;
    }

    void Update()
    {
        time += Time.deltaTime;
        transform.localScale = baseScale * (1f + pulseAmount * Mathf.Sin(time * 2f * Mathf.PI / pulsePeriod));
    }

    void OnDisable()
    {
        transform.localScale = baseScale;
    }
}
