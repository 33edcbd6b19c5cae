using UnityEngine;

/// <summary>
/// Uses BasePopup's slide in and slide out unchanged; Start and Update do nothing.
/// </summary>
public class GameProgressPopup : BasePopup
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
