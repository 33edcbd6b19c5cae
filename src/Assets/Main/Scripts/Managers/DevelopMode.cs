/*
 * Toggles develop mode after the digits 0, 1, 2, 3, 4 are entered in that order.
 */
using UnityEngine;

public class DevelopMode : MonoBehaviour
{
    public string current;

    public void GetKey(int k)
    {
        current += k.ToString();

        var str = "";
        for (var i = 0; i < current.Length; i++)
        {
            str += i.ToString();
        }

        // str holds 0, 1, 2 and so on up to current's length, so entering 0 then 2 gives 02
        // against 01 and clears the input.
        if (str != current) current = string.Empty;

        if (current.Length == 5 && str == current)
        {
            SwitchDevelopMode();
            current = string.Empty;
        }
    }

    private void SwitchDevelopMode()
    {
        Options.SetDevelopMode(!Options.data.developMode);
        Debug.Log("Develop mode:" + Options.data.developMode);
    }
}
