using UnityEngine;

// A level element mirrored horizontally (negative x scale); ticking flip in the inspector mirrors it on Awake.
public class FlipElement : MonoBehaviour
{
    [SerializeField] private bool flip;

    public bool IsFlipped
    {
        get { return transform.localScale.x < 0; }
    }

    void Awake()
    {
        if (flip && !IsFlipped)
        {
            Vector3 scale = transform.localScale;
            scale.x = -scale.x;
            transform.localScale = scale;
        }
    }
}
