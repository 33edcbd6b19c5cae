/*
 * A finish flag that, when BobEnter is called, tells Level.Instance to complete the level by time.
 */
using Spine.Unity;
using UnityEngine;

public class ItemFinishFlag : BaseItem
{
    public override void configurateItem()
    {
        base.configurateItem();       
    }

    internal void BobEnter()
    {
        Debug.Log("Bob is entering flag");
        Level.Instance.CompleteLevelTime();
    }   
}
