/*
 * Provides one dimming overlay that survives scene loads and that other UI code fades in and out
 * through Instance. ShowOverlay fades the Image alpha from 0 to 0.9 and HideOverlay fades it to 0
 * and deactivates the object. Each runs a coroutine that sets process while it fades, so calls
 * made during a fade are ignored. showed records that the overlay is fully up. changedLayer and
 * changedWhenShowed track a temporary drop of the canvas sorting order when the previous room is
 * the dressing room or roulette.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Overlay : MonoBehaviour
{
    private static UI_Overlay _instance;
    [SerializeField] private Image overlay;
    private bool isDestroyed;
    public bool showed;
    public bool changedLayer;
    public bool changedWhenShowed;
    public bool process;

    public static UI_Overlay Instance
    {
        get
        {
            // Built from the Resources prefab on first access only; DontDestroyOnLoad lets every
            // later access return the same object.
            if (_instance == null)
            {
                GameObject obj = Instantiate(Resources.Load("UI/UI_Overlay") as GameObject);
                obj.SetActive(true);
                var instance = obj.GetComponent<UI_Overlay>();

                DontDestroyOnLoad(obj);
                _instance = instance;
            }
            return _instance;
        }
    }

    float defaultBlack = 0.9f;
    private void OnEnable()
    {
        // Each enable puts the canvas back on the main camera at order 300 and clears all flags,
        // so a stale fade state does not outlive a deactivation.
        GetComponent<Canvas>().worldCamera = Camera.main;
        GetComponent<Canvas>().sortingOrder = 300;
        showed = false;
        changedLayer = false;
        process = false;
        changedWhenShowed = false;
    }

    public void ShowOverlay(float time, float delay = 0, bool checkLayer = false)
    {
        if (process)
            return;

        gameObject.SetActive(true);
        Debug.Log("Showing overlay, check layer: " + checkLayer);
        if (checkLayer)
        {
            var prevRoom = RoomManager.Instance.GetPrevisiousRoomUI();
            if ((prevRoom.roomUI == RoomManager.RoomUI.dressingRoom || prevRoom.roomUI == RoomManager.RoomUI.roulette))
            {
                // Drops the overlay to one below RoomManager's next layer, so the room opened next
                // draws above it. If the overlay is already up, changedWhenShowed makes the next
                // Hiding keep it active.
                GetComponent<Canvas>().sortingOrder = RoomManager.Instance.GetNextLayer() - 1;
                changedLayer = true;
                if (showed)
                    changedWhenShowed = true;
            }
        }

        // A second show while the overlay is up can only move its layer; no new fade starts.
        if (showed)
            return;

        StartCoroutine(Showing(time, delay));
    }

    IEnumerator Showing(float time, float delay)
    {
        process = true;
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        var c = overlay.color;
        c.a = 0;
        overlay.color = c;
        LeanTween.alpha(overlay.rectTransform, defaultBlack, time);
        yield return new WaitForSeconds(time);
        process = false;
        showed = true;
    }

    public void HideOverlay(float time, float delay)
    {
        if (process)
            return;

        Debug.Log("Hide Overlay");
        if (!showed)
            return;

        var room = RoomManager.Instance.GetPrevisiousRoomUI();
        // With no previous room the overlay always hides; otherwise it hides only after the listed
        // room kinds and stays up for any other.
        if (room == null)
        {
            StartCoroutine(Hiding(time, delay));
            return;
        }

        bool hide =
            room.roomUI == RoomManager.RoomUI.levelGame || room.roomUI == RoomManager.RoomUI.map
            || room.roomUI == RoomManager.RoomUI.dressingRoom || room.roomUI == RoomManager.RoomUI.roulette || room.roomUI == RoomManager.RoomUI.mainMenu
            || room.roomUI == RoomManager.RoomUI.startLevelPanel;

        if (hide)
        {
            StartCoroutine(Hiding(time, delay));
        }
    }

    IEnumerator Hiding(float time, float delay)
    {
        process = true;

        if (delay > 0)
            yield return new WaitForSeconds(delay);

        LeanTween.alpha(overlay.rectTransform, 0, time);
        yield return new WaitForSeconds(time);

        Debug.Log($"Hiding.... {changedLayer}");
        // After a layer drop, order 300 and alpha 0.9 are put back at once. If the drop happened
        // while the overlay was already shown, it stays active with showed still true.
        if (changedLayer)
        {
            GetComponent<Canvas>().sortingOrder = 300;
            LeanTween.alpha(overlay.rectTransform, defaultBlack, 0);
            changedLayer = false;
            if (!changedWhenShowed)
            {
                showed = false;
                gameObject.SetActive(false);
            }
        }
        else
        {
            showed = false;
            gameObject.SetActive(false);
        }

        process = false;
    }

    private void OnDisable()
    {
        print("OnDisable");
    }

    private void OnDestroy()
    {
        isDestroyed = true;
    }
}
