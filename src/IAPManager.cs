using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Wraps Unity IAP for the single non-consumable no-ads product and reports results through static
/// events.
/// </summary>
public class IAPManager : SingletonBehaviour<IAPManager>, IStoreListener {

    public static System.Action OnIAPSuccess;
    public static System.Action<string> OnIAPFailed;

    /// <summary>
    /// Must match the store's product id exactly. ProcessPurchase compares it ordinally.
    /// </summary>
    public static string noAdsKey = "com.telbetor.spacefrontier.noads";
    public class ProductInfo {
        public string Name;
        public string Price;

        public ProductInfo(string name, string price) {
            Name = name;
            Price = price;
        }
    }
    /// <summary>
    /// Static, so an existing store connection is reused by later instances instead of being
    /// initialized again.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public static System.Action OnRestoredPurchases;
    public static System.Action OnRestoredFailed;

    private void Start() {

        // Keeps this GameObject alive across scene loads.
        DontDestroyOnLoad(this);

        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Initializes the IAP and sets the storeController
    /// </summary>
    public void InitializePurchasing() {
        if (IsInitialized())
            return;

        Debug.Log("Initializing purchasing");
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add all of the products to the builder
        builder.AddProduct(noAdsKey, ProductType.NonConsumable);

        // purchasing with actual ids
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Wheter the purchasing system is initialized correctly
    /// </summary>
    /// <returns></returns>
    public bool IsInitialized() {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Begins the purchaseProcess on all platforms.
    /// </summary>
    /// <param name="key">Product key</param>
    public void BuyProduct(string key) {
        // A silent no-op until OnInitialized has run. No failure event is raised.
        if (!IsInitialized())
            return;

        // Buy the product using its general identifier. Expect a response either
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(key);
    }

    /// <summary>
    /// returns the data of the product according to the keys
    /// </summary>
    /// <param name="key">Product key</param>
    /// <returns>name, price</returns>
    public IAPManager.ProductInfo GetProductInfo(string key) {
        // "N/A" is returned for both fields while not initialized.
        ProductInfo newProduct = new ProductInfo("N/A", "N/A");
        if (IsInitialized()) {
            newProduct = new ProductInfo(
                m_StoreController.products.WithID(key).metadata.localizedTitle,
                m_StoreController.products.WithID(key).metadata.localizedPriceString);
        }
        return newProduct;
    }

    void BuyProductID(string productId) {
        // If Purchasing has been initialized ...
        try {
            if (IsInitialized()) {
                Product product = m_StoreController.products.WithID(productId);
                // An unavailable or unknown product is only logged. No failure event is raised.
                if (product != null && product.availableToPurchase) {
                    m_StoreController.InitiatePurchase(product);
                }
                else {
                    Debug.Log("Failed to purchase: " + product);
                }
            }
            else {
            }
        }
        catch (Exception e) {
            // Any exception is logged and swallowed, so callers never see it.
            Debug.Log("Error in purchasing: " + e);
        }
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Both references are set here, so IsInitialized is true only after this callback.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        Debug.Log("IAP initialized");
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("IAP initialize failed with error: " + error);
    }

    /// <summary>
    /// Called when a purchase completes.
    /// May be called at any time after OnInitialized().
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        // Raised for every delivered purchase, including unrecognized ids, before the id check.
        if(OnIAPSuccess != null) {
            OnIAPSuccess();
        }
           
        Debug.Log("Purchase successful: " + args.purchasedProduct.definition.id);
        if (String.Equals(args.purchasedProduct.definition.id, noAdsKey, StringComparison.Ordinal)) {
            GiveNoAds();
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }

        else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        
        // Complete tells the store the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Called when a purchase fails.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // Failures that arrive before initialization are dropped without raising OnIAPFailed.
        if (!IsInitialized()) {
            return;
        }
            
        if (OnIAPFailed != null) {
            OnIAPFailed(failureReason.ToString());
        }
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }


    /// <summary>
    /// Restores the purchases previously made & completed
    /// </summary>
    public void RestorePurchases() {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized()) {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases failed. Not initialized.");
            return;
        }

        Debug.Log("RestorePurchases started ...");

        // Uses the Apple extension. Restored purchases are delivered through ProcessPurchase;
        // result only says whether the restore finished.
        m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) => {  // callback for completed restore transactions
            if (result)
            {
                if(OnRestoredPurchases != null) {
                    OnRestoredPurchases();
                }
                Debug.Log("RestorePurchases :" + result + " (Success)");
            }
            else
            {
                if(OnRestoredFailed != null)
                {
                    OnRestoredFailed();
                }
                Debug.Log("RestorePurchases :" + result + " (Fail)");
            }
        });
    }

    public void BuyPremium() {
        Debug.Log("Buying premium...");
        BuyProduct(noAdsKey);
    }

    public void GiveNoAds() {
        Debug.Log("Giving 'no ads' IAP");
        // Persisted first, so the no-ads state survives even when no UI is loaded.
        SaveData.SaveNoAds();
        AdManager.HideAllAds();

        if (IngameUIManager.Instance) {
            IngameUIManager.Instance.MainPage.CheckIAP();
        }
    }
}
