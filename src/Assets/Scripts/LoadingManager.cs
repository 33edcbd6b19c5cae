/*
 * Drives a persistent curtain overlay with a Spine animation that hides scene and room changes.
 * Instance lazily creates the overlay from a Resources prefab and keeps it across scene loads.
 * BeginLoading plays the closing animation. When it completes, OnCurtainsClosed fires, and
 * LoadLevel, LoadRoom and PlayCurtains each hook it once to do their work. FinishLoading plays the
 * opening animation, then raises OnCurtainsOpened and hides the overlay. The loadingProcess flag
 * makes the three entry points do nothing while a sequence is running.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;

public class LoadingManager : MonoBehaviour 
{
    private static LoadingManager _instance;

	[SerializeField] private Spine.Unity.SkeletonGraphic _animation;
	[SerializeField] private GameObject loadingText;

	public System.Action OnCurtainsClosed;
	public System.Action OnCurtainsOpened;

	public bool loadingProcess;

    [SerializeField] string loadedLeveName;

    [SerializeField] RoomManager.Rooms loadingRoom;

    System.Action action;

	/// <summary>
	/// Created on first access from Loading/LoadingPanel, activated and marked DontDestroyOnLoad,
	/// so every later access returns that same overlay.
	/// </summary>
	public static LoadingManager Instance {
		get {
            if (_instance == null) {
                GameObject go = Instantiate(Resources.Load("Loading/LoadingPanel") as GameObject);
                go.SetActive(true);
                LoadingManager lm = go.GetComponent<LoadingManager>();
                DontDestroyOnLoad(go);
                _instance = lm;

            }
			return _instance;
		}
        
	}

	public void BeginLoading()
	{
		loadingProcess = true;
		Debug.Log("Start loading " + loadedLeveName);
		gameObject.SetActive(true);
		loadingText.transform.localScale = Vector3.zero;
		_animation.AnimationState.SetAnimation(0, "loading_close_curtains", false);
		// Complete fires when a track entry completes. OnEndBegin removes itself before starting
		// the looping animation, because each loop would otherwise call it again.
		_animation.AnimationState.Complete +=  OnEndBegin;
    }

	void OnEndBegin(TrackEntry trackEntry)
	{
		loadingText.transform.localScale = Vector3.one;
		_animation.AnimationState.Complete -= OnEndBegin;
		_animation.AnimationState.SetAnimation(0, "loading_animation", true);

		if (OnCurtainsClosed != null) {
			OnCurtainsClosed ();
		}
	}

	public void FinishLoading()
	{
        Debug.Log("FinishLoading");
		// Without an active sequence, the overlay is just hidden and no opening animation plays.
		if (!loadingProcess) {
			gameObject.SetActive(false);
			return;
		}
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		loadingText.transform.localScale = Vector3.zero;
		_animation.AnimationState.ClearTracks();
		_animation.AnimationState.SetAnimation(0, "loading_open_curtains", false);
		_animation.AnimationState.Complete += OnEndFinish;
	}

	IEnumerator FinishLoadingDelay(){
		yield return new WaitForSeconds (0.2f);
		_animation.AnimationState.Complete += OnEndFinish;
	}

	void OnEndFinish(TrackEntry trackEntry)
	{
		_animation.AnimationState.Complete -= OnEndFinish;
		if (OnCurtainsOpened != null) {
			OnCurtainsOpened ();
		}
		loadingProcess = false;
		gameObject.SetActive (false);
	}

	void OnDisable()
	{
		Debug.Log ("LoadingManager has been disabled");
		// Hiding the overlay by any route ends the sequence, so the next load call is accepted.
		loadingProcess = false;
	}

    public void LoadLevel(string levelName)
    {
        if (loadingProcess)
            return;
        Debug.Log("Loading the scene:" + levelName);
      
        loadedLeveName = levelName;

        // Loads from the main menu, unless stageManager's fromMap is set, skip the curtains and
        // load the scene directly.
        if (RoomManager.GetCurrentSceneType() == RoomManager.SceneType.mainMenu && !StageManager.GetInstance().fromMap)
        {
            gameObject.SetActive(false);
            SceneManager.LoadSceneAsync(loadedLeveName, LoadSceneMode.Single);
            return;
        }

        gameObject.SetActive(true);
        Instance.BeginLoading();
		// Subscribing right after BeginLoading still catches the event, because the closing
		// animation completes on a later frame.
		Instance.OnCurtainsClosed += LevelLoading_OnCurtainsClosed;
    }

	void LevelLoading_OnCurtainsClosed()
	{
		Instance.OnCurtainsClosed -= LevelLoading_OnCurtainsClosed;
		Debug.Log("LevelLoading_OnCurtainsClosed()>" + loadedLeveName);
		if (string.IsNullOrEmpty (loadedLeveName)) {
			// An empty name falls back to the LevelsMap scene.
			loadedLeveName = "LevelsMap";
		}
		SceneManager.LoadSceneAsync (loadedLeveName, LoadSceneMode.Single);
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

    void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        // Curtains reopen here only when the loaded scene is a main-menu type. For any other
        // scene, this handler leaves them closed.
        if(RoomManager.GetCurrentSceneType() == RoomManager.SceneType.mainMenu)
        {
			FinishLoading ();
        }
    }

    public void LoadRoom(RoomManager.Rooms room)
    {
		if (loadingProcess)
			return;
        loadingRoom = room;
        Instance.BeginLoading();
		Instance.OnCurtainsClosed += RoomLoading_OnCurtainsClosed;
    }

	/// <summary>
	/// Opens the room while the curtains are closed, resets the stored room to none, then reopens
	/// the curtains.
	/// </summary>
	void RoomLoading_OnCurtainsClosed()
	{
		Instance.OnCurtainsClosed -= RoomLoading_OnCurtainsClosed;
        RoomManager.Instance.OpenRoom(loadingRoom);
        loadingRoom = RoomManager.Rooms.none;
        FinishLoading();
    }

    public void PlayCurtains(System.Action onCurtainsClosed)
    {
		if (loadingProcess)
			return;
        BeginLoading();
        action = onCurtainsClosed;
		Instance.OnCurtainsClosed += Post;
    }

    /// <summary>
    /// Runs the caller's action once behind closed curtains and clears it, then opens the curtains.
    /// </summary>
    void Post()
    {
		Instance.OnCurtainsClosed -= Post;
        if (action != null)
            action();
        action = null;
        FinishLoading();
    }

}
