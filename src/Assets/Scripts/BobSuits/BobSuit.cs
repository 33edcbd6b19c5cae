/*
 * Asset describing one suit: its enum name, the slot and attachment pairs to apply, and the Spine
 * skeleton data it belongs to.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

[CreateAssetMenu(fileName = "BobSuit", menuName = "BobSuits/Suit")]
[ExecuteInEditMode]
public class BobSuit : ScriptableObject, ISkeletonComponent, IHasSkeletonDataAsset
{
    public BobSuits suitName = BobSuits.standard;
    public SlotAttachment head;
    public SlotAttachment glasses;
    public SlotAttachment beard;
    public SlotAttachment mustaches;
    public SlotAttachment tie;
    public SlotAttachment ears1;
    public SlotAttachment ears2;
    public SkeletonDataAsset skeletonDataAsset;
    [System.NonSerialized]
    public Skeleton skeleton;
    public SkeletonDataAsset SkeletonDataAsset
    {
        get
        {
            return skeletonDataAsset;
        }
    }

    public Skeleton Skeleton
    {
        get
        {
            // Each read builds a new Skeleton from the data asset and overwrites the field, so
            // repeated reads return different instances.
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            return skeleton;
        }
    }
}
