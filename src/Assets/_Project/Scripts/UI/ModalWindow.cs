/*
 * Shows a modal window with yes and cancel callbacks. When selfClosed, each button runs its
 * callback and then CloseMe, which raises onClose after the move-out animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ModalWindow : MonoBehaviour
{
    private Action onYes;
    private Action onCancel;
    public Action<ModalWindow> onClose;

    private bool isSelfClosed;

    /// <summary>
    /// selfClosed defaults to true. With false, the caller must call CloseMe itself.
    /// </summary>
    public void Init(Action onButtonYes, Action onButtonCancel, bool selfClosed = true)
    {
        isSelfClosed = selfClosed;
        onYes = onButtonYes;
        onCancel = onButtonCancel;
        gameObject.SetActive(true);
        GetComponent<MoveUIAnimation>().Show(() => { });
        GetComponent<ScaleUIAnimation>().Show(() => { });
    }

    public void ButtonYes()
    {
        onYes?.Invoke();
        if (isSelfClosed)
        {
            CloseMe();
        }
    }

    public void ButtonCancel()
    {
        onCancel?.Invoke();
        if (isSelfClosed)
        {
            CloseMe(); 
        }
    }

    /// <summary>
    /// Only the MoveUIAnimation is hidden, and onClose fires from its completion callback.
    /// </summary>
    public void CloseMe()
    {
        GetComponent<MoveUIAnimation>().Hide(() =>
        {
            onClose?.Invoke(this);
        });
    }
}
