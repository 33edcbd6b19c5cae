/*
 * Every frame, in edit mode too, sizes the main orthographic camera so the visible width is about
 * minWidth divided by pixelsPerUnit world units.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraResizer : MonoBehaviour {

	public float minWidth;
	public float pixelsPerUnit;

	void Update () {
		Debug.Log((double)Screen.width / (double)Screen.height);

		float height = minWidth / Screen.width * Screen.height;
		int roundedHeight = Mathf.RoundToInt(height);

		Camera.main.orthographicSize = ((roundedHeight / pixelsPerUnit) / 2);
	}
}
