/*
 * Runs a burst of UI coins or hearts into a FlyingCoinsReceiver and credits the reward in ten
 * timed parts. Init stores the reward and the speed factor, resolves the receiver and starts
 * FlyToReciver. FlyToReciver clones the coinPrefab template for each coin and staggers their
 * FlyngCoin flights. The first coin to finish starts the wallet payout, and the last raises
 * onComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyingCoins2 : MonoBehaviour 
{
    [SerializeField] GameObject coinPrefab;
    public RectTransform mainImage;
    [SerializeField] FlyingCoinsReceiver coinsReceiver;
    public System.Action onComplete;
    public System.Action onAddPart;
    public bool autoStart = false;
    int rewardCoins = 0;


    //время задержки между добавлением части монеток на счет
    const float pauseAddCoinsPart = .05f;
    const int numOfCoinsPart = 10;
    public float speed = 1f;
    float time = 1f;
    float pause = .01f;
    float trailTimeMult = 15f;
    public int coinsCount = 5;
    /// <summary>
    /// Duration multiplier set by Init as 1 / speed. A speed of 2 halves every delay and flight
    /// time.
    /// </summary>
    float k_time = 1f;
    public Type rewardType;
    public enum Type { coins, hearts }

    void Start()
    {
        // The auto-started run passes a reward of 0, so only the animation plays.
        if (autoStart)
            Init(0, coinsReceiver, 1f);
    }
    
    public void Init(int _rewardCoins, float delay = 0f)
    {
        rewardCoins = _rewardCoins;
        k_time = 1f / speed;
        StartCoroutine( FlyToReciver(delay) );
    }
    public void Init(int _rewardCoins, FlyingCoinsReceiver receiver, float delay = 0f)
    {
        rewardCoins = _rewardCoins;
        k_time = 1f / speed;
        if (receiver == null)
        {
            FindCoinReceiver();
        }
        else
        {
            coinsReceiver = receiver;
        }
        StartCoroutine( FlyToReciver(delay) );
    }

    void FindCoinReceiver()
    {
        coinsReceiver = FindObjectOfType<FlyingCoinsReceiver>();
    }

    IEnumerator FlyToReciver(float delay = 0f)
    {
        if(delay > 0)
            yield return new WaitForSeconds(delay);
        
        List<FlyngCoin> coins = new List<FlyngCoin>();
        for(int i = 0; i < coinsCount; i++)
        {
            GameObject g = Instantiate(coinPrefab);
            g.SetActive (true);
            FlyngCoin c = g.GetComponent<FlyngCoin>();
            coins.Add(c);
            // Each clone is parented under the receiver's receiveRoot but placed at the template's
            // world position. SetAsFirstSibling draws each new coin beneath the ones already
            // created.
            g.transform.SetParent(coinsReceiver.receiveRoot, false);
            g.transform.position = coinPrefab.transform.position;
            g.transform.localScale = transform.localScale;
            g.transform.SetAsFirstSibling();
            bool first = i == 0;
            bool last = i == (coinsCount - 1);

            // Coin i starts after 0.01·i·k and flies for 1·k + 0.15·i·k seconds. With speed 1 and
            // five coins, the last one waits 0.04 s and flies 1.6 s. Only the last coin gets the
            // trail and stars and pops the receiver.
            c.Fly(coinsReceiver, pause * i * k_time, time * k_time + pause * i * trailTimeMult * k_time, last, last, last, rewardType);
            // If coinsCount is 0, no coin is made, so neither the payout nor onComplete happens.
            if(last)
                c.onComplete += OnLastCoinComplete;
            if (first)
                c.onComplete += OnFirstCoinComplete;
        };

        // The template and the main image are hidden once every clone exists. The template stays
        // in the scene for later runs.
        mainImage.gameObject.SetActive(false);
        coinPrefab.SetActive(false);
    }

    void OnFirstCoinComplete()
    {
        StartCoroutine(AddCoinsToWallet(numOfCoinsPart, pauseAddCoinsPart));
    }

    /// <summary>
    /// Integer split with the remainder added to the last part. With 57 coins and 10 parts, nine
    /// additions of 5 are followed by one of 12, for a total of 57, with 0.05 s between additions.
    /// </summary>
    IEnumerator AddCoinsToWallet(int parts, float pause)
    {
        int part = rewardCoins / parts;
        int add = Mathf.Clamp(rewardCoins - part * parts, 0, int.MaxValue);
        for(int i = 0; i < parts; i++)
        {
            int amount = i < parts-1 ? part : part+add;
            if(rewardType == Type.coins)
                PlayerWallet.AddCoins(amount);
            if (rewardType == Type.hearts)
                PlayerWallet.AddHearts(amount);
            yield return new WaitForSeconds(pause);
        }
    }

    void OnLastCoinComplete()
    {
        if (onComplete != null)
            onComplete();
    }
}
