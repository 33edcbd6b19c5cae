using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Uses BasePopup's slide in and slide out unchanged; Start and Update do nothing.
/// </summary>
public class LanguagePopup : BasePopup
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

   
}
