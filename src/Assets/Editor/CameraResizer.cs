using UnityEngine;

[ExecuteInEditMode]
public class CameraResizer : MonoBehaviour {

	public float minWidth;
	public float pixelsPerUnit;

	void Update () {
		Debug.Log((double)Screen.width / (double)Screen.height);

		float yy = minWidth / Screen.width * Screen.height;
		int y = Mathf.RoundToInt(yy);

		Camera.main.orthographicSize = ((y / pixelsPerUnit) / 2);
	}
}
