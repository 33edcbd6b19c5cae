/*
 * Level-select map: level and back buttons show an overlay and load the named scene asynchronously
 * in single mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Linq;


public class UI_LevelsMap : MonoBehaviour
{

	public string Back_SceneName = "";
	public GameObject ui_overlay;

	public void LevelBtn_Click (string level)
	{
		ui_overlay.gameObject.SetActive (true);
		StartCoroutine (LoadingAsyncCourotine (level));
	}

	public void BackBtn_Click ()
	{
		ui_overlay.gameObject.SetActive (true);
		StartCoroutine (LoadingAsyncCourotine (Back_SceneName));
	}
	IEnumerator  LoadingAsyncCourotine (string scene_name)
	{
		AsyncOperation next_scene = SceneManager.LoadSceneAsync (scene_name, LoadSceneMode.Single);
		// Activation is held back for 0.5 s; the scene switches once it is allowed and loading has
		// finished.
		next_scene.allowSceneActivation = false;
		yield return new WaitForSeconds (0.5f);
		next_scene.allowSceneActivation = true;
		yield return null;
	}
}
