/*
 * On enable, asks each language button under flagsButtons whose object name appears in the current
 * language name to refresh its flags.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    public Transform flagsButtons;

    public Image miniFlag;

    void OnEnable()
    {
        SetLanguage[] btns = flagsButtons.GetComponentsInChildren<SetLanguage>();
        foreach (SetLanguage btn in btns)
        {
            if (LocalizationManager.CurrentLanguage.Contains(btn.gameObject.name))
                btn.SetFlags();
        }
    }

    internal void SetMiniFlag(Sprite sprite)
    {
    }
}
