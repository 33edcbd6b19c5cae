/*
 * Creates the loading overlay from the UI_Overlay prefab, places it under the scene object named
 * UILevel and adds this component to it. The copy is renamed, stretched to fill its parent with
 * full anchors, set to unit scale and centred. It returns null when the prefab can't be found.
 */
using UnityEngine;

public class UI_OverlayLoading : MonoBehaviour
{
	public static GameObject Add()
	{
		Object prefab = PrefabHelper.GetPrefabInFolder(string.Empty, "UI_Overlay");
		if (prefab == null)
		{
			return null;
		}
		GameObject ui_overlay = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		// GameObject.Find needs an active UILevel object; with none, the transform access throws.
		ui_overlay.transform.parent = GameObject.Find("UILevel").transform;
		ui_overlay.AddComponent<UI_OverlayLoading>();
		ui_overlay.name = "UI_OverlayLoading";
		ui_overlay.transform.position = Vector3.zero;
		Vector3 originScale = (prefab as GameObject).transform.localScale;
		(ui_overlay.transform as RectTransform).position = Vector3.zero;
		(ui_overlay.transform as RectTransform).localPosition = Vector3.zero;
		(ui_overlay.transform as RectTransform).localScale = Vector3.one;
		RectTransform rt = (ui_overlay.transform as RectTransform);
		rt.anchoredPosition = (prefab as GameObject).transform.position;
		// Anchors from 0 to 1 make the rect follow its parent's size.
		rt.anchorMin = new Vector2(0.0f, 0.0f);
		rt.anchorMax = new Vector2(1.0f, 1.0f);
		rt.pivot = new Vector2(0.5f, 0.5f);
		ui_overlay.transform.position = Vector3.zero;

		return ui_overlay;
	}
}
