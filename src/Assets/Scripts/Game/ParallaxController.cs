/*
 * Moves each listed object along x against the follower's horizontal movement every frame, scaled
 * by that object's speed modifier, which gives a parallax effect.
 */
using System;
using UnityEngine;

[Serializable]
public class ParallaxObject
{
    public GameObject parallaxObject;
    public float speedModifier;
}

public class ParallaxController: MonoBehaviour
{
    public GameObject parallaxFollower;
    public ParallaxObject[] objects;

    private Vector3 lastFollowerPos;

    void Start()
    {
        lastFollowerPos = parallaxFollower.transform.position;
    }

    void Update()
    {
        var followerPos = parallaxFollower.transform.position;
        // Previous x minus current x: if the follower moves right by 2 and speedModifier is 0.5,
        // the object moves left by 1.
        float positionDelta = lastFollowerPos.x - followerPos.x;
        for(int i = 0; i < objects.Length; i++)
        {
            var objectPosition = objects[i].parallaxObject.transform.position;
            objectPosition.x += positionDelta * objects[i].speedModifier;
            objects[i].parallaxObject.transform.position = objectPosition;
        }
        lastFollowerPos = parallaxFollower.transform.position;
    }
}
