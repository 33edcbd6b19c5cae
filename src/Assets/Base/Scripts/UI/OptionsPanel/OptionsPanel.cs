/*
 * Runs the settings panel, whose pages are the children of grid, with page 0 as the main page.
 * Show and Hide animate page 0 and the overlay. OpenPage slides page 0 out to the left while the
 * chosen page slides in from the right, and ClosePage reverses this. Each change also registers or
 * removes a RoomManager room entry. blockPanel is turned on at the start of each animation and off
 * when it completes, so input stays blocked until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsPanel : MonoBehaviour
{
    [SerializeField] private Transform grid;
    [SerializeField] private CanvasGroup overlay;
    [SerializeField] private GameObject blockPanel;

    /// <summary>
    /// Index of the page most recently opened; reset to 0 when that page closes or the panel hides.
    /// </summary>
    private int currentPage;

    // Use this for initialization
    void Start()
    {
    }

    public void Show()
    {
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.settingsRoot);
        currentPage = 0;
        gameObject.SetActive(true);
        TurnAll(false);
        Turn(0, true);
        blockPanel.SetActive(true);
        // Page 0 starts 650 units above its rest position and drops to 0 after the overlay's 0.25
        // second fade-in.
        GetPage(0).localPosition = new Vector3(0f, 650f, 0f);
        overlay.alpha = 0f;
        LeanTween.alphaCanvas(overlay, 1, 0.25f);
        LeanTween.value(0, 1, 0.25f).setOnComplete(() =>
        {
            LeanTween.moveLocalY(GetPage(0).gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
            {
                blockPanel.SetActive(false);
            });
        });
    }

    public void Hide()
    {
        blockPanel.SetActive(true);
        LeanTween.moveLocalY(GetPage(0).gameObject, 659f, 0.5f).setEase(LeanTweenType.easeInBack);
        // The overlay fade takes 0.75 seconds, longer than the 0.5 second slide, and its
        // completion deactivates the panel and removes the settingsRoot entry.
        LeanTween.alphaCanvas(overlay, 0, 0.75f).setOnComplete(() =>
        {
            currentPage = 0;
            gameObject.SetActive(false);
            blockPanel.SetActive(false);
            RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.settingsRoot);
        });
    }

    public void OpenPage(int id)
    {
        currentPage = id;
        var page = GetPage(id);
        Turn(id, true);
        blockPanel.SetActive(true);
        var width = GetComponent<RectTransform>().rect.width;
        // The offset is added to the page's current position; for a 1080-wide panel, a page at x 0
        // starts at x 1080 and slides to 0 while page 0 moves to -1080.
        page.localPosition += Vector3.right * width;
        LeanTween.moveLocalX(GetPage(0).gameObject, -width, 0.75f).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocalX(page.gameObject, 0f, 0.75f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            blockPanel.SetActive(false);
            // The room entry for the page is set only once the slide finishes, using the id
            // mapping in GetRoomByID.
            RoomManager.Instance.SetCurrentRoomUI(GetRoomByID(currentPage));
        });
    }

    public void ClosePage()
    {
        var page = GetPage(currentPage);
        var width = GetComponent<RectTransform>().rect.width;
        blockPanel.SetActive(true);
        LeanTween.moveLocalX(GetPage(0).gameObject, 0, 0.75f).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocalX(page.gameObject, width, 0.75f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            blockPanel.SetActive(false);
            // currentPage is read here before being reset, so the matching room entry is the one
            // removed.
            RoomManager.Instance.RemoveRoomUIFromHistory(GetRoomByID(currentPage));
            currentPage = 0;
        });
    }

    private void TurnAll(bool turn)
    {
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.GetChild(i).gameObject.SetActive(turn);
        }
    }

    private void Turn(int id, bool turn)
    {
        grid.GetChild(id).gameObject.SetActive(turn);
        if (!turn) grid.GetChild(id).GetComponent<RectTransform>().localPosition = Vector3.zero;
    }

    private Transform GetPage(int id)
    {
        return grid.GetChild(Mathf.Clamp(id, 0, grid.childCount));
    }

    private RoomManager.RoomUI GetRoomByID(int id)
    {
        // Ids 1 to 4 map to the language, game progress, about and support rooms; any other id,
        // including page 0, gives none.
        switch (id)
        {
            case 1: return RoomManager.RoomUI.settingsLang;
            case 2: return RoomManager.RoomUI.settingsGameProgress;
            case 3: return RoomManager.RoomUI.settingsAbout;
            case 4: return RoomManager.RoomUI.settingsSupport;
            default: return RoomManager.RoomUI.none;
        }
    }

    public void MailToSupport()
    {
        Debug.Log("Mail to support button");
    }

    public void ResetProgress()
    {
        // The reset runs only when the reset confirmation window's yes button is pressed;
        // PlayerPrefs are wiped first, so each reload that follows runs after the stored
        // preferences are gone and before the main menu scene loads.
        ModalWindows.instance.ShowWindow(ModalWindows.WindowType.resetWindow, () =>
        {
            PlayerPrefs.DeleteAll();
            PlayerWallet.LoadWallet();
            LevelSaveManager.LoadLevels();
            Options.LoadData();
            BobSuitsManager.Instance.LoadPlayerSuits();
            GoodsManager.LoadGoods();
            LoadingManager.Instance.LoadLevel("MainMenu");
        }, null);
    }
}
