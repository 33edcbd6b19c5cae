/*
 * Map decoration: its idle animation starts at a random phase, and a click plays one random fly
 * animation, disables the button and destroys the object when the animation completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
public class MapButterfly : MonoBehaviour {

    public SkeletonGraphic _animation;

    void Start()
    {
        _animation.AnimationState.Update(Random.Range(0f, 1f));
    }

    public void OnClick() {
        int n = Random.Range(0,5);
        // n = 0 gives "fly"; 1 to 4 give "fly1" to "fly4".
        string anim = "fly" + (n==0 ? "" : n.ToString());

        _animation.AnimationState.SetAnimation(0, anim, false);
        _animation.AnimationState.Complete += OnComplete;

        GetComponent<Button>().enabled = false;
    }

    void OnComplete(TrackEntry trackEntry)
    {
        Destroy(gameObject);
    }
}
