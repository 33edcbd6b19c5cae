/*
 * Top-level controller for the level UI. On Start it hides the block canvas, gives the main camera
 * to world and camera-space canvases, subscribes to level events and registers the levelGame room
 * with RoomManager. Level complete and time complete open UI_LevelComplete, a failure opens
 * UI_LevelGameOver, and times-up shows the overlay and opens the levelTimeFailed room. The block
 * canvas turns on when Bob starts to die and off again just before the game-over screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class UI_Level : MonoBehaviour
{
    public Camera MainCamera;
    public Transform LevelComplete;
    public Transform LevelGameOver;
    public Transform LevelPause;
    public Transform timesUpPanel;
    public Transform timeCompletePanel;
    public RectTransform Overlay;
    public GameObject UI_Buttons;
    public GameObject blockCanvas;
    void Start()
    {
        blockCanvas.SetActive(false);
        SetCameraToAllCanvases();
        Level.Instance.OnLevelCompleteEvent += Instance_OnLevelCompleteEvent;
        Level.Instance.OnLevelFailEvent += Instance_OnLevelFailEvent;
        Level.Instance.OnLevelPauseEvent += Instance_OnLevelPauseEvent;
        Level.Instance.OnLevelRestartCheckpointEvent += Instance_OnLevelRestartCheckpointEvent;
        Level.Instance.OnTimesUpEvent += Instance_OnTimesUpEvent;
        Level.Instance.OnTimeCompleteEvent += Instance_OnTimeCompleteEvent;
        Level.Instance.onBobStartsDie += OnBobStartDie;
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.levelGame, GetComponentInChildren<LevelUIAnimation>(), true);
    }

    private void OnBobStartDie()
    {
        blockCanvas.SetActive(true);
    }

    /// <summary>
    /// Calls onComplete at once with no fade, and the null-conditional lets a null callback pass.
    /// </summary>
    public void ShowOverlay(System.Action onComplete)
    {
        onComplete?.Invoke();
    }

    /// <summary>
    /// Fades the overlay in over 0.5 s. At 60 fps, t gains about 0.033 per frame, so this takes
    /// roughly 30 frames. Alpha is then set to exactly 1 because the loop can stop just short.
    /// </summary>
    IEnumerator ShowOverlayProcess(System.Action onComplete)
    {
        float time = 0.5f;
        CanvasGroup cg = Overlay.GetComponent<CanvasGroup>();
        for (float t = 0; t <= 1; t += Time.deltaTime / time)
        {
            cg.alpha = Mathf.Lerp(0, 1, t);
            yield return null;
        }
        cg.alpha = 1;
        onComplete?.Invoke();
    }

    void Instance_OnTimeCompleteEvent(object sender, LevelTimeEventArgs e)
    {
        // The timer is stopped before the complete screen appears.
        UI_TimePanel.Instance.StopTimer();
        ShowOverlay(LevelComplete.GetComponent<UI_LevelComplete>().Show);
    }

    void Instance_OnLevelCompleteEvent(object sender, LevelCompleteEventArgs e)
    {
        ShowOverlay(LevelComplete.GetComponent<UI_LevelComplete>().Show);
    }
    void Instance_OnLevelFailEvent(object sender, LevelFailEventArgs e)
    {
        blockCanvas.SetActive(false);
        ShowOverlay(LevelGameOver.GetComponent<UI_LevelGameOver>().Show);
    }
    void Instance_OnLevelRestartCheckpointEvent(object sender, LevelFailEventArgs e)
    {
    }
    void Instance_OnLevelPauseEvent(object sender, LevelPauseEventArgs e)
    {
        Debug.Log("On Pause");
    }
    void Instance_OnTimesUpEvent(object sender, LevelTimeEventArgs e)
    {
        // Shows the shared overlay, then opens the times-up room with an alpha animation. The
        // first callback turns the panel on and the second does nothing.
        UI_Overlay.Instance.ShowOverlay(1, 0, false);
        RoomManager.Instance.OpenNewRoom(new RoomManager.RoomUIAnimation(RoomManager.RoomUI.levelTimeFailed,
            timesUpPanel.GetComponent<AlphaOffUIAnimation>()),
            () => { timesUpPanel.gameObject.SetActive(true); },
            () => { });
    }
    void OnDestroy()
    {
		if (Level.Instance != null) {
			Level.Instance.OnLevelCompleteEvent -= Instance_OnLevelCompleteEvent;
			Level.Instance.OnLevelFailEvent -= Instance_OnLevelFailEvent;
			Level.Instance.OnLevelPauseEvent -= Instance_OnLevelPauseEvent;
			Level.Instance.OnLevelRestartCheckpointEvent -= Instance_OnLevelRestartCheckpointEvent;
			Level.Instance.OnTimesUpEvent -= Instance_OnTimesUpEvent;
			Level.Instance.OnTimeCompleteEvent -= Instance_OnTimeCompleteEvent;
			Level.Instance.onBobStartsDie -= OnBobStartDie;
		}
    }
    /// <summary>
    /// OnValidate also runs in the editor when inspector values change, so canvases get the camera
    /// at edit time too.
    /// </summary>
    void OnValidate()
    {
        SetCameraToAllCanvases();
    }
    protected void SetCameraToAllCanvases()
    {
        MainCamera = Camera.main;
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        foreach (Canvas canvas in canvases)
        {
            // Screen-space overlay canvases use no camera, and the canvas holding LoadingManager
            // is skipped. When no main camera is found, canvases keep their current camera.
            if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.GetComponent<LoadingManager>() == null)
            {
                if (MainCamera != null)
                    canvas.worldCamera = MainCamera;
            }
        }
    }
 }
