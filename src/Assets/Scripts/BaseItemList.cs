using System.Collections.Generic;
using UnityEngine;

public class BaseItemList : BaseItem
{
    public bool autoSearch = false;

    public List<BaseItem> list = new List<BaseItem>();

    public override void OnAwakeItem()
    {
        base.OnAwakeItem();

        if (list != null)
        {
            foreach (var bI in list)
            {
                if (bI && bI != this)
                {
                    bI.DoAwake();
                }
            }
        }
    }

    protected override bool ShouldSignForStart()
    {
        return false;
    }

    protected void OnValidate()
    {
        if (autoSearch)
        {
            DoAutoSearch();
        }
    }

    protected void DoAutoSearch()
    {
        if (autoSearch)
        {
            if (list != null)
            {
                list.Clear();
            }

            DoSearch(transform, true);
        }
    }

    protected void DoSearch(Transform obj, bool recursive)
    {
        foreach (Transform tr in obj)
        {
            if (tr)
            {
                BaseItem[] bIs = tr.GetComponents<BaseItem>();

                if (list != null)
                {
                    foreach (var bI in bIs)
                    {
                        if (bI)
                        {
                            list.Add(bI);
                        }
                    }
                }

                if (recursive)
                {
                    DoSearch(tr.transform, recursive);
                }
            }
        }
    }
}
