/*
 * Shows the debug panel and development title only in develop mode, and can log configuration
 * values that have remote-setting keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{
    public GameObject developTitle;

    private void Awake()
    {
        // Subscribed in Awake rather than OnEnable so the panel still hears updates while it has
        // deactivated itself.
        Options.OnOptionsUpdate += OnOptionsUpdate;
    }

    private void OnOptionsUpdate()
    {
        gameObject.SetActive(Options.data.developMode);
        developTitle.SetActive(Options.data.developMode);
    }

    private void OnEnable()
    {
        OnOptionsUpdate();
    }

    private void OnDestroy()
    {
        Options.OnOptionsUpdate -= OnOptionsUpdate;
    }

    public void PrintConstsSO()
    {
        List<string> keys = new List<string>();
        keys.AddRange(RemoteSettings.GetKeys());
        var constsSO = Consts.Instance.consts;
        var fields = constsSO.GetType().GetMembers();
        var prefix = "gp_";
        Debug.Log(">>>>>>>>>> ConstsSO <<<<<<<<<<<");
        foreach (var f in fields)
        {
            var key = prefix + f.Name;
            // A member is logged only when RemoteSettings has a key made of gp_ plus its name.
            if (keys.Contains(key))
            {
                Debug.Log(f.Name + " = " + constsSO.GetType().GetField(f.Name).GetValue(constsSO));
            }
        }
    }
}
