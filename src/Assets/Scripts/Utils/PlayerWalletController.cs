/*
 * Exposes the shared wallet object in the Inspector, and after Start any Inspector edit to it is
 * saved and announced through PlayerWallet.UpdateWallet.
 */
using UnityEngine;

public class PlayerWalletController : MonoBehaviour {
    public PlayerWallet.WalletStorage currentWallet;

    private bool inited;

    private void Start() {
        Debug.Log(Consts.Instance.consts.maxHearts);
        currentWallet = PlayerWallet.Wallet;
        inited = true;
    }

    private void OnValidate() {
        if (!inited) return;

        PlayerWallet.UpdateWallet();
    }
}
