/*
 * Writes into a text either the count of all suits or the count of the player's suits, chosen by
 * mainStat. The text refreshes on enable and whenever the current suit changes; NONE leaves it
 * untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuitsListener : MonoBehaviour
{
    public Stats mainStat;

    public enum Stats
    {
        NONE,
        ALL_SUITS,
        PLAYER_SUITS
    }

    [SerializeField]
    private Text text;

    private void OnEnable()
    {
        BobSuitsManager.Instance.OnUpdateCurrentSuit += OnUpdate;
        OnUpdate(null);
    }

    private void OnDisable()
    {
        // Unsubscribing checks the manager for null, while OnEnable subscribes without a check.
        if (BobSuitsManager.Instance != null)
        {
            BobSuitsManager.Instance.OnUpdateCurrentSuit -= OnUpdate;
        }
    }

    private void OnUpdate(BobSuit suit)
    {
        switch (mainStat)
        {
            case Stats.ALL_SUITS:
                text.text = BobSuitsManager.Instance.suitsList.Count.ToString();
                break;
            case Stats.PLAYER_SUITS:
                text.text = BobSuitsManager.Instance.GetPlayerSuits().Count.ToString();
                break;
        }
    }
}
