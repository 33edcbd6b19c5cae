/*
 * Connects the game to the EasyMobile purchasing events and maps store products to in-game
 * effects. Init must run first to subscribe the handlers. Once the store reports initialization,
 * owning the endless-hearts product grants those goods and turns interstitials off, and owning any
 * money-slot non-consumable also turns them off. PurchaseProduct sends a money slot to its
 * non-consumable variant until that one is owned, and the completion and failure handlers forward
 * results through OnPurchaseSuccess and OnPurchaseFail.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using EasyMobile;

public class InAppManager : MonoBehaviour {

    public System.Action OnPurchaseSuccess;
    public System.Action OnPurchaseFail;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
    internal void Init() {
        InAppPurchasing.PurchaseCompleted += PurchaseCompletedHandler;
        InAppPurchasing.PurchaseFailed += PurchaseFailedHandler;
        InAppPurchasing.InitializeSucceeded += OnInitialized;
    }

    void OnInitialized() {
        Debug.Log("IAP isInit " + InAppPurchasing.IsInitialized().ToString());
        // This loop only logs the store's localized title and price for each configured product.
        var lst = EM_Settings.InAppPurchasing.Products;

        foreach (var p in lst) {
            // Get product metadata
            var metadata = InAppPurchasing.GetProductLocalizedData(p.Name);
            if (metadata != null) {
                Debug.Log("Localized title: " + metadata.localizedTitle);
                Debug.Log("Localized price string: " + metadata.localizedPriceString);
            }
        }
        //check purchases banners
        if (InAppPurchasing.IsProductOwned("hearts_endless")) {
            GoodsManager.PurchaseGoods(Consts.Instance.GetHeartsShopGoodsByName("hearts_endless"));
            Options.SetShowInterstitial(false);
        }
        if (InAppPurchasing.IsProductOwned("money_slot1_non_consumable") || InAppPurchasing.IsProductOwned("money_slot2_non_consumable") ||
            InAppPurchasing.IsProductOwned("money_slot3_non_consumable") || InAppPurchasing.IsProductOwned("money_slot4_non_consumable") ||
            InAppPurchasing.IsProductOwned("money_slot5_non_consumable") || InAppPurchasing.IsProductOwned("money_slot6_non_consumable ")) {
            Options.SetShowInterstitial(false);
        }
    }
    internal string GetLocalizedPrice(string id) {
        // Stays "--" if the id matches no configured product.
        string _result = "--";
        var lst = EM_Settings.InAppPurchasing.Products;

        // Query for localized data and fallback to default values
        foreach (var p in lst) {
            if (p.Name == id) {
                // Get product metadata
                var metadata = InAppPurchasing.GetProductLocalizedData(p.Name);
                if (metadata != null) {
                    _result = metadata.localizedPriceString;
                }
                // When the store gives no metadata or a placeholder description, the price
                // configured in settings is used if not empty; e.g. null metadata with a
                // configured price "0.99" returns "0.99".
                if(metadata == null || metadata.localizedDescription.Contains("Fake description")) {
                    if (!string.IsNullOrEmpty(p.Price)) {
                        _result = p.Price;
                    }
                }
            }
        }

        return _result;
    }

    public void PurchaseProduct(string id) {
        // Each money slot buys its non-consumable product first; once that is owned the plain id
        // is bought, e.g. money_slot1 with its non-consumable owned stays money_slot1.
        if (id == "money_slot1") {
            if (!InAppPurchasing.IsProductOwned("money_slot1_non_consumable")) {
                id = "money_slot1_non_consumable";
            }
        }
        if (id == "money_slot2") {
            if (!InAppPurchasing.IsProductOwned("money_slot2_non_consumable")) {
                id = "money_slot2_non_consumable";
            }
        }
        if (id == "money_slot3") {
            if (!InAppPurchasing.IsProductOwned("money_slot3_non_consumable")) {
                id = "money_slot3_non_consumable";
            }
        }
        if (id == "money_slot4") {
            if (!InAppPurchasing.IsProductOwned("money_slot4_non_consumable")) {
                id = "money_slot4_non_consumable";
            }
        }
        if (id == "money_slot5") {
            if (!InAppPurchasing.IsProductOwned("money_slot5_non_consumable")) {
                id = "money_slot5_non_consumable";
            }
        }
        if (id == "money_slot6") {
            if (!InAppPurchasing.IsProductOwned("money_slot6_non_consumable ")) {
                id = "money_slot6_non_consumable ";
            }
        }
        // Any id not matched above is passed to the store unchanged.
        InAppPurchasing.Purchase(id);
    }

    // This function will be called when a purchase completes successfully
    private void PurchaseCompletedHandler(IAPProduct product) {


        // Buying any of these non-consumables turns interstitials off at once, the same effect the
        // ownership check applies at initialization.
        if (product.Name == "hearts_endless" ||
            product.Name == "money_slot1_non_consumable" ||
            product.Name == "money_slot2_non_consumable" ||
            product.Name == "money_slot3_non_consumable" ||
            product.Name == "money_slot4_non_consumable" ||
            product.Name == "money_slot5_non_consumable" ||
            product.Name == "money_slot6_non_consumable ") {
                Options.SetShowInterstitial(false);
        }

        Debug.Log("The purchase of product " + product.Name + " has succesfull.");
        OnPurchaseSuccess?.Invoke();
    }
    // This function will be called when a purchase completes fail
    private void PurchaseFailedHandler(IAPProduct product) {
        Debug.Log("The purchase of product " + product.Name + " has failed.");
        OnPurchaseFail?.Invoke();
    }
}
