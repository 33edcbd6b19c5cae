using System.Collections;
using UnityEngine;

// Blinks the SpriteRenderer on this object on and off for spriteBlinkingTotalDuration seconds, then leaves it shown.
public class BlinkingEffect : MonoBehaviour
{
    public float spriteBlinkingTotalDuration = 1f;
    public float spriteBlinkingMiniDuration = 0.1f;

    private SpriteRenderer spriteRenderer;

    public void StartBlinking()
    {
        if (!gameObject.activeInHierarchy)
        {
            return; // nothing is shown, and a coroutine can't run on an inactive object
        }
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        // A second call restarts the full duration instead of running two blinks.
        StopAllCoroutines();
        StartCoroutine(Blinking());
    }

    IEnumerator Blinking()
    {
        float elapsed = 0;
        float sinceToggle = 0;
        while (elapsed < spriteBlinkingTotalDuration)
        {
            if (sinceToggle >= spriteBlinkingMiniDuration)
            {
                // The remainder is kept rather than reset, so the rhythm doesn't drift with frame
                // time. For example, 0.13 with a 0.1 step leaves 0.03.
                sinceToggle -= spriteBlinkingMiniDuration;
                spriteRenderer.enabled = !spriteRenderer.enabled;
            }
            yield return null;
            elapsed += Time.deltaTime;
            sinceToggle += Time.deltaTime;
        }
        spriteRenderer.enabled = true;
    }

    void OnDisable()
    {
        // Disabling stops the coroutine, so the sprite is forced visible rather than left hidden
        // mid-blink.
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = true;
        }
    }
}
