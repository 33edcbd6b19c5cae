using UnityEngine;

public class PopupManager : MonoBehaviour
{
    public InfoPopup infoPopup;
    // Use this for initialization
    void Start()
    {
        // The event data must be a string term, or the cast in ShowInfo throws.
        LeanTween.addListener(GameEvent.SHOW_INFO_POPUP, ShowInfo);
    }

    void ShowInfo(LTEvent evt)
    {
        infoPopup.Show(0, (string)evt.data);
    }

    void OnDestroy()
    {
        // Removes the listener so events no longer reach a destroyed manager.
        LeanTween.removeListener(GameEvent.SHOW_INFO_POPUP, ShowInfo);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
