/*
 * Invokes onTextChange when the sibling Text's content changes, checked once per frame, and
 * optionally once at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TextChangeNotifier : MonoBehaviour
{
    public UnityEvent onTextChange;
    public bool invokeOnStart = true;

    protected Text text;
    protected string previousText;
    protected bool isDirty = true;

    void Start()
    {
        if (invokeOnStart)
        {
            DoOnChanged();
        }
    }

    void Update()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }

        // The first frame with a Text also invokes once and records the current text, regardless
        // of invokeOnStart.
        if (text != null && isDirty)
        {
            DoOnChanged();

            previousText = text.text;
            isDirty = false;
        }

        if (text != null && previousText != text.text)
        {
            previousText = text.text;
            DoOnChanged(true);
        }
    }

    public void DoOnChanged(bool forceUpdateCanvas = false)
    {
        if (onTextChange != null)
        {
            if (forceUpdateCanvas)
            {
                // Forces a layout rebuild so listeners read sizes computed from the new text.
                Canvas.ForceUpdateCanvases();
            }

            onTextChange.Invoke();
        }
    }
}
