/*
 * Pauses and resumes Spine skeleton animations and, optionally, the physics of every Rigidbody2D
 * under this object when its BaseItem receives a pause. With autoSearch on, the skeleton list is
 * rebuilt from all descendants, both in the editor and after start.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class ItemSpinePause : BaseItem
{
    public bool autoSearch = false;

    public List<SkeletonAnimation> skeletons = new List<SkeletonAnimation>();
    public bool freezePhysics = false;

    public Dictionary<Rigidbody2D, bool> rbs = null;

    protected override void AfterStartItem()
    {
        base.AfterStartItem();

        // Rebuilds the list at runtime so it matches the children present at start.
        OnValidate();

        if (freezePhysics)
        {
            var rigids = GetComponentsInChildren<Rigidbody2D>();

            rbs = new Dictionary<Rigidbody2D, bool>();

            foreach (var rb in rigids)
            {
                // Stores each body's original isKinematic, including a body on this object itself,
                // so unpausing can restore it.
                rbs.Add(rb, rb.isKinematic);
            }
            Debug.Log(gameObject.name + " SETUP: " + rbs.Count);
        }
    }

    protected override void OnPause(bool IsPause)
    {
        base.OnPause(IsPause);

        if (skeletons != null && skeletons.Count > 0)
        {
            DoSkeletonPause(IsPause, skeletons);
        }

        if (freezePhysics && rbs != null)
        {
            Debug.Log(gameObject.name + " onPAUSE");
            foreach (var rb in rbs)
            {
                // Pausing makes every stored body kinematic; unpausing restores the stored flag,
                // so bodies that were kinematic at start stay kinematic.
                rb.Key.isKinematic = IsPause || rb.Value;
            }
        }
    }

    protected void OnValidate()
    {
        if (autoSearch)
        {
            // Clearing first keeps repeated validations from adding duplicates; entries added by
            // hand are lost.
            skeletons.Clear();

            DoSearch(transform, true);
        }
    }

    protected void DoSearch(Transform obj, bool recursive)
    {
        foreach (Transform tr in obj)
        {
            if (tr)
            {
                SkeletonAnimation[] skeletonAnims = tr.GetComponents<SkeletonAnimation>();

                foreach (var skeletonAnim in skeletonAnims)
                {
                    skeletons.Add(skeletonAnim);
                }


                if (recursive)
                {
                    DoSearch(tr.transform, recursive);
                }
            }
        }
    }
}
