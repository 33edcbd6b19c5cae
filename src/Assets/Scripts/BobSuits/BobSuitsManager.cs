/*
 * Keeps the suit catalogue and the player's owned and current suits, saving the player data as
 * JSON in PlayerPrefs under "PlayerSuits". Instance lazily creates the manager from a Resources
 * prefab and loads the saved data; Awake keeps the first instance and disables later ones.
 * suitsList is the catalogue, rebuilt from Resources when empty, and all lookups by enum, index
 * and market availability read it. A random pick is weighted by rarity when SuitsRarityRandom and
 * SuitsRarityData sit on the same object; otherwise every available suit has an equal chance.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SuitMarket{
    public BobSuit suit;
    [HideInInspector]
    public bool onlyInApp = false;
}

public class BobSuitsManager : MonoBehaviour {
    private static BobSuitsManager _instance;

    /// <summary>
    /// The serialized player data: owned suit enums and the current one, written by JsonUtility as
    /// the saved string.
    /// </summary>
    [System.Serializable]
    public class PlayerSuitsData{
        public BobSuits[] suits = new BobSuits[]{};
        public BobSuits currentSuit = BobSuits.standard;
    }

    [SerializeField]
    private PlayerSuitsData playerSuitsData = new PlayerSuitsData();

    public List<SuitMarket> suitsList;
    public System.Action<BobSuit> OnUpdateCurrentSuit;
    private static bool isDestroyed = false;

    public static BobSuitsManager Instance{
        get{
            if (_instance == null) {
				Debug.Log ("Creating BobSuitManager...");
				// Awake on the new object runs during Instantiate and already sets _instance. The
				// saved suits are then loaded before the assignment below.
				BobSuitsManager instance = (Instantiate (Resources.Load ("BobSuitsManager/BobSuitsManager")) as GameObject).GetComponent<BobSuitsManager> ();
				instance.LoadPlayerSuits ();
				_instance = instance;
            }
            return _instance;
        }
    }

    public void Awake(){
        if (_instance != null){
            // A later manager only disables its component; its GameObject stays alive.
            this.enabled = false;
        }else{
            _instance = this;
        }
    }

    public void Start(){
        // When the inspector list is empty, the catalogue becomes every BobSuit asset under
        // Resources/Suits/suitsData.
        if (suitsList == null || suitsList.Count == 0) {
            FillSuitsList ();
        }

        DontDestroyOnLoad(this.gameObject);
    }

    public int GetIndexBySuit(BobSuit suit){
        // Returns the catalogue position of the matching suitName, or -1. SuitsRarityData uses
        // this position to find the suit's page.
        return suitsList.FindIndex(x => x.suit.suitName == suit.suitName);
    }
	
	public SuitMarket GetSuitByEnum(BobSuits suitName){
		int index = suitsList.FindIndex(x => x.suit.suitName == suitName);
		if (index > -1) {
			return suitsList [index];
		}
		return null;
	}

	public void FillSuitsList(){
		BobSuit[] loadedSuits = Resources.LoadAll<BobSuit>("Suits/suitsData");
        suitsList = new List<SuitMarket>();
		foreach(var bobSuit in loadedSuits){
			suitsList.Add(new SuitMarket {suit = bobSuit});
		}
	}

    public void SavePlayerSuits(){
        string jsonSuits = JsonUtility.ToJson(playerSuitsData);
        PlayerPrefs.SetString("PlayerSuits", jsonSuits);
        Debug.Log("suits save string>>" + jsonSuits);
    }

    public void LoadPlayerSuits(){
        playerSuitsData = new PlayerSuitsData();

        string jsonSuits = PlayerPrefs.GetString("PlayerSuits");
        Debug.Log("suits load string>>" + jsonSuits);

        if (string.IsNullOrEmpty(jsonSuits)){
            Debug.Log("suits saved data is empty, reseting!");
            ResetSuitData();
        }else{
            try {
                Debug.Log("Convert suits saved data from json...");
                playerSuitsData = JsonUtility.FromJson<PlayerSuitsData>(jsonSuits);

                // A saved current suit equal to the enum's default is treated as broken data. The
                // owned list is rebuilt keeping the count but not the suits: with 4 saved suits,
                // the result is standard plus 3 random market suits.
                if (playerSuitsData.currentSuit == default(BobSuits)){
                    int suitsCount = playerSuitsData.suits.Length;
                    Debug.Log("Suits storage current suit is NONE, reseting suits...");
                    ResetSuitData();
                    Debug.Log("Saved data contains suits: " + suitsCount);
                    if (suitsCount > 1){
                        for(int i=1;i<suitsCount;i++){
                            AddPlayerSuit (this.GetRandomSuit().suit);
                        }
                    }
                }
            }
            catch(Exception) {
                Debug.Log("Error on loading suits storage, reseting suits...");
                ResetSuitData();
            }
        }
    }

    private void ResetSuitData(){
        playerSuitsData = new PlayerSuitsData();
        // Leaves only the standard suit owned and saves at once through AddPlayerSuit; currentSuit
        // keeps the default, standard.
        AddPlayerSuit(GetSuitByEnum(BobSuits.standard).suit);
    }

    public bool DoesPlayerAlreadyHaveSuit(BobSuit suit){
        foreach (var playerSuit in playerSuitsData.suits) {
            if (playerSuit == suit.suitName) {
                return true;
            }
        }
        return false;
    }

    public void AddPlayerSuit(BobSuit suit){
        // Duplicates are not filtered. The array is copied into a list to grow it, written back,
        // then saved.
        List<BobSuits> list = new List<BobSuits>();
        list.AddRange(playerSuitsData.suits);
        list.Add(suit.suitName);
        playerSuitsData.suits = list.ToArray();
        SavePlayerSuits ();
    }

    public void SetCurrentSuit(BobSuit suit){
        playerSuitsData.currentSuit = suit.suitName;
        // Listeners hear the change before it is saved.
        if (OnUpdateCurrentSuit != null) {
            OnUpdateCurrentSuit (suit);
        }
        SavePlayerSuits ();
    }

    public BobSuit GetCurrentSuit(){
        return GetBobSuitByEnum(playerSuitsData.currentSuit);
    }

    public List<SuitMarket> GetAvailableSuitsOnMarket(){
        List<SuitMarket> list = new List<SuitMarket> ();
        List<BobSuit> playerSuits = GetPlayerSuits();
        foreach (SuitMarket market in this.suitsList) {
            // Compares suit assets by reference, so an owned enum without a catalogue entry maps
            // to null and filters nothing.
            if (!playerSuits.Contains(market.suit)) {
                list.Add (market);
            }
        }
        return list;
    }

    public List<BobSuit> GetPlayerSuits(){
        List<BobSuit> list = new List<BobSuit>();
        if (playerSuitsData.suits.Length > 0) {
            foreach (var suit in playerSuitsData.suits) {
                list.Add (GetBobSuitByEnum(suit));
            }
        }
        return list;
    }

    void OnDisable(){
        isDestroyed = true;
    }

    public SuitMarket GetRandomSuit() {
        if (GetComponent<SuitsRarityRandom>() != null && GetRarityData() != null){
            return GetComponent<SuitsRarityRandom>().GetRandomSuit(this, GetRarityData());
        }
        return GetRandomSuitEqualChance();
    }

    protected SuitMarket GetRandomSuitEqualChance(){
        List<SuitMarket> suits = this.GetAvailableSuitsOnMarket();
        if (suits.Count > 0){
            int index = UnityEngine.Random.Range(0, suits.Count);
            return suits[index];
        }
        return null;
    }

    public SuitsRarityData GetRarityData(){
        return GetComponent<SuitsRarityData>();
    }

    public SuitsRarityRandom GetSuitsRarityRandom(){
        return GetComponent<SuitsRarityRandom>();
    }

    public int GetSuitPrice(SuitMarket suit){
        if (GetRarityData() != null && suit != null && suit.suit != null){
            return GetRarityData().GetPageBySuit(suit.suit).suitPrice;
        }
        Debug.Log("  -- Error BobSuitsManager.GetSuitPrice");
        // Without rarity data or a suit, the price falls back to 2000.
        return 2000;
    }
	
	public BobSuit GetBobSuitByEnum(BobSuits suitName) {
		foreach (var suit in suitsList) {
            if (suit.suit.suitName == suitName){
                return suit.suit;
            }
		}
		return null;
	}
	
	public BobSuit GetBobSuitByName(string name) {
		// Enum.Parse throws ArgumentException for a name that is not a BobSuits member.
		BobSuits suitName = (BobSuits)System.Enum.Parse(typeof(BobSuits), name);
		return GetBobSuitByEnum(suitName);
	}
}
