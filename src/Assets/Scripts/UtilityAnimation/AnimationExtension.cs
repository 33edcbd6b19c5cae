/*
 * Pauses and resumes this object's Spine SkeletonAnimation with the level. On pause it saves the
 * current timeScale and sets it to 0; on resume it restores the saved value.
 */
using UnityEngine;

public class AnimationExtension : MonoBehaviour {

    float timeScale;

    void OnEnable()
    {
        // Listens only while enabled, so pause events during a disable are missed.
        Level.Instance.OnLevelPauseEvent += Instance_OnLevelPauseEvent;
    }

    void OnDisable()
    {
        Level.Instance.OnLevelPauseEvent -= Instance_OnLevelPauseEvent;
    }

    void Instance_OnLevelPauseEvent(object sender, LevelPauseEventArgs e)
    {
        Spine.Unity.SkeletonAnimation skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
        if (e.IsPause)
        {
            timeScale = skeletonAnimation.timeScale;
            skeletonAnimation.timeScale = 0;
        }
        else
        {
            skeletonAnimation.timeScale = timeScale;
        }
    }
}
