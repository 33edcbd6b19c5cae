/*
 * Spawns coin sprites that fly from this object's position to the scene's CoinsPlate and credits
 * the player wallet. Init finds the plate and starts CreateCoins. CreateCoins launches one
 * FlyToCoinsPlate coroutine per coin, and each of these adds one coin on arrival. After the last
 * flight, the remainder is added, OnComplete is raised and the object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class FlyingCoins : MonoBehaviour {

    public GameObject coinPrefab;
    public float _freq = .25f;
    public float _flyTime = 1f;

    private Transform coinsPlate;

    public Action OnComplete;

    public void Init(int coinsAmount, Transform root, float delay, float flyTime = .1f, float freq = .1f)
    {
        _flyTime = 10;
        Debug.Log("p0:" + Time.time);
        CoinsPlate cp = FindObjectOfType<CoinsPlate>();
        // With no CoinsPlate in the scene, OnComplete is raised right away and no coins are
        // credited.
        if (cp == null)
        {
            if (OnComplete != null)
                OnComplete();
            return;
        }
        coinsPlate = cp.transform;
        if (coinsPlate == null)
            Destroy(this.gameObject);
        _freq = freq;
        _flyTime = flyTime;
        StartCoroutine(CreateCoins(coinsAmount,root, delay));
    }

    IEnumerator CreateCoins(int coinsAmount, Transform root, float delay)
    {
        // Exactly ten sprites fly, and each adds 1 on arrival. The rest is added in one call at
        // the end. For 50 coins, addCoins is 40 and the ten arrivals bring the total to 50.
        int addCoins = coinsAmount;
        coinsAmount = 10;
        addCoins -= coinsAmount;

        if(delay > 0)
            yield return new WaitForSeconds(delay);
        for (int i = 0; i < coinsAmount; i++)
        {
            Transform coin = CreateCoin();
            coin.SetParent(root, false);
            StartCoroutine(FlyToCoinsPlate(coin));
            // Both the interval and the flight time shrink on each spawn. For example, freq 0.1
            // becomes 0.101, then about 0.092. Each coin reads _flyTime when its flight starts, so
            // later coins fly faster.
            _freq =  _freq * (1f - (float)i / (float)coinsAmount) + .001f;
            _flyTime = _flyTime * (1f - (float)i / (float)coinsAmount) + .001f;
            yield return new WaitForSeconds(_freq);
        }
        // Waits out the last coin's flight time plus 0.1 s before the final credit and
        // self-destroy.
        yield return new WaitForSeconds(_flyTime + .1f);
        PlayerWallet.AddCoins(addCoins);
        if (OnComplete != null)
            OnComplete();
        Destroy(this.gameObject);
    }

    Transform CreateCoin()
    {
        return Instantiate(coinPrefab).transform;
    }

    IEnumerator FlyToCoinsPlate(Transform coin)
    {
        Vector3 start = transform.position;
        Vector3 end = coinsPlate.position;
        // A zero or negative fly time skips the lerp, and the coin lands at the end position at
        // once.
        if (_flyTime > 0)
        {
            float t = 0;
            while (t <= 1f)
            {
                coin.position = Vector3.Lerp(start, end, t);
                yield return null;
                t += Time.deltaTime / _flyTime;
            }
        }
        coin.position = end;
        PlayerWallet.AddCoins(1);
        Destroy(coin.gameObject);
    }
}
