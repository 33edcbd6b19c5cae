/*
 * Logs which 2D collider a finger touches. On finger down it collects every collider under the
 * finger, picks the one with the highest TouchLayer number, and logs it with its parent BaseItem.
 * It subscribes to the static LeanTouch events in Start and removes them in OnDestroy; finger up
 * does nothing.
 */
using Lean.Touch;
using UnityEngine;

public class TouchTest : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        LeanTouch.OnFingerDown += LeanTouch_OnFingerDown;
        LeanTouch.OnFingerUp += LeanTouch_OnFingerUp;
    }

    private void OnDestroy() {
        LeanTouch.OnFingerDown -= LeanTouch_OnFingerDown;
        LeanTouch.OnFingerUp -= LeanTouch_OnFingerUp;
    }

    void LeanTouch_OnFingerDown(LeanFinger finger) {

        Collider2D[] results = new Collider2D[0];
        results = Physics2D.OverlapPointAll(finger.GetWorldPosition(1f));

        if (results.Length == 0) {
            return;
        }
        Debug.Log("Checking touches...");
        Collider2D selected = results[0];
        // Starting at 0 means only layers above 0 can replace the first hit, and ties keep the
        // earlier one: layers 0, 3, 3 select the second collider.
        int layer = 0;
        foreach (Collider2D item in results) {
            TouchLayer touchLayer = item.GetComponent<TouchLayer>();
            if (touchLayer != null) {
                if(touchLayer.layer > layer) {
                    selected = item;
                    layer = touchLayer.layer;
                }
            }
        }
        Debug.Log("Touched " + selected.name + " of " + selected.transform.GetComponentInParent<BaseItem>());

        BaseItem touchedItem = selected.GetComponentInParent<BaseItem>();
    }

    void LeanTouch_OnFingerUp(LeanFinger finger) {
    }
}
