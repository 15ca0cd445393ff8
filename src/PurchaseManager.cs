/*
 * Sells four consumable diamond packs through Unity Purchasing and credits them to the saved
 * diamond balance. init registers the ids and starts store setup, and the store replies through
 * OnInitialized. Until that reply, buyProduct does nothing. buyProduct caches the shop's purchase
 * panel views, shows the waiting view and starts the purchase. The store then calls either
 * ProcessPurchase or OnPurchaseFailed, and each switches the panel to its completion view with a
 * localized message.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public string[] C_PRODUCTS;

    public const string id100diamonds = "x100diamonds";
    public const string id500diamonds = "x500diamonds";
    public const string id1000diamonds = "x1000diamonds";
    public const string id5000diamonds = "x5000diamonds";

    private List<string> c_prodList = new List<string>();

    private static PurchaseManager _instance;

    /// <summary>
    /// These view references are found in buyProduct and reused by the store callbacks, so they
    /// stay null until a purchase has started.
    /// </summary>
    private ShopController shopController;
    private GameObject purchasePanel;
    private GameObject waitingPanel;
    private GameObject completePanel;
    private Text completeText;

    /// <summary>
    /// Returns the existing PurchaseManager, or creates one on a new object that persists across
    /// scene loads.
    /// </summary>
    public static PurchaseManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PurchaseManager>();

                if (_instance == null)
                {
                    GameObject container = new GameObject();
                    DontDestroyOnLoad(container);

                    _instance = container.AddComponent<PurchaseManager>();
                }
            }

            return _instance;
        }
    }

    public void init()
    {
        c_prodList.Add(id100diamonds);
        c_prodList.Add(id500diamonds);
        c_prodList.Add(id1000diamonds);
        c_prodList.Add(id5000diamonds);

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (string prod in c_prodList)
        {
            builder.AddProduct(prod, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Returns true when the store reports a receipt for the id. It reads m_StoreController
    /// directly, so store setup must have finished.
    /// </summary>
    public static bool CheckBuyState(string id)
    {
        Product p = m_StoreController.products.WithID(id);

        if (p.hasReceipt)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Both fields are set only in OnInitialized.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void buyProduct(string id)
    {
        if (IsInitialized())
        {
            shopController = FindObjectOfType<ShopController>();
            purchasePanel = shopController.purchasePanel;
            // The purchase panel must have the waiting view as child 0 and the completion view as
            // child 1, and the first child of the completion view must carry the message Text.
            waitingPanel = purchasePanel.transform.GetChild(0).gameObject;
            completePanel = purchasePanel.transform.GetChild(1).gameObject;
            completeText = completePanel.transform.GetChild(0).GetComponent<Text>();

            purchasePanel.SetActive(true);
            waitingPanel.SetActive(true);
            completePanel.SetActive(false);

            Product product = m_StoreController.products.WithID(id);

            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                // Unknown or unavailable ids take the same route as a store failure and show the
                // failure message.
                OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// When setup fails, the controller stays unset, so IsInitialized stays false and buyProduct
    /// keeps ignoring calls.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A user cancel just closes the panel, while any other reason shows the localized failure
        // text. Both branches use the views cached in buyProduct.
        if (failureReason != PurchaseFailureReason.UserCancelled)
        {
            purchasePanel.SetActive(true);
            waitingPanel.SetActive(false);
            completePanel.SetActive(true);
            completeText.text = Localisation.instance.localDictionary["purchase_fail_message"];
        }
        else
        {
            purchasePanel.SetActive(false);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ids are compared ordinally. An id not in the list adds no diamonds but still reaches the
        // refresh and success steps below.
        if (String.Equals(args.purchasedProduct.definition.id, id100diamonds, StringComparison.Ordinal))
        {
            PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Diamonds, 100);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, id500diamonds, StringComparison.Ordinal))
        {
            PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Diamonds, 500);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, id1000diamonds, StringComparison.Ordinal))
        {
            PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Diamonds, 1000);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, id5000diamonds, StringComparison.Ordinal))
        {
            PlayerPrefsUtility.AddEncryptedInt(RegistryManager.Diamonds, 5000);
        }

        var resourcesPanel = FindObjectOfType<ResourcesPanel>();
        if (resourcesPanel != null) resourcesPanel.updateAll();

        // The views are null when no buyProduct call has run in this session, and in that case the
        // diamonds are credited without any UI.
        if (purchasePanel != null)
        {
            purchasePanel.SetActive(true);
            waitingPanel.SetActive(false);
            completePanel.SetActive(true);
            completeText.text = Localisation.instance.localDictionary["purchase_success_message"];
        }
        
        // Complete tells Unity Purchasing that the purchase is finished, so it is not delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    
}
