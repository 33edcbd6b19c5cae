/*
 * Shows sign whenever the wallet holds at least the unlock-button price in coins, checking on
 * enable and on each wallet update while enabled.
 */
using UnityEngine;

public class DressingRoomListener : MonoBehaviour
{
    [SerializeField]
    private GameObject sign;

    private void OnEnable()
    {
        PlayerWallet.OnWalletUpdate += OnWalletUpdate;
        OnWalletUpdate();
    }

    private void OnWalletUpdate()
    {
        if (sign != null)
            sign.SetActive(PlayerWallet.Wallet.coins >= Consts.Instance.consts.GetPriceForUnlockButton());
    }

    private void OnDisable()
    {
        PlayerWallet.OnWalletUpdate -= OnWalletUpdate;
    }

}
