/*
 * Shows the star balance on a background stretched to the number of characters: a base width of 85
 * plus 15 for each extra character. The WalletListener subscription lasts from Start to OnDestroy.
 * Pressing the plate sends a LeanTween event for the info popup with the key titleEarnCrowns. The
 * plus button opens the no-star modal window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(WalletListener))]
public class StarsPlate : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private RectTransform _base;

    [SerializeField]
    private Text _text;

    private float minLenght = 85;

    private int currentValue = 0;

    void Start()
    {
        GetComponent<WalletListener>().OnStatUpdate += OnStatUpdate;
        OnStatUpdate(PlayerWallet.Wallet.stars);
    }

    private void OnStatUpdate(int value)
    {
        currentValue = value;
        _text.text = value.ToString();
        ResizeBaseByValue();
    }

    void OnDestroy()
    {
        GetComponent<WalletListener>().OnStatUpdate -= OnStatUpdate;
    }

    void ResizeBaseByValue()
    {
        int textLength = _text.text.Length;
        // With two characters the width is 85 + 15 = 100.
        textLength = Mathf.Clamp(textLength - 1, 0, int.MaxValue);
        float offsetByLenght = 15;
        _base.sizeDelta = new Vector2(minLenght + offsetByLenght * textLength, _base.sizeDelta.y);
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        LeanTween.dispatchEvent(GameEvent.SHOW_INFO_POPUP, "titleEarnCrowns");
    }

    public void PlusButton()
    {
        ModalWindows.instance.ShowWindow(ModalWindows.WindowType.noStar, null);
    }
}
