/*
 * Cycles a UI element's colour back and forth through the colors array with LeanTween. Update
 * starts one tween at a time, and the process flag blocks new ones until the completion callback
 * has stepped currentID.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorChanger : MonoBehaviour {
    public Color[] colors;
    public float time;
    public int currentID;

    bool process = false;
    int sign = 1;

    RectTransform rt;

    // Start is called before the first frame update
    void Start() {
        rt = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update() {
        if (process) {
            return;
        }
        process = true;

        LeanTween.color(rt, colors[currentID], time).setOnComplete( () => {
            currentID += sign;
            if (currentID >= colors.Length || currentID < 0) {
                sign *= -1;
                // At either end the direction flips and the index steps back inside: with 3
                // colours the order runs 0, 1, 2, 1, 0, 1, 2.
                currentID = Mathf.Clamp(currentID + sign * 2, 0, colors.Length - 1);
            }

            process = false;
        });
    }
}
