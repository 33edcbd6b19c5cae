using UnityEngine;

public class PopupManager : MonoBehaviour
{
    public InfoPopup infoPopup;
    // Use this for initialization
    void Start()
    {
        LeanTween.addListener(1, ShowInfo);
    }

    void ShowInfo(LTEvent obj)
    {
        infoPopup.Show(0, (string)obj.data);
    }

    void OnDestroy()
    {
        LeanTween.removeListener(1, ShowInfo);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
