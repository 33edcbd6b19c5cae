/*
 * Keeps one persistent object per ItemName across scene loads: DoInit marks this object as
 * persistent, copies the ItemTriggerCondition conditionValue from each other active object with
 * the same name, then destroys those objects, so the caller survives and inherits their state.
 */
using UnityEngine;

public class DontDestroyGameItem : MonoBehaviour
{
    public string ItemName = "none";

    public void DoInit()
    {
        DontDestroyOnLoad(gameObject);

        DontDestroyGameItem[] items = FindObjectsOfType<DontDestroyGameItem>();

        foreach (var item in items)
        {
            if (item.ItemName == this.ItemName && item != this)
            {
                CloneItem(item);
                Destroy(item.gameObject);
            }
        }
    }

    protected void CloneItem(DontDestroyGameItem source)
    {
        if (source.GetComponent<ItemTriggerCondition>() != null && GetComponent<ItemTriggerCondition>() != null)
        {
            GetComponent<ItemTriggerCondition>().conditionValue = source.GetComponent<ItemTriggerCondition>().conditionValue;
        }
    }
}
