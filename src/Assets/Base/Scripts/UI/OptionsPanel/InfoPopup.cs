using UnityEngine;
using UnityEngine.UI;

public class InfoPopup : BasePopup
{
    public I2.Loc.Localize message;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Sets the localization term to data, then slides in after delay seconds.
    /// </summary>
    internal void Show(int delay, string data)
    {
        message.Term = data;
        Show(delay);
    }
}
