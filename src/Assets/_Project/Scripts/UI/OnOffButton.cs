/*
 * Toggles a button image between the on and off sprites. On enable it loads its state from
 * Options.data for sound or music buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnOffButton : MonoBehaviour
{
    public enum ButtonType
    {
        none,
        sound,
        music
    }

    /// <summary>
    /// Starts true. OnEnable overwrites it for sound and music buttons, and a none button keeps its
    /// current value.
    /// </summary>
    [HideInInspector]
    public bool isOn = true;

    public ButtonType mainType;

    public Sprite onSprite;
    public Sprite offSprite;

    private void OnEnable()
    {
        SetState();
        UpdateByButtonType();
    }

    /// <summary>
    /// Flips only isOn and the sprite; Options is not written here.
    /// </summary>
    public void ChangeState()
    {
        isOn = !isOn;
        SetState();
    }

    private void SetState()
    {
        GetComponent<Image>().sprite = isOn ? onSprite : offSprite;
    }

    public void ChangeState(bool turn)
    {
        isOn = turn;
        SetState();
    }

    private void SetOptionsByButtonType()
    {
        switch(mainType)
        {
            case ButtonType.sound:
                Options.SetSound(isOn);
                break;
            case ButtonType.music:
                Options.SetMusic(isOn);
                break;
        }
    }

    /// <summary>
    /// For none, isOn is left as it was.
    /// </summary>
    private void UpdateByButtonType()
    {
        switch(mainType)
        {
            case ButtonType.sound:
                ChangeState(Options.data.sound);
                break;
            case ButtonType.music:
                ChangeState(Options.data.music);
                break;
        }
    }

}
