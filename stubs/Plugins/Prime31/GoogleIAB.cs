// Stand-in for Prime31's Android in-app billing plug-in: GoogleIAB, GoogleIABManager (its events), GooglePurchase
// and GoogleSkuInfo. Billing answers as Google Play would, a frame later, but nothing is bought unless a test says
// so: every purchase attempt fails unless a test has set GoogleIAB.approvePurchases. A test lists the store's
// products and prices in GoogleIAB.products and reads what is owned in GoogleIAB.purchases.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
    public string productId;

    public GooglePurchase(string productId)
    {
        this.productId = productId;
    }
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;

    public GoogleSkuInfo(string productId, string price)
    {
        this.productId = productId;
        this.price = price;
    }
}

public static class GoogleIAB
{
    /// <summary>The products the store sells, with their prices.</summary>
    public static readonly List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
    /// <summary>The products the user owns.</summary>
    public static readonly List<GooglePurchase> purchases = new List<GooglePurchase>();
    /// <summary>Set only by a test: purchases go through (the user pays).</summary>
    public static bool approvePurchases;

    public static void init(string publicKey)
    {
        GoogleIABManager.Post(GoogleIABManager.OnBillingSupported);
    }

    public static void queryInventory(string[] skus)
    {
        List<GooglePurchase> owned = purchases.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
        List<GoogleSkuInfo> infos = products.FindAll(s => Array.IndexOf(skus, s.productId) >= 0);
        GoogleIABManager.Post(() => GoogleIABManager.OnQueryInventorySucceeded(owned, infos));
    }

    public static void purchaseProduct(string sku)
    {
        if (!approvePurchases)
        {
            GoogleIABManager.Post(() => GoogleIABManager.OnPurchaseFailed("User canceled (" + sku + ")"));
            return;
        }
        GooglePurchase purchase = new GooglePurchase(sku);
        purchases.Add(purchase);
        GoogleIABManager.Post(() => GoogleIABManager.OnPurchaseSucceeded(purchase));
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = purchases.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.Post(() => GoogleIABManager.OnConsumePurchaseFailed("Item not owned (" + sku + ")"));
            return;
        }
        purchases.Remove(purchase);
        GoogleIABManager.Post(() => GoogleIABManager.OnConsumePurchaseSucceeded(purchase));
    }

    public static void unbindService()
    {
    }
}

/// <summary>Raises the billing events on the frame after the call, as the Java side answers asynchronously.</summary>
public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    static readonly Queue<Action> s_Pending = new Queue<Action>();
    static GoogleIABManager s_Instance;

    internal static void Post(Action raise)
    {
        s_Pending.Enqueue(raise);
        if (s_Instance == null)
        {
            GameObject go = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<GoogleIABManager>();
        }
    }

    void Update()
    {
        while (s_Pending.Count > 0)
        {
            s_Pending.Dequeue()();
        }
    }

    internal static void OnBillingSupported() { billingSupportedEvent?.Invoke(); }
    internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
    internal static void OnPurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
    internal static void OnPurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
    internal static void OnConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
    internal static void OnConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}
