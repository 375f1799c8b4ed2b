/*
 * Shows in-app purchase buttons with their localized prices. Start registers the static instance
 * and hides the ad-free button if it is already owned. It then polls UpdatePrices every two
 * seconds, after a one-second delay, until BillingManager finds a product for every button; any
 * button whose product is missing gets a red price. UpdatePrices and BuyProduct map pack names to
 * product ids 0 to 7 with the same table, so the two switches must stay in step. Update writes the
 * loaded product count and names to two optional debug text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class IAPScreen : MonoBehaviour {
    
    public GameObject[] purchaseButtons;
    public GameObject adFreeButton;
    public Text debug;
    public Text debug2;

    public static IAPScreen instance;

    bool allPricesLoaded = false;

    void Start()
    {
        instance = this;
        UpdateRestore();
        // The string must match the method name exactly, because InvokeRepeating and CancelInvoke
        // look the method up by name.
        InvokeRepeating("UpdatePrices", 1, 2);
    }
    
    public void UpdateRestore()
    {
        if (PlayerManager.adFree == 1)
        {
            if (adFreeButton != null)
            {
                adFreeButton.SetActive(false);
            }
        }
    }
    
    public void UpdatePrices()
    {
        bool succesful = true;
        // productId is declared outside the loop, so a name missing from the table keeps the
        // previous button's id, or 0 for the first button.
        int productId = 0;

        for (int i = 0; i < purchaseButtons.Length; i++)
        {
            switch (purchaseButtons[i].transform.FindChild("Name").GetComponent<Text>().text)
            {
                case "Legend Pack":
                    productId = 0;
                    break;
                case "Starter Pack":
                    productId = 1;
                    break;
                case "Standard Pack":
                    productId = 2;
                    break;
                case "Premium Pack":
                    productId = 3;
                    break;
                case "Hero's Pack":
                    productId = 4;
                    break;
                case "Winner's Pack":
                    productId = 5;
                    break;
                case "Champ's Pack":
                    productId = 6;
                    break;
                case "Remove Ads":
                    productId = 7;
                    break;
            }
            
            if (BillingManager.instance.FindProduct(productId) != null)
            {
                purchaseButtons[i].transform.FindChild("Value Text").GetComponent<Text>().text = BillingManager.instance.FindProduct(productId).LocalizedPrice;
            }
            else
            {
                Debug.Log("Failed to load this product");
                // A single missing product keeps the repeating poll alive for another attempt.
                succesful = false;
                purchaseButtons[i].transform.FindChild("Value Text").GetComponent<Text>().color = Color.red;
            }
        }

        if (succesful)
        {
            Debug.Log("All loaded correctly");
            // Polling stops only on a pass where every button's product was found.
            CancelInvoke("UpdatePrices");
        }
    }

    void Update()
    {
        // Both debug fields must be assigned, or the per-frame debug output is skipped.
        if (debug == null || debug2 == null)
        {
            return;
        }

        debug.text = "Products loaded: " + BillingManager.products.Length;

        debug2.text = "Products: ";

        for (int i = 0; i < BillingManager.products.Length; i++)
        {
            // Only the first name goes in without a separator, giving for example "Products: A,
            // B".
            if (i == 0)
            {
                debug2.text += BillingManager.products[i].Name;
            }
            else
            {
                debug2.text += ", " + BillingManager.products[i].Name;
            }
        }
    }

    public void GotoCharacters()
    {
        LevelManager.instance.GotoSceneInstant("Shop");
    }

    public void PlaySoundEffect_Swoosh(float pitch = 1)
    {
        AudioManager.instance.Play("swoosh", 0.5f, pitch);
    }

    public void BuyProduct(string productName)
    {
        // A name that matches no case buys product 0.
        int productId = 0;

        switch (productName)
        {
            case "Legend Pack":
                productId = 0;
                break;
            case "Starter Pack":
                productId = 1;
                break;
            case "Standard Pack":
                productId = 2;
                break;
            case "Premium Pack":
                productId = 3;
                break;
            case "Hero's Pack":
                productId = 4;
                break;
            case "Winner's Pack":
                productId = 5;
                break;
            case "Champ's Pack":
                productId = 6;
                break;
            case "Remove Ads":
                productId = 7;
                break;
        }
        
        BillingManager.instance.BuyItem(productId);
    }

    public void RestorePurchases()
    {
        BillingManager.instance.RestoreCompletedTransactions();
    }
}
