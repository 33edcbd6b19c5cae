/*
 * Inspector-editable list of named preview screen sizes with colors; it holds data and has no
 * behavior.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraPreview : MonoBehaviour {

	[System.Serializable]
	public class PreviewScreen{
		public string name;
		public float width;
		public float height;
		public Color color;
	}

	public List<PreviewScreen> PreviewScreens = new List<PreviewScreen>();

}
