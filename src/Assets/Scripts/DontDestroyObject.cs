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

    protected void CloneItem(DontDestroyGameItem obj)
    {
        if (obj.GetComponent<ItemTriggerCondition>() != null && GetComponent<ItemTriggerCondition>() != null)
        {
            GetComponent<ItemTriggerCondition>().conditionValue = obj.GetComponent<ItemTriggerCondition>().conditionValue;
        }
    }
}
