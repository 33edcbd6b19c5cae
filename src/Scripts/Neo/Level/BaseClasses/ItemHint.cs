/*
 * Fades a hint object and all its child renderers between transparent and opaque. Show and Hide
 * run a coroutine that eases currentAlpha from its present value to the target, so a Hide that
 * cuts into a Show fades from the partial alpha. ShowForced and HideForced jump at once. Each
 * update writes the alpha into every renderer it recognises under the object and turns renderers
 * off at zero alpha. showForbidden blocks showing and suppresses the hide event.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;
using DG.Tweening;

[SelectionBase]
public class ItemHint : BaseItem
{
    [Range(0, 3)]
    public float showDuration = 1.2f;
    [Range(0, 3)]
    public float hideDuration = 0.8f;
    public bool showAtStart;
    public bool showForbidden;

    public UnityEvent onHintShow;
    public UnityEvent onHintHide;

    /// <summary>
    /// The last applied alpha in 0..1, and the starting point of the next fade.
    /// </summary>
    protected float currentAlpha = 1f;
    protected float startAlpha = 1f;
    protected float endAlpha = 1f;
    protected float animationTime;
    protected float animationDuration;

    protected Coroutine currentCoroutine;

    public override void configurateItem()
    {
        base.configurateItem();
        if (showAtStart)
        {
            ShowForced();
        }
        else
        {
            HideForced();
        }
    }

    public void Show()
    {
        if (!showForbidden)
        {
            // onHintShow fires when the fade begins, not when it ends.
            ChangeAlphaByCoroutine(1f, showDuration);
            if (onHintShow != null)
            {
                onHintShow.Invoke();
            }
        }
    }

    public void Hide()
    {
        // The fade always runs; showForbidden suppresses only the hide event.
        ChangeAlphaByCoroutine(0, hideDuration);
        if (onHintHide != null && !showForbidden)
        {
            onHintHide.Invoke();
        }
    }

    protected void ChangeAlphaByCoroutine(float endAlphaValue, float animationDurationValue)
    {
        animationTime = 0;
        startAlpha = currentAlpha;
        endAlpha = endAlphaValue;
        animationDuration = animationDurationValue;
        // Stopping the old fade first means only one coroutine ever writes the alpha.
        StopCurrentCoroutine();
        currentCoroutine = StartCoroutine(ChangeAlphaThread());
    }

    public void ShowForced()
    {
        if (!showForbidden)
        {
            SetAlpha(1f, true);
        }
    }

    public void HideForced()
    {
        SetAlpha(0f, true);
    }

    protected void SetAlpha(float alpha, bool updateVisual)
    {
        // Clamps to [0,1], so eased values slightly past the target do no harm.
        alpha = Mathf.Min(1f, alpha);
        alpha = Mathf.Max(0f, alpha);
        currentAlpha = alpha;

        if (updateVisual)
        {
            UpdateVisualAlpha();
        }

    }

    protected void UpdateVisualAlpha()
    {
        // Includes this object's own transform; by default, inactive children are skipped.
        Transform[] arr = gameObject.GetComponentsInChildren<Transform>();

        // The cast truncates: 0.5 gives 127. The byte is 0 only when currentAlpha is below 1/255.
        byte alpha = ((byte)(currentAlpha * 255));
        foreach (Transform tr in arr)
        {
            ApplyAlphaTo(tr, alpha);
            SetRenderActive(tr, alpha != 0);
        }
    }
    /// <summary>
    /// The first match wins, in this order: SpriteRenderer, TextMeshPro, then MeshRenderer. The
    /// return value tells whether any of them was found.
    /// </summary>
    protected bool SetRenderActive(Transform obj, bool value)
    {
        if (obj.GetComponent<SpriteRenderer>() != null)
        {
            obj.GetComponent<SpriteRenderer>().enabled = value;
        }else if (obj.GetComponent<TextMeshPro>() != null)
        {
            obj.GetComponent<TextMeshPro>().enabled = value;
        }else if (obj.GetComponent<MeshRenderer>() != null)
        {
            obj.GetComponent<MeshRenderer>().enabled = value;
        }
        else return false;
        return true;
    }

    protected bool ApplyAlphaTo(Transform obj, byte alpha)
    {
        if (obj.GetComponent<SpriteRenderer>() != null)
        {
            obj.GetComponent<SpriteRenderer>().color = ChangeColorAlpha(obj.GetComponent<SpriteRenderer>().color, alpha);
        }
        else if (obj.GetComponent<TextMeshPro>() != null)
        {
            obj.GetComponent<TextMeshPro>().color = ChangeColorAlpha(obj.GetComponent<TextMeshPro>().color, alpha);
        }
        else if (obj.GetComponent<SkeletonAnimation>() != null && obj.GetComponent<MeshRenderer>().sharedMaterial)
        {
            if (obj.GetComponent<MeshRenderer>().sharedMaterial.HasProperty("_FillPhase"))
            {
                // Fill phase is the inverse of alpha: byte 255 gives 0 and byte 0 gives 1. Reading
                // .material gives this renderer its own material instance.
                obj.GetComponent<MeshRenderer>().material.SetFloat("_FillPhase", 1 - alpha / 255f);
            }
            else if (obj.GetComponent<MeshRenderer>().sharedMaterial.HasProperty("_TintColor"))
            {
                obj.GetComponent<MeshRenderer>().material.SetColor("_TintColor", ChangeColorAlpha(obj.GetComponent<MeshRenderer>().material.GetColor("_TintColor"), alpha));
            }
            else if (obj.GetComponent<MeshRenderer>().sharedMaterial.HasProperty("_Color"))
            {
                obj.GetComponent<MeshRenderer>().material.SetColor("_Color", ChangeColorAlpha(obj.GetComponent<MeshRenderer>().material.GetColor("_Color"), alpha));
            }
        }
        else if (obj.GetComponent<MeshRenderer>() != null && obj.GetComponent<MeshRenderer>().sharedMaterial)
        {
            if (obj.GetComponent<MeshRenderer>().sharedMaterial.HasProperty("_Color"))
            {
                obj.GetComponent<MeshRenderer>().material.SetColor("_Color", ChangeColorAlpha(obj.GetComponent<MeshRenderer>().material.color, alpha));
            }
        }
        else return false;
        return true;
    }

    protected Color32 ChangeColorAlpha(Color32 color, byte alpha)
    {
        return new Color32(color.r, color.g, color.b, alpha);
    }

    protected bool StopCurrentCoroutine()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
            currentCoroutine = null;
            return true;
        }
        return false;
    }

    protected IEnumerator ChangeAlphaThread()
    {
        while (animationTime < animationDuration)
        {
            animationTime += Time.deltaTime;
            // Eases with sin(t·π/2): halfway through a 0→1 fade, alpha is sin(π/4) ≈ 0.71. A zero
            // duration skips the loop.
            SetAlpha(startAlpha + (endAlpha - startAlpha) * Mathf.Sin(((animationTime / animationDuration) * Mathf.PI) / 2f), true);
            yield return null;
        }
        // Lands exactly on the target, since the last loop step can overshoot the duration.
        SetAlpha(endAlpha, true);
        currentCoroutine = null;
    }

    public void ForbidShowing()
    {
        showForbidden = true;
    }

    public void UnForbidShowing()
    {
        showForbidden = false;
    }
}
