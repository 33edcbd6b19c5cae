/*
 * Snapshots the Spine animations under an object so they can be put back later. Start takes the
 * first snapshot of each SkeletonAnimation on the object and its children, inactive ones included,
 * recording animation name, loop flag and whether its object was active; Store retakes it and
 * Restore reapplies it.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class StoredAnimation
{
    public string name;
    public bool loop;
    public bool activeGameObject;
}
public class SpineAnimationCheckpointRestore : MonoBehaviour {

    Dictionary<SkeletonAnimation, StoredAnimation> animations = new Dictionary<SkeletonAnimation, StoredAnimation>();
    // Use this for initialization
    void Start () {
        Store();
    }

    internal void Store()
    {
        animations = new Dictionary<SkeletonAnimation, StoredAnimation>();

        foreach (var animation in GetComponentsInChildren<SkeletonAnimation>(true))
        {
            animations.Add(animation, new StoredAnimation() { name = animation.AnimationName, loop = animation.loop, activeGameObject = animation.gameObject.activeSelf });
        }
    }

    internal void Restore () {
		foreach(var animationPair in animations)
        {
            Debug.Log(animationPair.Key.gameObject.name + " "+ animationPair.Key.transform.parent?.gameObject.name);
            animationPair.Key.gameObject.SetActive(animationPair.Value.activeGameObject);
            // Only objects that were active get their animation restarted on track 0.
            if (animationPair.Value.activeGameObject)
            {
                animationPair.Key.AnimationState.SetAnimation(0, animationPair.Value.name, animationPair.Value.loop);
            }
        }
	}
}
