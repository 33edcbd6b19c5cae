/*
 * A component that activates its own GameObject when ShowMe is called.
 */
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UI_BaseCanvas : MonoBehaviour
{
    public void ShowMe()
    {
        gameObject.SetActive(true);
    }


}
