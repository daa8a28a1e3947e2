using System;
using System.Collections.Generic;
using UnityEngine;
using Services;

/// <summary>
/// In-app purchases over the app store. Every catalogue item that is not free is registered as a
/// product. A purchase unlocks its item and saves only when the store reports it paid.
/// </summary>
public class IAP
{
    private static IAP instance;

    const string DefaultPrice = "$0.99";

    public static IAP Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IAP();
            }
            // Initialises again whenever the store has lost its products (e.g. when it restarts).
            if (!AppStore.IsInitialized)
            {
                instance.Initialize();
            }
            return instance;
        }
    }

    public bool Ready
    {
        get { return AppStore.IsInitialized; }
    }

    void Initialize()
    {
        Dictionary<string, string> products = new Dictionary<string, string>();
        foreach (ShopItem item in Shop.AllItems())
        {
            if (!item.free)
            {
                products[item.ProductID] = DefaultPrice;
            }
        }
        AppStore.Initialize(products, OnInitialized);
    }

    void OnInitialized()
    {
        Debug.Log("IAP: store initialised");
    }

    /// <summary>
    /// The store's price string; empty when the store does not know the product.
    /// </summary>
    public string GetPriceForProduct(string productId)
    {
        return AppStore.GetPrice(productId) ?? string.Empty;
    }

    public void Purchase(ShopItem item)
    {
        if (!Ready)
        {
            PurchaseFailed(item.ProductID);
            return;
        }
        AppStore.Purchase(item.ProductID, (productId, paid) =>
        {
            if (paid)
            {
                item.Unlocked = true;
                item.timePurchased = DateTime.Now;
                DataManager.GetInstance().Save();
            }
            else
            {
                PurchaseFailed(productId);
            }
        });
    }

    void PurchaseFailed(string productId)
    {
        Debug.Log("IAP: purchase of " + productId + " failed");
        NativeUI.ShowAlertDialogWithSingleButton("Purchase Failed", "The purchase could not be completed.", "OK");
    }
}
