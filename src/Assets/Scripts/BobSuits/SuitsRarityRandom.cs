/*
 * Picks a market suit at random, weighting each one by its rarity page's randomChance.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuitsRarityRandom : MonoBehaviour {

    public SuitMarket GetRandomSuit(BobSuitsManager suitsManager, SuitsRarityData rarityData) {
        return GetRandomSuitFromList(suitsManager.GetAvailableSuitsOnMarket(), suitsManager, rarityData);
    }
        
    public SuitMarket GetRandomSuitFromList(List<SuitMarket> suits, BobSuitsManager suitsManager, SuitsRarityData rarityData) {
        // The first pass sums the weights of the non-null entries.
        float totalChance = 0;
        foreach (SuitMarket suit in suits) {
            if (suit != null) {
                SuitsRarityData.PageData pageData = rarityData.GetPageBySuit(suit.suit);
                totalChance += pageData.randomChance;
            }
        }
        
        if (suits.Count <= 0 || totalChance <= 0){
            Debug.Log("  -- Error SuitsRarityRandom.GetRandomSuit");
        }
        
        // The second pass adds each weight to a running total until the total exceeds the random
        // value. Example: weights 1 and 3 give a total of 4; a value of 2.5 passes the first sum
        // of 1 but not the second of 4, so index 1 is returned. An empty list returns null.
        float randomValue = UnityEngine.Random.value * totalChance;
        float prevArea = -1;
        int index = -1;

        while (randomValue >= prevArea && index < suits.Count) {
            index++;
            if (index >= suits.Count) {
                break;
            }
            SuitMarket suit = suits[index];
            if (suit != null) {
                SuitsRarityData.PageData pageData = rarityData.GetPageBySuit(suit.suit);
                if (prevArea < 0) {
                    prevArea = 0;
                }
                prevArea += pageData.randomChance;
            }
        }
        
        if (index < suits.Count) {
            return suits[index];
        }
        
        return null;
    }

}
