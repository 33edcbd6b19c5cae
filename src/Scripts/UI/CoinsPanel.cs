/*
 * Shows the player's coin balance and widens its background plate to fit the number. While enabled
 * it subscribes to the sibling WalletListener. It also reads the current balance at once, so the
 * text is right before the first update event. OnDisable unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(WalletListener))]
public class CoinsPlate : MonoBehaviour
{
    [SerializeField]
    private RectTransform _base;

    [SerializeField]
    private Text _text;

    [SerializeField]
    private GameObject developButton;

    private float minLenght = 124;

    private int currentValue = 0;

    void OnEnable()
    {
        GetComponent<WalletListener>().OnStatUpdate += OnStatUpdate;
        OnStatUpdate(PlayerWallet.Wallet.coins);
        if (developButton != null)
        {
            // The developer button is visible only when develop mode is on.
            developButton.SetActive(Options.data.developMode);
        }
    }

    private void OnStatUpdate(int value)
    {
        currentValue = value;
        _text.text = value.ToString();
        ResizeBaseByValue();
    }

    void OnDisable()
    {
        GetComponent<WalletListener>().OnStatUpdate -= OnStatUpdate;
    }

    void ResizeBaseByValue()
    {
        int textLength = _text.text.Length;
        // One character keeps the minimum width of 124, and each further character adds 18. For
        // example, 1500 has four characters: 124 + 18 * 3 = 178.
        textLength = Mathf.Clamp(textLength - 1, 0, int.MaxValue);
        float offsetByLenght = 18;
        _base.sizeDelta = new Vector2(minLenght + offsetByLenght * textLength, _base.sizeDelta.y);
    }

    public void PlusButton()
    {
        Debug.Log("Coins Plus Button");
        UIAnimationBase anim = GetComponentInParent<UIAnimationBase>();
        // Inside an animated panel, the shop is marked as opening and the panel hides first. Only
        // the hide callback then opens the coins shop and clears the opening marker.
        if (anim != null)
        {
            RoomManager.Instance.SetOpenningRoom(RoomManager.RoomUI.shop);
            anim.Hide(() => {
                RoomManager.Instance.OpenShop(ShopController.ShopMode.moreCoins);
                RoomManager.Instance.SetOpenningRoom(RoomManager.RoomUI.none);
            });

        }
        else
        {
            RoomManager.Instance.OpenShop(ShopController.ShopMode.moreCoins);
        }
    }

    public void AddCoins()
    {
        PlayerWallet.AddCoins(100);
    }
}
