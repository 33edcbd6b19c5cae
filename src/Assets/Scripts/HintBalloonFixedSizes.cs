/*
 * Sets the balloon sprite's vertical scale from the number of lines in its TextMeshPro text,
 * keeping x and z scale.
 */
using UnityEngine;
using TMPro;

public class HintBalloonFixedSizes : BaseItem
{
    public SpriteRenderer balloon;
    public TextMeshPro text;

    protected float[] scaleList = new float[] { 0.5f, 0.5f, 0.6f, 0.7f, 0.8f, 1 };

    public void UpdateScale()
    {
        if (text && balloon)
        {
            int lines = 0;

            if (text.GetTextInfo(text.text) != null)
            {
                lines = text.GetTextInfo(text.text).lineCount;
            }

            // scaleList[lines - 1] maps 1 line to 0.5, 3 lines to 0.6 and 6 lines to 1; zero lines
            // or more than six fall back to scaleList[0] with a log message.
            if (lines > scaleList.Length || lines <= 0)
            {
                balloon.transform.localScale = new Vector3(balloon.transform.localScale.x, scaleList[0], balloon.transform.localScale.z);

                Debug.Log("HintBalloonFixedSizes: no such lines count scale");
            }
            else
            {
                balloon.transform.localScale = new Vector3(balloon.transform.localScale.x, scaleList[lines - 1], balloon.transform.localScale.z);
            }
        }
    }
}
