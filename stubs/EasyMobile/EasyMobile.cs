// Stand-in for Easy Mobile (EasyMobile: InAppPurchasing, IAPProduct, ProductMetadata, EM_Settings, IAPSettings): billing starts itself on the first frame when the settings ask for automatic initialization, and answers unpaid - nothing is owned and every purchase fails, unless a test's own TestOnly_ call says otherwise.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    public class IAPProduct
    {
        public string Name { get; set; }
        public string Price { get; set; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; set; }
        public string localizedDescription { get; set; }
        public string localizedPriceString { get; set; }
    }

    public class IAPSettings
    {
        public bool IsAutoInit { get; set; }
        public IAPProduct[] Products { get; set; } = new IAPProduct[0];
    }

    // Read from Resources/EM_Settings.asset.json when present, like the plugin's settings asset.
    public class EM_Settings : ScriptableObject
    {
        [SerializeField] IAPSettings mIAPSettings = new IAPSettings();

        static IAPSettings iapSettings;

        static EM_Settings() { Host.Resetting += () => iapSettings = null; }

        public static IAPSettings InAppPurchasing
        {
            get
            {
                if (iapSettings == null)
                {
                    var asset = Resources.Load<EM_Settings>("EM_Settings");
                    iapSettings = asset != null && asset.mIAPSettings != null ? asset.mIAPSettings : new IAPSettings();
                }
                return iapSettings;
            }
        }
    }

    public static class InAppPurchasing
    {
        public static event Action InitializeSucceeded;
        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;

        // What the game asked to buy, in order.
        public static readonly List<string> PurchaseRequests = new List<string>();

        // Test switches: nothing in the game or the host sets these.
        public static bool TestOnly_AllowPurchases;
        public static void TestOnly_SetOwned(string productName, bool owned = true)
        {
            if (owned) ownedProducts.Add(productName); else ownedProducts.Remove(productName);
        }

        static readonly HashSet<string> ownedProducts = new HashSet<string>();
        static readonly List<Action> dueNextFrame = new List<Action>();
        static bool initialized, initializing, launched;

        static InAppPurchasing()
        {
            Host.Frame += _ =>
            {
                var due = dueNextFrame.ToArray();
                dueNextFrame.Clear();
                foreach (var action in due) action();
                // At launch, as the plugin's runtime does when its settings ask for automatic initialization.
                if (!launched) { launched = true; if (EM_Settings.InAppPurchasing.IsAutoInit) InitializePurchasing(); }
            };
            Host.Resetting += () =>
            {
                InitializeSucceeded = null; PurchaseCompleted = null; PurchaseFailed = null;
                PurchaseRequests.Clear(); ownedProducts.Clear(); dueNextFrame.Clear();
                TestOnly_AllowPurchases = false; initialized = initializing = launched = false;
            };
        }

        // The store answers on the next frame.
        public static void InitializePurchasing()
        {
            if (initialized || initializing) return;
            initializing = true;
            dueNextFrame.Add(() => { initializing = false; initialized = true; InitializeSucceeded?.Invoke(); });
        }

        public static bool IsInitialized() => initialized;

        public static bool IsProductOwned(string productName) => productName != null && ownedProducts.Contains(productName);

        // No store here: no localized data.
        public static ProductMetadata GetProductLocalizedData(string productName) => null;

        public static void Purchase(string productName)
        {
            PurchaseRequests.Add(productName);
            IAPProduct product = Array.Find(EM_Settings.InAppPurchasing.Products ?? new IAPProduct[0], p => p != null && p.Name == productName)
                ?? new IAPProduct { Name = productName };
            bool paid = TestOnly_AllowPurchases;
            dueNextFrame.Add(() =>
            {
                if (!paid) { PurchaseFailed?.Invoke(product); return; }
                ownedProducts.Add(productName);
                PurchaseCompleted?.Invoke(product);
            });
        }
    }
}
