using UnityEngine;
using UnityEngine.UI;

public class CardFlare : MonoBehaviour
{
    [SerializeField]
    private Image image;
    public bool autoStart = true;

    private RectTransform rt;

    // Use this for initialization
    void Start()
    {
        rt = image.rectTransform;
        // With autoStart off, Update does not run until enabled is set elsewhere.
        enabled = autoStart;
    }

    // Update is called once per frame
    void Update()
    {
        // Scale pulses between 0.1 and 0.9, one cycle every 2π (about 6.28) seconds.
        rt.localScale = Vector3.one * 0.5f + Vector3.one * Mathf.Sin(Time.time) * 0.4f;
        rt.Rotate(Vector3.forward, Time.deltaTime * 20);
    }
}
