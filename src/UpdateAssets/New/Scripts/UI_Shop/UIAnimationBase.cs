/*
 * Base type whose Show, Hide and Log are empty virtual hooks that subclasses such as
 * ShopUIAnimation override.
 */
using UnityEngine;

public class UIAnimationBase : MonoBehaviour
{
    public virtual void Show(System.Action onComplete = null)
    {

    }

    public virtual void Hide(System.Action onComplete)
    {

    }

    public virtual void Log()
    {
    }
}
