/*
 * Republishes wallet changes as one integer. While alive it listens to PlayerWallet.OnWalletUpdate
 * and passes OnStatUpdate the coins, stars or hearts count chosen by mainStats, or 0 for NONE.
 */
using UnityEngine;

public class WalletListener : MonoBehaviour
{
    public WalletStats mainStats;
    
    public System.Action<int> OnStatUpdate;
    
    private void Start()
    {
        // Subscribed in Start, so updates before the first frame aren't forwarded.
        PlayerWallet.OnWalletUpdate += OnUpdate;
    }

    private void OnDestroy()
    {
        PlayerWallet.OnWalletUpdate -= OnUpdate;
    }
    
    public enum WalletStats
    {
        NONE = 0,
        COINS = 1,
        STARS = 2,
        HEARTS = 3
    }

    private void OnUpdate()
    {
	    var value = 0;
	    switch (mainStats)
        {
	        case WalletStats.COINS:
		        value = PlayerWallet.Wallet.coins;
		        break;
	        case WalletStats.STARS:
		        value = PlayerWallet.Wallet.stars;
		        break;
	        case WalletStats.HEARTS:
		        value = PlayerWallet.Wallet.hearts;
		        break;
	        default:
		        value = 0;
		        break;
        }

        OnStatUpdate?.Invoke(value);
    }
}
