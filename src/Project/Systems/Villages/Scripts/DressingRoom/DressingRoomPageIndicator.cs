/*
 * Shows one dot per dressing room page and highlights the current one. The first page-change event
 * builds the dots by cloning the first child; every event then swaps dot sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class DressingRoomPageIndicator : MonoBehaviour
{
    [SerializeField]
    private UIDressingRoom ui_controller;
    [SerializeField]
    private Sprite active;
    [SerializeField]
    private Sprite inactive;
    private bool inited = false;

    /// <summary>
    /// The existing first child serves as template and dot 0, so allPages minus one clones are
    /// added. For example, four pages add three clones, giving children 0 to 3. Setting inited
    /// keeps this from running again.
    /// </summary>
    private void Init(int current, int allPages)
    {
        GameObject activePrefab = transform.GetChild(0).gameObject;
        for (int i = 0; i < allPages; i++)
        {
            if (i > 0)
                Instantiate(activePrefab).transform.SetParent(transform, false);
        }
        inited = true;
    }


    private void Turning(int current, int allPages)
    {
        for (int i = 0; i < allPages; i++)
        {
            // Example: current 2 of 4 gives child 2 the active sprite and children 0, 1 and 3 the
            // inactive one.
            transform.GetChild(i).GetComponent<Image>().sprite = current == i ? active : inactive;
        }
    }

    private void Awake()
    {
        ui_controller.onChangePage += OnPageChanged;
    }


    private void OnPageChanged(int page, int allPages)
    {
        if (!inited)
        {
            Init(page, allPages);
        }
        Turning(page, allPages);
    }

    private void OnDestroy()
    {
        ui_controller.onChangePage -= OnPageChanged;
    }

    private void ClearRoot(Transform root)
    {
        for (int i = root.childCount - 1; i > 0; i--)
        {
            Destroy(root.GetChild(i).gameObject);
        }
    }
}
