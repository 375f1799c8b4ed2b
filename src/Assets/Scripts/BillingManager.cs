/*
 * Keeps one billing object alive across scenes and, on Awake, asks the native billing plugin to
 * list eight products with ids "vex.0" to "vex.7", keeping whatever the store returns. Purchases
 * and restores both end in Grant, which reads the index back from the id and adds a Legend Pack,
 * sets the ad-free flag or adds badges, then saves the game.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class BillingManager : MonoBehaviour {

    public static BillingManager instance;

    // Products the store has listed, by id (see IAPScreen)
    public static BillingProduct[] products = new BillingProduct[0];

    // id: name, price in dollars, badges granted (0 for the Legend Pack and Remove Ads)
    private static readonly string[] productNames = { "Legend Pack", "Starter Pack", "Standard Pack", "Premium Pack", "Hero's Pack", "Winner's Pack", "Champ's Pack", "Remove Ads" };
    private static readonly float[] productPrices = { 2.99f, 0.99f, 2.99f, 4.99f, 9.99f, 19.99f, 49.99f, 1.99f };
    private static readonly int[] productBadges = { 0, 5, 20, 40, 100, 250, 750, 0 };
    private const int LEGEND_PACK = 0, REMOVE_ADS = 7;

    void Awake()
    {
        // A second copy destroys itself, so the first instance stays the only one.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        BillingProduct[] request = new BillingProduct[productNames.Length];
        for (int i = 0; i < request.Length; i++)
        {
            // Ids are "vex." plus the index; every product but Remove Ads is consumable.
            request[i] = new BillingProduct { Name = productNames[i], ProductIdentifier = "vex." + i, Price = productPrices[i], IsConsumable = i != REMOVE_ADS };
        }
        NPBinding.Billing.RequestForBillingProducts(request, OnProductsListed);
    }

    void OnProductsListed(BillingProduct[] listed, string error)
    {
        if (error != null)
        {
            Debug.Log("Products not listed: " + error);
            return;
        }
        // Replaced only on success; until then the array is empty and every FindProduct returns
        // null.
        products = listed;
    }

    public BillingProduct FindProduct(int id)
    {
        // id is a position in the listed array; any id out of range, including -1, gives null.
        return id >= 0 && id < products.Length ? products[id] : null;
    }

    public BillingProduct FindProduct(string name)
    {
        // IndexOf returns -1 for an unknown name, which FindProduct turns into null.
        return FindProduct(System.Array.IndexOf(productNames, name));
    }

    public void BuyItem(int id)
    {
        BillingProduct product = FindProduct(id);
        if (product == null)
        {
            Debug.Log("Product " + id + " is not listed");
            return;
        }
        NPBinding.Billing.BuyProduct(product, OnPurchaseFinished);
    }

    public void BuyItem(string name)
    {
        BuyItem(System.Array.IndexOf(productNames, name));
    }

    public void RestoreCompletedTransactions()
    {
        NPBinding.Billing.RestorePurchases(OnRestoreFinished);
    }

    void OnPurchaseFinished(BillingTransaction transaction)
    {
        // Anything but a completed purchase is logged and grants nothing.
        if (transaction.TransactionState != eBillingTransactionState.PURCHASED)
        {
            Debug.Log("Purchase failed: " + transaction.Error);
            return;
        }
        Grant(transaction.ProductIdentifier);
    }

    void OnRestoreFinished(BillingTransaction[] transactions, string error)
    {
        foreach (BillingTransaction transaction in transactions)
        {
            // Only transactions in the restored state are granted.
            if (transaction.TransactionState == eBillingTransactionState.RESTORED)
            {
                Grant(transaction.ProductIdentifier);
            }
        }
    }

    void Grant(string productIdentifier)
    {
        // Substring(4) drops "vex.", so "vex.3" gives 3, the Premium Pack, worth 40 badges.
        int id = int.Parse(productIdentifier.Substring(4));
        if (id == LEGEND_PACK)
        {
            PlayerManager.legendaryPacks++;
        }
        else if (id == REMOVE_ADS)
        {
            PlayerManager.adFree = 1;
            if (IAPScreen.instance != null)
            {
                IAPScreen.instance.UpdateRestore();
            }
        }
        else
        {
            PlayerManager.badges += productBadges[id];
        }
        // The game is saved after every grant.
        PlayerManager.SaveGame();
    }
}
