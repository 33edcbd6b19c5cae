/*
 * Groups BaseItem components so that awakening this item also calls DoAwake on every listed item
 * except itself and nulls. In the editor, autoSearch refills the list on each validation with
 * every BaseItem found on all descendants, so a list filled by hand is overwritten while the flag
 * is on.
 */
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
            foreach (var item in list)
            {
                // Skips destroyed or missing entries and this object itself, which the search
                // could not add anyway since it scans only children.
                if (item && item != this)
                {
                    item.DoAwake();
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
                BaseItem[] items = tr.GetComponents<BaseItem>();

                if (list != null)
                {
                    foreach (var item in items)
                    {
                        if (item)
                        {
                            list.Add(item);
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
