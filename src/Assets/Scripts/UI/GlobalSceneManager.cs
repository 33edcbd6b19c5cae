/*
 * Lazily created singleton that shows a loading overlay and then asynchronously reloads the active
 * scene or loads LevelsMap. In both cases scene activation is held back until 0.5 seconds have
 * passed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GlobalSceneManager : MonoBehaviour
{
    static GlobalSceneManager _instance;

    public static GlobalSceneManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created on a new unnamed object not kept across loads, so the load it starts
                // destroys it, and the next access makes a fresh one.
                _instance = new GameObject().AddComponent<GlobalSceneManager>();
            }
            return _instance;
        }
    }

    public void RestartCurrentLevel()
    {
        UI_OverlayLoading.Add();
        StartCoroutine(Restart());
    }

    IEnumerator Restart()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        async.allowSceneActivation = false;

        // Waits in scaled time, so at Time.timeScale 0 activation stays held back.
        yield return new WaitForSeconds(0.5f);
        async.allowSceneActivation = true;

        yield return null;
    }

    public void ToLevelsMapScene()
    {
        UI_OverlayLoading.Add();
        StartCoroutine(LoadSceneAsync("LevelsMap"));
    }

    IEnumerator LoadSceneAsync(string scene_name)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(scene_name, LoadSceneMode.Single);
        async.allowSceneActivation = false;

        yield return new WaitForSeconds(0.5f);
        async.allowSceneActivation = true;
    }

}
